// Replacement of the old synchronous Apache Thrift C# library: its protocol types, each call
// handed on to ApacheThrift's protocol of the same name.
extern alias Apache;
using System.Threading;
using Thrift.Transport;
using A = Apache::Thrift.Protocol.Entities;

namespace Thrift.Protocol
{
    /// <summary>
    /// A class with settable properties and no constructor here, whereas the old library's TField
    /// is a struct built through a constructor.
    /// </summary>
    public enum TType : byte
    {
        Stop = 0,
        Void = 1,
        Bool = 2,
        Byte = 3,
        Double = 4,
        I16 = 6,
        I32 = 8,
        I64 = 10,
        String = 11,
        Struct = 12,
        Map = 13,
        Set = 14,
        List = 15
    }

    public enum TMessageType
    {
        Call = 1,
        Reply = 2,
        Exception = 3,
        Oneway = 4
    }

    public class TField
    {
        public string Name { get; set; }
        public TType Type { get; set; }
        public short ID { get; set; }
    }

    public struct TStruct
    {
        public TStruct(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public struct TList
    {
        public TList(TType elementType, int count)
        {
            ElementType = elementType;
            Count = count;
        }

        public TType ElementType { get; private set; }
        public int Count { get; private set; }
    }

    public struct TMessage
    {
        public TMessage(string name, TMessageType type, int seqid)
        {
            Name = name;
            Type = type;
            SeqID = seqid;
        }

        public string Name { get; private set; }
        public TMessageType Type { get; private set; }
        public int SeqID { get; private set; }
    }

    /// <summary>
    /// Unlike the old library's abstract TProtocol, whose read and write methods each concrete
    /// protocol overrides, here every such method is fixed and blocks on the matching call of the
    /// ApacheThrift protocol that Create builds, so a subclass supplies only Create.
    /// </summary>
    public abstract class TProtocol
    {
        private static readonly CancellationToken none = CancellationToken.None;
        private Apache::Thrift.Protocol.TProtocol inner;

        protected TProtocol(TTransport trans)
        {
            Transport = trans;
        }

        public TTransport Transport { get; private set; }

        // Made on first use: the socket's ApacheThrift transport exists only once it is open.
        internal Apache::Thrift.Protocol.TProtocol Inner
        {
            get { return inner ?? (inner = Create(Transport.Inner)); }
        }

        protected abstract Apache::Thrift.Protocol.TProtocol Create(Apache::Thrift.Transport.TTransport trans);

        public void WriteMessageBegin(TMessage message)
        {
            TTransport.Run(() => Inner.WriteMessageBeginAsync(new A.TMessage(message.Name, (A.TMessageType)message.Type, message.SeqID), none));
        }

        public void WriteMessageEnd()
        {
            TTransport.Run(() => Inner.WriteMessageEndAsync(none));
        }

        public void WriteStructBegin(TStruct struc)
        {
            TTransport.Run(() => Inner.WriteStructBeginAsync(new A.TStruct(struc.Name), none));
        }

        public void WriteStructEnd()
        {
            TTransport.Run(() => Inner.WriteStructEndAsync(none));
        }

        public void WriteFieldBegin(TField field)
        {
            TTransport.Run(() => Inner.WriteFieldBeginAsync(new A.TField(field.Name, (A.TType)field.Type, field.ID), none));
        }

        public void WriteFieldEnd()
        {
            TTransport.Run(() => Inner.WriteFieldEndAsync(none));
        }

        public void WriteFieldStop()
        {
            TTransport.Run(() => Inner.WriteFieldStopAsync(none));
        }

        public void WriteListBegin(TList list)
        {
            TTransport.Run(() => Inner.WriteListBeginAsync(new A.TList((A.TType)list.ElementType, list.Count), none));
        }

        public void WriteListEnd()
        {
            TTransport.Run(() => Inner.WriteListEndAsync(none));
        }

        public void WriteByte(byte b)
        {
            // Takes a byte, where the old library's WriteByte takes sbyte, and reinterprets it for
            // ApacheThrift, so 200 goes on the wire as -56; ReadByte turns it back into 200.
            TTransport.Run(() => Inner.WriteByteAsync(unchecked((sbyte)b), none));
        }

        public void WriteI32(int i32)
        {
            TTransport.Run(() => Inner.WriteI32Async(i32, none));
        }

        public void WriteI64(long i64)
        {
            TTransport.Run(() => Inner.WriteI64Async(i64, none));
        }

        public void WriteDouble(double d)
        {
            TTransport.Run(() => Inner.WriteDoubleAsync(d, none));
        }

        public void WriteString(string s)
        {
            TTransport.Run(() => Inner.WriteStringAsync(s, none));
        }

        public TMessage ReadMessageBegin()
        {
            A.TMessage message = TTransport.Run(() => Inner.ReadMessageBeginAsync(none).AsTask());
            return new TMessage(message.Name, (TMessageType)message.Type, message.SeqID);
        }

        public void ReadMessageEnd()
        {
            TTransport.Run(() => Inner.ReadMessageEndAsync(none));
        }

        public TStruct ReadStructBegin()
        {
            return new TStruct(TTransport.Run(() => Inner.ReadStructBeginAsync(none).AsTask()).Name);
        }

        public void ReadStructEnd()
        {
            TTransport.Run(() => Inner.ReadStructEndAsync(none));
        }

        public TField ReadFieldBegin()
        {
            A.TField field = TTransport.Run(() => Inner.ReadFieldBeginAsync(none).AsTask());
            return new TField { Name = field.Name, Type = (TType)field.Type, ID = field.ID };
        }

        public void ReadFieldEnd()
        {
            TTransport.Run(() => Inner.ReadFieldEndAsync(none));
        }

        public TList ReadListBegin()
        {
            A.TList list = TTransport.Run(() => Inner.ReadListBeginAsync(none).AsTask());
            return new TList((TType)list.ElementType, list.Count);
        }

        public void ReadListEnd()
        {
            TTransport.Run(() => Inner.ReadListEndAsync(none));
        }

        public byte ReadByte()
        {
            return unchecked((byte)TTransport.Run(() => Inner.ReadByteAsync(none).AsTask()));
        }

        public int ReadI32()
        {
            return TTransport.Run(() => Inner.ReadI32Async(none).AsTask());
        }

        public long ReadI64()
        {
            return TTransport.Run(() => Inner.ReadI64Async(none).AsTask());
        }

        public double ReadDouble()
        {
            return TTransport.Run(() => Inner.ReadDoubleAsync(none).AsTask());
        }

        public string ReadString()
        {
            return TTransport.Run(() => Inner.ReadStringAsync(none).AsTask());
        }
    }

    public class TBinaryProtocol : TProtocol
    {
        public TBinaryProtocol(TTransport trans) : base(trans)
        {
        }

        protected override Apache::Thrift.Protocol.TProtocol Create(Apache::Thrift.Transport.TTransport trans)
        {
            return new Apache::Thrift.Protocol.TBinaryProtocol(trans);
        }
    }

    public static class TProtocolUtil
    {
        public static void Skip(TProtocol prot, TType type)
        {
            TTransport.Run(() => Apache::Thrift.Protocol.Utilities.TProtocolUtil.SkipAsync(prot.Inner, (A.TType)type, CancellationToken.None));
        }
    }
}
