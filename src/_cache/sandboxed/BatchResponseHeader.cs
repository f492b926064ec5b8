/*
 * Reads and writes the header returned with a batch response, which holds one authentication
 * ticket under key 1; every other key is skipped on read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class BatchResponseHeader : ProtoItem
    {

        [DefaultValue("")]
        public string authenticationTicket = "";
        public BatchResponseHeader()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    authenticationTicket = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // A null or empty ticket is left out, and a reader then keeps the empty-string
            // default.
            if (!string.IsNullOrEmpty(authenticationTicket))
            {
                _output.Write(1, authenticationTicket);
            }

        }
    }


}
