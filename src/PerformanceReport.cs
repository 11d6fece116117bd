/*
 * Bundles the list of speed test results and the drive description into one Thrift struct and
 * moves it to and from a protocol. Write sends the list as a header with element type Struct and
 * its count, then each SpeedTestResult's own Write, then the DeviceInfo. Each of the two is sent
 * only when flagged and not null. Read rebuilds both through the setters so the flags come back
 * up, and leaves element and device decoding to their own Read methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

/// <summary>
/// Thrift struct for one submitted benchmark: every speed test result and the tested drive. The
/// field IDs in Read and Write are the wire contract shared with the report server.
/// </summary>
[Serializable]
public class PerformanceReport : TBase
{
    private List<SpeedTestResult> _tests;
    private DeviceInfo _device;

    public List<SpeedTestResult> Tests
    {
        get
        {
            return _tests;
        }
        set
        {
            __isset.tests = true;
            this._tests = value;
        }
    }

    public DeviceInfo Device
    {
        get
        {
            return _device;
        }
        set
        {
            __isset.device = true;
            this._device = value;
        }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
        public bool tests;
        public bool device;
    }

    public PerformanceReport() {
    }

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
            switch (field.ID)
            {
                case 1:
                    if (field.Type == TType.List) {
                        {
                            // The list is replaced, not appended to. A list whose count is 0 still
                            // yields an empty, flagged Tests rather than null.
                            Tests = new List<SpeedTestResult>();
                            // The element type in the header is not checked: each of the Count
                            // elements is read as a SpeedTestResult struct.
                            TList _list0 = iprot.ReadListBegin();
                            for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                            {
                                SpeedTestResult _elem2 = new SpeedTestResult();
                                _elem2.Read(iprot);
                                Tests.Add(_elem2);
                            }
                            iprot.ReadListEnd();
                        }
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 2:
                    if (field.Type == TType.Struct) {
                        Device = new DeviceInfo();
                        Device.Read(iprot);
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                default: 
                    TProtocolUtil.Skip(iprot, field.Type);
                    break;
            }
            iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PerformanceReport");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Tests != null && __isset.tests) {
            field.Name = "tests";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
                // The header's count is taken from Tests.Count up front, so the list must not
                // change while it is written; the foreach would also throw
                // InvalidOperationException if it did.
                oprot.WriteListBegin(new TList(TType.Struct, Tests.Count));
                foreach (SpeedTestResult _iter3 in Tests)
                {
                    _iter3.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
        }
        if (Device != null && __isset.device) {
            field.Name = "device";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Device.Write(oprot);
            oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
    }

    public override string ToString() {
        StringBuilder __sb = new StringBuilder("PerformanceReport(");
        __sb.Append("Tests: ");
        // Append(object) uses List's ToString, which gives the type name rather than the elements;
        // a null Tests appends nothing.
        __sb.Append(Tests);
        __sb.Append(",Device: ");
        __sb.Append(Device== null ? "<null>" : Device.ToString());
        __sb.Append(")");
        return __sb.ToString();
    }

}
