// Replacement of the old synchronous Apache Thrift C# library: the members this program calls,
// handing the wire work on to ApacheThrift 0.25.0.
extern alias Apache;
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift
{
    public interface TBase
    {
        void Read(TProtocol iprot);
        void Write(TProtocol oprot);
    }

    public class TApplicationException : System.Exception
    {
        public enum ExceptionType
        {
            Unknown,
            UnknownMethod,
            InvalidMessageType,
            WrongMethodName,
            BadSequenceID,
            MissingResult
        }

        public ExceptionType Type { get; private set; }

        public TApplicationException(ExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        public static TApplicationException Read(TProtocol iprot)
        {
            Apache::Thrift.TApplicationException x = TTransport.Run(() => Apache::Thrift.TApplicationException.ReadAsync(iprot.Inner, default(System.Threading.CancellationToken)).AsTask());
            return new TApplicationException((ExceptionType)x.Type, x.Message);
        }
    }
}

namespace Thrift.Collections
{
    // SpeedTestResult.cs imports this namespace; nothing in it is called.
    public static class TCollections
    {
    }
}
