/*
 * Describes one video event: an event type, whether it is interstitial, a weighting, stat
 * conditions, daily and timing limits, and a reward chest referenced by id. ReadKey maps keys 1 to
 * 9 onto these fields, reading the conditions as a nested array, and Write emits the same keys in
 * order while leaving out values equal to their starting defaults. The Reward property turns
 * Reward_id into a ChestTemplate by looking it up in GameConfig.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VideoEventTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue(VideoEventType.AfterFirstRace)]
        public VideoEventType Event;
        [DefaultValue(false)]
        public bool IsInterstitial;
        /// <summary>
        /// Defaults to 1 rather than 0, so Write skips it at 1; a value of 0 is written explicitly,
        /// for example Weighting = 0f produces key 4.
        /// </summary>
        [DefaultValue(1f)]
        public float Weighting = 1f;
        /// <summary>
        /// Starts as an empty array so a read that lacks key 5 leaves a usable empty list; Write
        /// only skips it when it is set to null.
        /// </summary>
        public StatCondition[] Conditions = new StatCondition[] {};
        [DefaultValue(0)]
        public int DailyCount;
        [DefaultValue(0)]
        public int EventCooldown;
        [DefaultValue(0)]
        public int EventDuration;
        [DefaultValue("")]
        public string Reward_id = "";
        public ChestTemplate Reward
        {
            // Looked up from Reward_id on each access; nothing is cached here.
            get { return GetDb<GameConfig>().GetChestDatabaseById(Reward_id); }
        }
        public VideoEventTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    Event = (VideoEventType)_input.ReadInt();
                    break;
                case 3:
                    IsInterstitial = _input.ReadBool();
                    break;
                case 4:
                    Weighting = _input.ReadFloat();
                    break;
                case 5:
                    {
                        Conditions = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
                        break;
                    }
                case 6:
                    DailyCount = _input.ReadIntZ();
                    break;
                case 7:
                    EventCooldown = _input.ReadIntZ();
                    break;
                case 8:
                    EventDuration = _input.ReadIntZ();
                    break;
                case 9:
                    Reward_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (Event != 0)
            {
                _output.Write(2, (int)Event);
            }

            // Only true is written; false is the value a new instance already starts with.
            if (IsInterstitial)
            {
                _output.Write(3, IsInterstitial);
            }

            if (Weighting != 1f)
            {
                _output.Write(4, Weighting);
            }

            if (Conditions != null)
            {
                _output.Write(5, Conditions);
            }

            if (DailyCount != 0)
            {
                _output.WriteZ(6, DailyCount);
            }

            if (EventCooldown != 0)
            {
                _output.WriteZ(7, EventCooldown);
            }

            if (EventDuration != 0)
            {
                _output.WriteZ(8, EventDuration);
            }

            if (!string.IsNullOrEmpty(Reward_id))
            {
                _output.Write(9, Reward_id);
            }

        }
    }


}
