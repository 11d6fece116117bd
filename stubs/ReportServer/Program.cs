// Replacement of the report server: it listens on 127.0.0.1:8001 and answers FlashBenchServer's
// SubmitResult over Thrift's binary protocol. Each report it is given is saved as a new numbered
// text file under the folder "reports", and the answer is a link to that file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Thrift.Protocol;
using Thrift.Transport;

namespace ReportServer
{
    public static class Program
    {
        public static void Main()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 8001);
            listener.Start();
            Console.WriteLine("Report server on 127.0.0.1:8001, saving into " + Path.GetFullPath("reports"));
            while (true)
            {
                TSocket socket = new TSocket(listener.AcceptTcpClient());
                try
                {
                    Serve(new TBinaryProtocol(socket));
                }
                catch (TTransportException)
                {
                    // The client closed the connection.
                }
                socket.Close();
            }
        }

        private static void Serve(TProtocol protocol)
        {
            while (true)
            {
                TMessage call = protocol.ReadMessageBegin();
                FlashBenchServer.SubmitResult_args args = new FlashBenchServer.SubmitResult_args();
                args.Read(protocol);
                protocol.ReadMessageEnd();
                FlashBenchServer.SubmitResult_result result = new FlashBenchServer.SubmitResult_result();
                result.Success = Save(args.Report);
                protocol.WriteMessageBegin(new TMessage(call.Name, TMessageType.Reply, call.SeqID));
                result.Write(protocol);
                protocol.WriteMessageEnd();
                protocol.Transport.Flush();
            }
        }

        private static string Save(PerformanceReport report)
        {
            StringBuilder text = new StringBuilder();
            DeviceInfo device = report.Device;
            text.AppendLine("Vendor: " + device.Vendor);
            text.AppendLine("Product: " + device.Product);
            text.AppendLine("Model: " + device.Model);
            text.AppendLine("Serial: " + device.SerialNumber);
            foreach (SpeedTestResult test in report.Tests)
            {
                text.AppendLine((SpeedTest.TestType)test.TestType + " " + test.BlockSize + " bytes: " + test.Speed + " B/s");
            }
            Directory.CreateDirectory("reports");
            string path = Path.GetFullPath(Path.Combine("reports", (Directory.GetFiles("reports").Length + 1) + ".txt"));
            File.WriteAllText(path, text.ToString());
            return new Uri(path).AbsoluteUri;
        }
    }
}
