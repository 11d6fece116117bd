/*
 * Carries one speed test's results as a Thrift struct of seven optional fields. Each property
 * setter raises its flag in __isset, and Write emits only the flagged fields, in ID order,
 * followed by a stop marker. Read walks the fields until that stop marker and assigns them through
 * the same setters, so after a round trip a field is flagged only if it was written. ToString
 * prints all seven values whether flagged or not.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

[Serializable]
public class SpeedTestResult : TBase
{
    /// <summary>
    /// These backing values stay 0 until set, and only __isset tells a stored 0 apart from an unset
    /// field.
    /// </summary>
    private byte _testType;
    private long _blockSize;
    private long _count;
    private long _fileSize;
    private double _speed;
    private double _maxspeed;
    private double _minspeed;

    /// <summary>
    /// Every setter also flags its field, even when assigning 0, so the field will then be written.
    /// No member here clears a flag.
    /// </summary>
    public byte TestType
    {
        get
        {
            return _testType;
        }
        set
        {
            __isset.testType = true;
            this._testType = value;
        }
    }

    public long BlockSize
    {
        get
        {
            return _blockSize;
        }
        set
        {
            __isset.blockSize = true;
            this._blockSize = value;
        }
    }

    public long Count
    {
        get
        {
            return _count;
        }
        set
        {
            __isset.count = true;
            this._count = value;
        }
    }

    public long FileSize
    {
        get
        {
            return _fileSize;
        }
        set
        {
            __isset.fileSize = true;
            this._fileSize = value;
        }
    }

    public double Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            __isset.speed = true;
            this._speed = value;
        }
    }

    public double Maxspeed
    {
        get
        {
            return _maxspeed;
        }
        set
        {
            __isset.maxspeed = true;
            this._maxspeed = value;
        }
    }

    public double Minspeed
    {
        get
        {
            return _minspeed;
        }
        set
        {
            __isset.minspeed = true;
            this._minspeed = value;
        }
    }


    /// <summary>
    /// Holds one flag per field, which Write reads to decide what to emit. As a struct it starts
    /// with every flag false.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
        public bool testType;
        public bool blockSize;
        public bool count;
        public bool fileSize;
        public bool speed;
        public bool maxspeed;
        public bool minspeed;
    }

    /// <summary>
    /// A new instance has every flag false, so Write on it emits only the field stop.
    /// </summary>
    public SpeedTestResult() {
    }

    /// <summary>
    /// Consumes fields until TType.Stop. Each case accepts its field only when the wire type
    /// matches the expected one. Otherwise, and for any unknown ID, the value is skipped so the
    /// stream stays aligned, and the property and flag stay untouched.
    /// </summary>
    public void Read (TProtocol iprot)
    {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
            field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) { 
                break;
            }
            // IDs 5, 10, 20, 30, 40, 50 and 60 must match the ones Write uses. A repeated ID
            // overwrites the earlier value.
            switch (field.ID)
            {
                case 5:
                    if (field.Type == TType.Byte) {
                        TestType = iprot.ReadByte();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 10:
                    if (field.Type == TType.I64) {
                        BlockSize = iprot.ReadI64();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 20:
                    if (field.Type == TType.I64) {
                        Count = iprot.ReadI64();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 30:
                    if (field.Type == TType.I64) {
                        FileSize = iprot.ReadI64();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 40:
                    if (field.Type == TType.Double) {
                        Speed = iprot.ReadDouble();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 50:
                    if (field.Type == TType.Double) {
                        Maxspeed = iprot.ReadDouble();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 60:
                    if (field.Type == TType.Double) {
                        Minspeed = iprot.ReadDouble();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                // Unknown IDs are skipped instead of failing, so data written with extra fields
                // still reads.
                default: 
                    TProtocolUtil.Skip(iprot, field.Type);
                    break;
            }
            // Runs for every field, matched or skipped, to close it before the next
            // ReadFieldBegin.
            iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
    }

    /// <summary>
    /// Writes flagged fields only, so unset ones are absent on the wire rather than sent as 0. The
    /// blocks fix the order to ascending ID.
    /// </summary>
    public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("SpeedTestResult");
        oprot.WriteStructBegin(struc);
        // One TField is reused, and each block resets its name, type and ID before
        // WriteFieldBegin, so no stale value carries over.
        TField field = new TField();
        if (__isset.testType) {
            field.Name = "testType";
            field.Type = TType.Byte;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteByte(TestType);
            oprot.WriteFieldEnd();
        }
        if (__isset.blockSize) {
            field.Name = "blockSize";
            field.Type = TType.I64;
            field.ID = 10;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(BlockSize);
            oprot.WriteFieldEnd();
        }
        if (__isset.count) {
            field.Name = "count";
            field.Type = TType.I64;
            field.ID = 20;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(Count);
            oprot.WriteFieldEnd();
        }
        if (__isset.fileSize) {
            field.Name = "fileSize";
            field.Type = TType.I64;
            field.ID = 30;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(FileSize);
            oprot.WriteFieldEnd();
        }
        if (__isset.speed) {
            field.Name = "speed";
            field.Type = TType.Double;
            field.ID = 40;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Speed);
            oprot.WriteFieldEnd();
        }
        if (__isset.maxspeed) {
            field.Name = "maxspeed";
            field.Type = TType.Double;
            field.ID = 50;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Maxspeed);
            oprot.WriteFieldEnd();
        }
        if (__isset.minspeed) {
            field.Name = "minspeed";
            field.Type = TType.Double;
            field.ID = 60;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Minspeed);
            oprot.WriteFieldEnd();
        }
        // This stop marker is what ends Read's loop on the receiving side.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
    }

    /// <summary>
    /// Formats all seven values, so an unset field shows its 0 default, for example
    /// "SpeedTestResult(TestType: 0,BlockSize: 4096,..." when only BlockSize was set to 4096.
    /// </summary>
    public override string ToString() {
        StringBuilder __sb = new StringBuilder("SpeedTestResult(");
        __sb.Append("TestType: ");
        __sb.Append(TestType);
        __sb.Append(",BlockSize: ");
        __sb.Append(BlockSize);
        __sb.Append(",Count: ");
        __sb.Append(Count);
        __sb.Append(",FileSize: ");
        __sb.Append(FileSize);
        __sb.Append(",Speed: ");
        __sb.Append(Speed);
        __sb.Append(",Maxspeed: ");
        __sb.Append(Maxspeed);
        __sb.Append(",Minspeed: ");
        __sb.Append(Minspeed);
        __sb.Append(")");
        return __sb.ToString();
    }

}
