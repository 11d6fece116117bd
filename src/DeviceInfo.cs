/*
 * Holds what is known about the tested drive as fifteen optional Thrift fields, and moves them to
 * and from a Thrift protocol. Each property setter also raises the field's flag in __isset. Write
 * sends a field only when its flag is up and, for strings, its value is not null, so a field never
 * assigned stays off the wire. Read walks the incoming fields up to the stop marker and assigns
 * the IDs it knows through the setters, so their flags come back up. It skips any field whose ID
 * or type it does not expect. ToString prints every field regardless of its flag.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

/// <summary>
/// Thrift struct for the tested drive, as the user named it and as it reported itself. The field IDs
/// in Read and Write are the wire contract shared with the report server.
/// </summary>
[Serializable]
public class DeviceInfo : TBase
{
    /// <summary>
    /// Backing fields for the properties below. Assign through the properties, not these fields:
    /// only the setters raise the matching __isset flag, and Write drops any field whose flag is
    /// down.
    /// </summary>
    private string _vendor;
    private string _serialNumber;
    private string _product;
    private string _revision;
    private string _model;
    /// <summary>
    /// Size and BpSector are value types, so when unset they read as 0; only __isset tells an unset
    /// 0 from a 0 that was sent.
    /// </summary>
    private long _size;
    private int _bpSector;
    private string _detectedVendor;
    private string _detectedProduct;
    private string _detectedModel;
    private string _detectedVID;
    private string _detectedPID;
    private string _interfaceType;
    private string _driveType;
    private string _driveFormat;

    public string Vendor
    {
        get
        {
            return _vendor;
        }
        set
        {
            // The flag is what makes Write include the value. Assigning null still raises it, but
            // Write also checks for null and leaves such a field out.
            __isset.vendor = true;
            this._vendor = value;
        }
    }

    public string SerialNumber
    {
        get
        {
            return _serialNumber;
        }
        set
        {
            __isset.serialNumber = true;
            this._serialNumber = value;
        }
    }

    public string Product
    {
        get
        {
            return _product;
        }
        set
        {
            __isset.product = true;
            this._product = value;
        }
    }

    public string Revision
    {
        get
        {
            return _revision;
        }
        set
        {
            __isset.revision = true;
            this._revision = value;
        }
    }

    public string Model
    {
        get
        {
            return _model;
        }
        set
        {
            __isset.model = true;
            this._model = value;
        }
    }

    public long Size
    {
        get
        {
            return _size;
        }
        set
        {
            // Size has no null to fall back on, so once this flag is up Write always sends it,
            // even a value of 0.
            __isset.size = true;
            this._size = value;
        }
    }

    public int BpSector
    {
        get
        {
            return _bpSector;
        }
        set
        {
            __isset.bpSector = true;
            this._bpSector = value;
        }
    }

    public string DetectedVendor
    {
        get
        {
            return _detectedVendor;
        }
        set
        {
            __isset.detectedVendor = true;
            this._detectedVendor = value;
        }
    }

    public string DetectedProduct
    {
        get
        {
            return _detectedProduct;
        }
        set
        {
            __isset.detectedProduct = true;
            this._detectedProduct = value;
        }
    }

    public string DetectedModel
    {
        get
        {
            return _detectedModel;
        }
        set
        {
            __isset.detectedModel = true;
            this._detectedModel = value;
        }
    }

    public string DetectedVID
    {
        get
        {
            return _detectedVID;
        }
        set
        {
            __isset.detectedVID = true;
            this._detectedVID = value;
        }
    }

    public string DetectedPID
    {
        get
        {
            return _detectedPID;
        }
        set
        {
            __isset.detectedPID = true;
            this._detectedPID = value;
        }
    }

    public string InterfaceType
    {
        get
        {
            return _interfaceType;
        }
        set
        {
            __isset.interfaceType = true;
            this._interfaceType = value;
        }
    }

    public string DriveType
    {
        get
        {
            return _driveType;
        }
        set
        {
            __isset.driveType = true;
            this._driveType = value;
        }
    }

    public string DriveFormat
    {
        get
        {
            return _driveFormat;
        }
        set
        {
            __isset.driveFormat = true;
            this._driveFormat = value;
        }
    }


    /// <summary>
    /// __isset is a public mutable struct field, so a caller can clear one flag in place (for
    /// example __isset.size = false) to keep a set value off the wire.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
        public bool vendor;
        public bool serialNumber;
        public bool product;
        public bool revision;
        public bool model;
        public bool size;
        public bool bpSector;
        public bool detectedVendor;
        public bool detectedProduct;
        public bool detectedModel;
        public bool detectedVID;
        public bool detectedPID;
        public bool interfaceType;
        public bool driveType;
        public bool driveFormat;
    }

    /// <summary>
    /// A new instance has every flag down and every string null, so Write on it emits only the stop
    /// marker.
    /// </summary>
    public DeviceInfo() {
    }

    /// <summary>
    /// Fills this object from one struct on iprot, which must be positioned at the struct's start,
    /// and fields may arrive in any order. Fields absent from the input keep their current values
    /// and flags, so reading into a used instance merges rather than resets.
    /// </summary>
    public void Read (TProtocol iprot)
    {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
            field = iprot.ReadFieldBegin();
            // A Stop-typed field marks the struct's end and carries no ID or value, so the loop
            // has to leave before the switch looks at the ID.
            if (field.Type == TType.Stop) { 
                break;
            }
            switch (field.ID)
            {
                case 1:
                    // A known ID with an unexpected type, such as ID 1 arriving as an I32, is
                    // skipped rather than read. Vendor then keeps its old value, and its flag is
                    // not raised by this field.
                    if (field.Type == TType.String) {
                        Vendor = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 2:
                    if (field.Type == TType.String) {
                        SerialNumber = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 3:
                    if (field.Type == TType.String) {
                        Product = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 4:
                    if (field.Type == TType.String) {
                        Revision = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 5:
                    if (field.Type == TType.String) {
                        Model = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 6:
                    // Size must arrive as a 64-bit I64 and BpSector below as a 32-bit I32. A width
                    // mismatch is handled like any other wrong type and skipped.
                    if (field.Type == TType.I64) {
                        Size = iprot.ReadI64();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 7:
                    if (field.Type == TType.I32) {
                        BpSector = iprot.ReadI32();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 8:
                    if (field.Type == TType.String) {
                        DetectedVendor = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 9:
                    if (field.Type == TType.String) {
                        DetectedProduct = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 10:
                    if (field.Type == TType.String) {
                        DetectedModel = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 11:
                    if (field.Type == TType.String) {
                        DetectedVID = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 12:
                    if (field.Type == TType.String) {
                        DetectedPID = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 13:
                    if (field.Type == TType.String) {
                        InterfaceType = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 14:
                    if (field.Type == TType.String) {
                        DriveType = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 15:
                    if (field.Type == TType.String) {
                        DriveFormat = iprot.ReadString();
                    } else { 
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                // IDs this class does not know (0, 16 and up, negatives) are consumed and dropped,
                // so the remaining fields still read correctly.
                default: 
                    TProtocolUtil.Skip(iprot, field.Type);
                    break;
            }
            // Runs for every field, whether read or skipped, to keep the protocol in step with the
            // input.
            iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
    }

    /// <summary>
    /// Writes a header, value and footer for each included field in ascending ID order, then the
    /// stop marker that the reading side loops until.
    /// </summary>
    public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("DeviceInfo");
        oprot.WriteStructBegin(struc);
        // One TField is reused for every field. Each block overwrites Name, Type and ID before
        // WriteFieldBegin, so the three have to be set together.
        TField field = new TField();
        // A string field goes out only when its flag is up and it is not null. Vendor set to null
        // is therefore omitted, and a reader keeps whatever Vendor it already had.
        if (Vendor != null && __isset.vendor) {
            field.Name = "vendor";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Vendor);
            oprot.WriteFieldEnd();
        }
        if (SerialNumber != null && __isset.serialNumber) {
            field.Name = "serialNumber";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(SerialNumber);
            oprot.WriteFieldEnd();
        }
        if (Product != null && __isset.product) {
            field.Name = "product";
            field.Type = TType.String;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Product);
            oprot.WriteFieldEnd();
        }
        if (Revision != null && __isset.revision) {
            field.Name = "revision";
            field.Type = TType.String;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Revision);
            oprot.WriteFieldEnd();
        }
        if (Model != null && __isset.model) {
            field.Name = "model";
            field.Type = TType.String;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Model);
            oprot.WriteFieldEnd();
        }
        // Value types get no null check: Size is sent whenever its flag is up, 0 included.
        if (__isset.size) {
            field.Name = "size";
            field.Type = TType.I64;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(Size);
            oprot.WriteFieldEnd();
        }
        if (__isset.bpSector) {
            field.Name = "bpSector";
            field.Type = TType.I32;
            field.ID = 7;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(BpSector);
            oprot.WriteFieldEnd();
        }
        if (DetectedVendor != null && __isset.detectedVendor) {
            field.Name = "detectedVendor";
            field.Type = TType.String;
            field.ID = 8;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DetectedVendor);
            oprot.WriteFieldEnd();
        }
        if (DetectedProduct != null && __isset.detectedProduct) {
            field.Name = "detectedProduct";
            field.Type = TType.String;
            field.ID = 9;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DetectedProduct);
            oprot.WriteFieldEnd();
        }
        if (DetectedModel != null && __isset.detectedModel) {
            field.Name = "detectedModel";
            field.Type = TType.String;
            field.ID = 10;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DetectedModel);
            oprot.WriteFieldEnd();
        }
        if (DetectedVID != null && __isset.detectedVID) {
            field.Name = "detectedVID";
            field.Type = TType.String;
            field.ID = 11;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DetectedVID);
            oprot.WriteFieldEnd();
        }
        if (DetectedPID != null && __isset.detectedPID) {
            field.Name = "detectedPID";
            field.Type = TType.String;
            field.ID = 12;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DetectedPID);
            oprot.WriteFieldEnd();
        }
        if (InterfaceType != null && __isset.interfaceType) {
            field.Name = "interfaceType";
            field.Type = TType.String;
            field.ID = 13;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(InterfaceType);
            oprot.WriteFieldEnd();
        }
        if (DriveType != null && __isset.driveType) {
            field.Name = "driveType";
            field.Type = TType.String;
            field.ID = 14;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DriveType);
            oprot.WriteFieldEnd();
        }
        if (DriveFormat != null && __isset.driveFormat) {
            field.Name = "driveFormat";
            field.Type = TType.String;
            field.ID = 15;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DriveFormat);
            oprot.WriteFieldEnd();
        }
        // Without the stop marker a reader would take the bytes after this struct as another
        // field.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
    }

    /// <summary>
    /// Prints every field whether or not its flag is up. StringBuilder.Append writes a null string
    /// as nothing and an unset Size or BpSector as 0, so the text cannot tell unset from empty or
    /// zero, e.g. "DeviceInfo(Vendor: ,SerialNumber: ,...,Size: 0,...".
    /// </summary>
    public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeviceInfo(");
        __sb.Append("Vendor: ");
        __sb.Append(Vendor);
        __sb.Append(",SerialNumber: ");
        __sb.Append(SerialNumber);
        __sb.Append(",Product: ");
        __sb.Append(Product);
        __sb.Append(",Revision: ");
        __sb.Append(Revision);
        __sb.Append(",Model: ");
        __sb.Append(Model);
        __sb.Append(",Size: ");
        __sb.Append(Size);
        __sb.Append(",BpSector: ");
        __sb.Append(BpSector);
        __sb.Append(",DetectedVendor: ");
        __sb.Append(DetectedVendor);
        __sb.Append(",DetectedProduct: ");
        __sb.Append(DetectedProduct);
        __sb.Append(",DetectedModel: ");
        __sb.Append(DetectedModel);
        __sb.Append(",DetectedVID: ");
        __sb.Append(DetectedVID);
        __sb.Append(",DetectedPID: ");
        __sb.Append(DetectedPID);
        __sb.Append(",InterfaceType: ");
        __sb.Append(InterfaceType);
        __sb.Append(",DriveType: ");
        __sb.Append(DriveType);
        __sb.Append(",DriveFormat: ");
        __sb.Append(DriveFormat);
        __sb.Append(")");
        return __sb.ToString();
    }

}
