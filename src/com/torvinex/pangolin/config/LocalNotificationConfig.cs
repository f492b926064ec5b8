/*
 * Describes one local notification rule as an event type, an integer offset and a list of
 * payloads, read and written through RakshaItem's keyed stream under keys 1 to 3.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LocalNotificationConfig : RakshaItem
    {


        [DefaultValue(LocalNotificationType.Unknown)]
        public LocalNotificationType eventType;
        [DefaultValue(0)]
        public int offset;
        public LocalNotificationPayload[] payloads = new LocalNotificationPayload[] {};
        public LocalNotificationConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    eventType = (LocalNotificationType)_input.ReadInt();
                    break;
                case 2:
                    offset = _input.ReadIntZ();
                    break;
                case 3:
                    {
                        payloads = (LocalNotificationPayload[])_input.ReadObjects(typeof(LocalNotificationPayload));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // eventType has no initializer, so it starts at enum value 0, and Write omits it only
            // when it is 0. Any other value is sent as its integer, which pairs with the int read
            // in ReadKey.
            if (eventType != 0)
            {
                _output.Write(1, (int)eventType);
            }

            if (offset != 0)
            {
                _output.WriteZ(2, offset);
            }

            if (payloads != null)
            {
                _output.Write(3, payloads);
            }

        }
    }


}
