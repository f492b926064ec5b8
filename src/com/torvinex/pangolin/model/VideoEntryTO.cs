/*
 * Holds the state of one video event as a keyed message: the event type, the ActiveEvent string, a
 * timer flag, an end time in seconds, a day count, a daily count and a cooldown. UserProfileTO
 * keeps a list of these under key 37. ReadKey assigns keys 1 to 7 and skips any other key. Write
 * leaves out each value equal to its default.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class VideoEntryTO : ProtoItem
    {

        /// <summary>
        /// AfterFirstRace is the enum default. An entry of that type writes no key 1 and relies on
        /// this initializer when read back.
        /// </summary>
        [DefaultValue(com.torvinex.pangolin.config.VideoEventType.AfterFirstRace)]
        public com.torvinex.pangolin.config.VideoEventType Event = com.torvinex.pangolin.config.VideoEventType.AfterFirstRace;
        [DefaultValue("")]
        public string ActiveEvent = "";
        [DefaultValue(false)]
        public bool HasTimer;
        /// <summary>
        /// The signed integers use the ReadIntZ and WriteZ pair. As Int32 they range from -2^31 to
        /// 2^31-1, and a zero is left out on write.
        /// </summary>
        [DefaultValue(0)]
        public Int32 UnixEventEndSecs;
        [DefaultValue(0)]
        public Int32 UnixDayCount;
        [DefaultValue(0)]
        public Int32 DailyCount;
        [DefaultValue(0)]
        public Int32 Cooldown;
        public VideoEntryTO()
        {
        }

        /// <summary>
        /// Each case only assigns, so a key repeated in the input keeps its later value.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Event = (com.torvinex.pangolin.config.VideoEventType)_input.ReadUint();
                    break;
                case 2:
                    ActiveEvent = _input.ReadString();
                    break;
                case 3:
                    HasTimer = _input.ReadBool();
                    break;
                case 4:
                    UnixEventEndSecs = _input.ReadIntZ();
                    break;
                case 5:
                    UnixDayCount = _input.ReadIntZ();
                    break;
                case 6:
                    DailyCount = _input.ReadIntZ();
                    break;
                case 7:
                    Cooldown = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (Event != com.torvinex.pangolin.config.VideoEventType.AfterFirstRace)
            {
                _output.Write(1, (UInt32)Event);
            }

            if (!string.IsNullOrEmpty(ActiveEvent))
            {
                _output.Write(2, ActiveEvent);
            }

            // HasTimer is written only when true, so false and an absent key read back the same.
            if (HasTimer)
            {
                _output.Write(3, HasTimer);
            }

            if (UnixEventEndSecs != 0)
            {
                _output.WriteZ(4, UnixEventEndSecs);
            }

            if (UnixDayCount != 0)
            {
                _output.WriteZ(5, UnixDayCount);
            }

            if (DailyCount != 0)
            {
                _output.WriteZ(6, DailyCount);
            }

            if (Cooldown != 0)
            {
                _output.WriteZ(7, Cooldown);
            }

        }
    }


}
