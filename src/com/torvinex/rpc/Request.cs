/*
 * Wire form of one command within a batch: its id, its rpc type code, and its header and request
 * bodies as already-serialized bytes. An unknown key is skipped, and a zero or empty field is not
 * written.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.rpc
{
    public class Request : ProtoItem
    {

        [DefaultValue(0)]
        public Int32 id;
        [DefaultValue(0)]
        public Int32 rpcType;
        public byte[] header = new byte[] {};
        public byte[] body = new byte[] {};
        public Request()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadIntZ();
                    break;
                case 2:
                    // Both integer fields are read with ReadIntZ to match WriteZ.
                    rpcType = _input.ReadIntZ();
                    break;
                case 3:
                    header = _input.ReadBytes();
                    break;
                case 4:
                    body = _input.ReadBytes();
                    break;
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

            if (rpcType != 0)
            {
                _output.WriteZ(2, rpcType);
            }

            if (header != null && header.Length > 0)
            {
                _output.Write(3, header);
            }

            // Bytes are written only when non-empty, so an empty body and a missing one read back
            // the same.
            if (body != null && body.Length > 0)
            {
                _output.Write(4, body);
            }

        }
    }


}
