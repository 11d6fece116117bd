/*
 * Sends a benchmark report to the report server and brings back its string answer over Thrift.
 * Client.SubmitResult writes a call message holding a SubmitResult_args that wraps the report and
 * flushes it. It then blocks, reading the reply into a SubmitResult_result, and returns that
 * struct's Success string. An Exception-typed reply is thrown as TApplicationException, and a
 * reply without Success throws MissingResult. The args and result structs use the same
 * flag-and-skip scheme as the other Thrift structs.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

/// <summary>
/// Thrift service that takes a benchmark report and answers with a link to it. The method name and
/// the field IDs of its args and result structs are the wire contract shared with the report server.
/// </summary>
public class FlashBenchServer {
    public class Client {
        /// <summary>
        /// One protocol object serves both directions. recv_SubmitResult does not compare the
        /// reply's sequence ID, so each send must be followed by its own receive before the next
        /// send.
        /// </summary>
        public Client(TProtocol prot)
        {
            iprot_ = prot;
            oprot_ = prot;
        }

        protected TProtocol iprot_;
        protected TProtocol oprot_;
        /// <summary>
        /// seqid_ is never assigned in this class, so every call goes out with sequence ID 0.
        /// </summary>
        protected int seqid_;

        /// <summary>
        /// A blocking round trip. Exceptions from either half, transport failures included, pass
        /// straight to the caller.
        /// </summary>
        public string SubmitResult(PerformanceReport report)
        {
            send_SubmitResult(report);
            return recv_SubmitResult();
        }

        public void send_SubmitResult(PerformanceReport report)
        {
            oprot_.WriteMessageBegin(new TMessage("SubmitResult", TMessageType.Call, seqid_));
            SubmitResult_args args = new SubmitResult_args();
            args.Report = report;
            args.Write(oprot_);
            oprot_.WriteMessageEnd();
            // Flush pushes the buffered call onto the wire; without it, a buffering transport
            // could hold the call while recv waits for a reply.
            oprot_.Transport.Flush();
        }

        public string recv_SubmitResult()
        {
            TMessage msg = iprot_.ReadMessageBegin();
            // A failed call comes back as an Exception message whose body is a
            // TApplicationException, not a result struct. The message end is still read before
            // throwing, to keep the protocol in step.
            if (msg.Type == TMessageType.Exception) {
                TApplicationException x = TApplicationException.Read(iprot_);
                iprot_.ReadMessageEnd();
                throw x;
            }
            SubmitResult_result result = new SubmitResult_result();
            result.Read(iprot_);
            iprot_.ReadMessageEnd();
            // A reply that decoded but carried no field 0, or carried it with the wrong type,
            // leaves this flag down and ends in the MissingResult throw.
            if (result.__isset.success) {
                return result.Success;
            }
            throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SubmitResult failed: unknown result");
        }

    }

    [Serializable]
    public class SubmitResult_args : TBase
    {
        /// <summary>
        /// The call's single argument, sent as field ID 1.
        /// </summary>
        private PerformanceReport _report;

        public PerformanceReport Report
        {
            get
            {
                return _report;
            }
            set
            {
                __isset.report = true;
                this._report = value;
            }
        }


        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool report;
        }

        public SubmitResult_args() {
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
                        if (field.Type == TType.Struct) {
                            // A fresh PerformanceReport is created before reading, so nothing from
                            // a previous Report survives.
                            Report = new PerformanceReport();
                            Report.Read(iprot);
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
            TStruct struc = new TStruct("SubmitResult_args");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // A null or never-assigned Report sends an args struct with no fields, and a fresh
            // reader then leaves Report null.
            if (Report != null && __isset.report) {
                field.Name = "report";
                field.Type = TType.Struct;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                Report.Write(oprot);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("SubmitResult_args(");
            __sb.Append("Report: ");
            // Unlike the result's ToString, a null Report prints as <null> rather than nothing.
            __sb.Append(Report== null ? "<null>" : Report.ToString());
            __sb.Append(")");
            return __sb.ToString();
        }

    }

    [Serializable]
    public class SubmitResult_result : TBase
    {
        /// <summary>
        /// The return value travels as field ID 0.
        /// </summary>
        private string _success;

        public string Success
        {
            get
            {
                return _success;
            }
            set
            {
                __isset.success = true;
                this._success = value;
            }
        }


        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool success;
        }

        public SubmitResult_result() {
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
                    case 0:
                        if (field.Type == TType.String) {
                            Success = iprot.ReadString();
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
            TStruct struc = new TStruct("SubmitResult_result");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Success goes out only when flagged and not null. A null answer therefore reaches the
            // client as a reply without field 0, and recv_SubmitResult throws MissingResult.
            if (this.__isset.success) {
                if (Success != null) {
                    field.Name = "Success";
                    field.Type = TType.String;
                    field.ID = 0;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(Success);
                    oprot.WriteFieldEnd();
                }
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("SubmitResult_result(");
            __sb.Append("Success: ");
            __sb.Append(Success);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
