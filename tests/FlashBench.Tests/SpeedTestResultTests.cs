/*
 * Round-trips SpeedTestResult over a real loopback TCP pair with the binary protocol, the writer
 * flushing before the reader reads. It checks that every field and its set flag survive, that a
 * field never set is not sent, and that Read skips unknown ids and fields sent with a wire type it
 * doesn't expect.
 */
using System.Net;
using System.Net.Sockets;
using Thrift.Protocol;
using Thrift.Transport;
using Xunit;

namespace FlashBench.Tests
{
    public class SpeedTestResultTests
    {
        /// <summary>Both ends of a loopback connection, each with the binary protocol.</summary>
        private static TProtocol[] Connection()
        {
            // Port 0 lets the system pick a free port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            TcpClient accepted = listener.AcceptTcpClient();
            // One connection is enough; stopping the listener leaves the accepted socket open.
            listener.Stop();
            // Both sockets are already connected, so neither transport needs Open.
            return new TProtocol[] { new TBinaryProtocol(new TSocket(client)), new TBinaryProtocol(new TSocket(accepted)) };
        }

        private static SpeedTestResult SendAndRead(SpeedTestResult sent)
        {
            TProtocol[] ends = Connection();
            sent.Write(ends[0]);
            ends[0].Transport.Flush();
            SpeedTestResult read = new SpeedTestResult();
            read.Read(ends[1]);
            return read;
        }

        [Fact]
        public void WriteThenReadGivesTheSameFields()
        {
            SpeedTestResult read = SendAndRead(new SpeedTestResult { TestType = TestTypes.Read, BlockSize = 16777216, Count = 6, FileSize = 100663296, Speed = 31457280.5, Maxspeed = 33554432, Minspeed = 29360128 });

            // TestType Read prints as 2, and the half in Speed survives as a double.
            Assert.Equal("SpeedTestResult(TestType: 2,BlockSize: 16777216,Count: 6,FileSize: 100663296,Speed: 31457280.5,Maxspeed: 33554432,Minspeed: 29360128)", read.ToString());
            Assert.True(read.__isset.testType && read.__isset.minspeed);
        }

        [Fact]
        public void AFieldLeftUnsetIsNotSent()
        {
            // Setting Count to 0 still marks it set, so the zero is sent.
            SpeedTestResult read = SendAndRead(new SpeedTestResult { Count = 0 });

            Assert.True(read.__isset.count);
            Assert.False(read.__isset.testType || read.__isset.blockSize || read.__isset.fileSize || read.__isset.speed || read.__isset.maxspeed || read.__isset.minspeed);
        }

        [Fact]
        public void ReadSkipsUnknownIdsAndWrongWireTypes()
        {
            TProtocol[] ends = Connection();
            ends[0].WriteStructBegin(new TStruct("SpeedTestResult"));
            ends[0].WriteFieldBegin(new TField { Name = "future", Type = TType.String, ID = 99 });
            ends[0].WriteString("from a newer writer");
            ends[0].WriteFieldEnd();
            // A double under id 10 leaves BlockSize at 0 and unset, so Read skipped it.
            ends[0].WriteFieldBegin(new TField { Name = "blockSize", Type = TType.Double, ID = 10 });
            ends[0].WriteDouble(1.5);
            ends[0].WriteFieldEnd();
            ends[0].WriteFieldBegin(new TField { Name = "count", Type = TType.I64, ID = 20 });
            ends[0].WriteI64(25);
            ends[0].WriteFieldEnd();
            // The stop field ends the struct for the reader.
            ends[0].WriteFieldStop();
            ends[0].WriteStructEnd();
            ends[0].Transport.Flush();

            SpeedTestResult read = new SpeedTestResult();
            read.Read(ends[1]);

            Assert.Equal(25, read.Count);
            Assert.False(read.__isset.blockSize);
            Assert.Equal(0, read.BlockSize);
        }
    }
}
