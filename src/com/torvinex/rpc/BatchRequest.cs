/*
 * Wire message for one batch: its id, the login ticket, the serialized batch header and the
 * requests, each under its own field key. ReadKey sets one field per key and skips unknown keys.
 * Write leaves out zero, empty and null values, so those fields are absent from the bytes and read
 * back as their initializers.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.rpc
{
    public class BatchRequest : ProtoItem
    {

        [DefaultValue(0)]
        public Int32 id;
        [DefaultValue("")]
        public string authenticationTicket = "";
        public byte[] header = new byte[] {};
        public Request[] requests = new Request[] {};
        public BatchRequest()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // The id is read with ReadIntZ to match the WriteZ used in Write.
                    id = _input.ReadIntZ();
                    break;
                case 2:
                    authenticationTicket = _input.ReadString();
                    break;
                case 3:
                    header = _input.ReadBytes();
                    break;
                case 4:
                    {
                        // The read replaces the whole requests array.
                        requests = (Request[])_input.ReadObjects(typeof(Request));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (id != 0)
            {
                _output.WriteZ(1, id);
            }

            if (!string.IsNullOrEmpty(authenticationTicket))
            {
                _output.Write(2, authenticationTicket);
            }

            if (header != null && header.Length > 0)
            {
                _output.Write(3, header);
            }

            // Unlike the other fields, requests is handed to Write whenever it is non-null, even
            // when it is empty.
            if (requests != null)
            {
                _output.Write(4, requests);
            }

        }
    }


}
