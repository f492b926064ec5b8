/*
 * Names an event and a mission inside it as two string keys; each is sent only when non-empty and,
 * when absent on read, stays "".
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class StartEventMissionReq : ProtoItem
    {

        [DefaultValue("")]
        public string eventId = "";
        [DefaultValue("")]
        public string missionId = "";
        public StartEventMissionReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                // Unknown keys fall to Skip, so a message with extra fields still reads; a
                // repeated key 1 or 2 keeps the last value read.
                case 1:
                    eventId = _input.ReadString();
                    break;
                case 2:
                    missionId = _input.ReadString();
                    break;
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

            if (!string.IsNullOrEmpty(missionId))
            {
                _output.Write(2, missionId);
            }

        }
    }


}
