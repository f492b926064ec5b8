/*
 * Names a single event by id under key 1; Write leaves it out when null or empty, and the reader
 * then keeps the "" initializer.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class StartEventReq : ProtoItem
    {

        [DefaultValue("")]
        public string eventId = "";
        public StartEventReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    eventId = _input.ReadString();
                    break;
                // Keys other than 1 are passed to Skip, so their content is discarded.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(eventId))
            {
                _output.Write(1, eventId);
            }

        }
    }


}
