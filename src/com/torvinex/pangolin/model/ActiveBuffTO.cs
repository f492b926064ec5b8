/*
 * Records one active player buff: its PlayerBuffId, a start time in milliseconds, a duration in
 * ticks and a remaining race count. ReadKey loads keys 1 to 4 and Write sends them back, leaving
 * out an empty id and any zero number.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class ActiveBuffTO : ProtoItem
    {

        [DefaultValue("")]
        public string PlayerBuffId = "";
        [DefaultValue(0L)]
        public Int64 StartTsMs;
        [DefaultValue(0L)]
        public Int64 DurationTicks;
        [DefaultValue(0L)]
        public Int64 RemainingRacesCount;
        public ActiveBuffTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    PlayerBuffId = _input.ReadString();
                    break;
                case 2:
                    // The three Int64 fields are read with ReadLongZ to match the WriteZ calls in
                    // Write; a change on one side must be matched on the other.
                    StartTsMs = _input.ReadLongZ();
                    break;
                case 3:
                    DurationTicks = _input.ReadLongZ();
                    break;
                case 4:
                    RemainingRacesCount = _input.ReadLongZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// A zero RemainingRacesCount is not written, so it reads back as 0, the same as a missing
        /// key.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(PlayerBuffId))
            {
                _output.Write(1, PlayerBuffId);
            }

            if (StartTsMs != 0)
            {
                _output.WriteZ(2, StartTsMs);
            }

            if (DurationTicks != 0)
            {
                _output.WriteZ(3, DurationTicks);
            }

            if (RemainingRacesCount != 0)
            {
                _output.WriteZ(4, RemainingRacesCount);
            }

        }
    }


}
