/*
 * Wire message for a batch's reply: an id, the serialized batch response header and one Response
 * per answered request. Reading and writing follow the same rules as BatchRequest: unknown keys
 * are skipped, and zero or empty values are not written.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.rpc
{
    public class BatchResponse : ProtoItem
    {

        /// <summary>
        /// The id is read with ReadIntZ and written with WriteZ, under key 1.
        /// </summary>
        [DefaultValue(0)]
        public Int32 id;
        public byte[] header = new byte[] {};
        public Response[] responses = new Response[] {};
        public BatchResponse()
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
                    header = _input.ReadBytes();
                    break;
                case 3:
                    {
                        // Key 3 replaces the whole responses array.
                        responses = (Response[])_input.ReadObjects(typeof(Response));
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

            if (header != null && header.Length > 0)
            {
                _output.Write(2, header);
            }

            // An empty responses array is still handed to Write, because only null is left out.
            if (responses != null)
            {
                _output.Write(3, responses);
            }

        }
    }


}
