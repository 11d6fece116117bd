// Replacement of the old synchronous Apache Thrift C# library: its transports, over ApacheThrift's
// socket transport. Every transport failure reaches the caller as TTransportException.
extern alias Apache;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using ApacheTransport = Apache::Thrift.Transport.TTransport;

namespace Thrift.Transport
{
    public class TTransportException : Exception
    {
        public TTransportException(string message) : base(message)
        {
        }
    }

    public abstract class TTransport
    {
        internal ApacheTransport Inner;

        public bool IsOpen
        {
            get { return Inner != null && Inner.IsOpen; }
        }

        public abstract void Open();

        public void Close()
        {
            if (Inner != null)
            {
                Inner.Close();
            }
        }

        public void Flush()
        {
            Run(() => Inner.FlushAsync(default(System.Threading.CancellationToken)));
        }

        // Runs ApacheThrift's async call off the caller's synchronization context, so a UI thread
        // waiting here cannot deadlock it.
        internal static void Run(Func<Task> call)
        {
            Run(async () => { await call().ConfigureAwait(false); return 0; });
        }

        internal static T Run<T>(Func<Task<T>> call)
        {
            try
            {
                return Task.Run(call).GetAwaiter().GetResult();
            }
            catch (Exception x) when (x is Apache::Thrift.Transport.TTransportException || x is IOException || x is SocketException || x is ObjectDisposedException)
            {
                throw new TTransportException(x.Message);
            }
        }
    }

    public class TSocket : TTransport
    {
        private readonly string host;
        private readonly int port;

        public TSocket(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        // An accepted connection, as a server answers on it.
        public TSocket(TcpClient client)
        {
            Inner = new Apache::Thrift.Transport.Client.TSocketTransport(client, new Apache::Thrift.TConfiguration());
        }

        public override void Open()
        {
            // ApacheThrift resolves the host and connects in its constructor.
            Inner = Run(() => Task.FromResult<ApacheTransport>(new Apache::Thrift.Transport.Client.TSocketTransport(host, port, new Apache::Thrift.TConfiguration(), 0)));
        }
    }
}
