/*
 * Holds the settings and display strings for one timed event, and serialises them under keys 1 to
 * 27. The time fields are longs read with ReadLongZ and written with WriteZ, and GetStartDate
 * derives the effective start by adding StartOffsetMsecs to StartDateMsecs. EventMissions,
 * IntroFlow and OutroFlow are not stored: they resolve their id fields through the game config
 * database on every access. Write leaves out false bools, zero numbers and empty strings, all of
 * which equal the fields' starting values.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class EventTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue(false)]
        public bool Enabled;
        [DefaultValue(false)]
        public bool MustGoOnlineToStart;
        /// <summary>
        /// Read with ReadIntZ and written with WriteZ, so the two calls must stay paired on key 4.
        /// </summary>
        [DefaultValue(0)]
        public int MinPlayerLevel;
        [DefaultValue(0L)]
        public long ShowDateMsecs;
        [DefaultValue(0L)]
        public long StartDateMsecs;
        [DefaultValue(0L)]
        public long StartOffsetMsecs;
        [DefaultValue(0L)]
        public long EndDateMsecs;
        [DefaultValue(0L)]
        public long HideDateMsecs;
        /// <summary>
        /// Starts as an empty array and is written whenever it is not null, including when it is
        /// empty.
        /// </summary>
        public string[] EventMissions_id = new string[] {};
        [DefaultValue("")]
        public string IntroFlow_id = "";
        [DefaultValue("")]
        public string OutroFlow_id = "";
        [DefaultValue("")]
        public string EventVehiclePrefab = "";
        [DefaultValue("")]
        public string EventBigVehiclePrefab = "";
        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string Desc = "";
        [DefaultValue("")]
        public string Image = "";
        [DefaultValue("")]
        public string CharacterSprite = "";
        [DefaultValue("")]
        public string CharacterBgSprite = "";
        [DefaultValue("")]
        public string VehicleSprite = "";
        [DefaultValue("")]
        public string MissionStampSprite = "";
        [DefaultValue("")]
        public string AllMissionsCompleted = "";
        [DefaultValue("")]
        public string EventEnded = "";
        [DefaultValue("")]
        public string PickupCurrency_General = "";
        [DefaultValue("")]
        public string PickupCurrency1 = "";
        [DefaultValue("")]
        public string PickupCurrency2 = "";
        [DefaultValue("")]
        public string PickupCurrency3 = "";
        public MissionTemplate[] EventMissions
        {
            // Array.ConvertAll resolves each mission id in order, giving one result per id. It
            // throws ArgumentNullException if EventMissions_id is null.
            get { return System.Array.ConvertAll(EventMissions_id, GetDb<GameConfig>().GetMissionDatabaseById); }
        }
        public OnboardingFlowTemplate IntroFlow
        {
            get { return GetDb<GameConfig>().GetOnboardingFlowDatabaseById(IntroFlow_id); }
        }
        public OnboardingFlowTemplate OutroFlow
        {
            get { return GetDb<GameConfig>().GetOnboardingFlowDatabaseById(OutroFlow_id); }
        }
        /// <summary>How long after StartDateMsecs the event starts for players.</summary>
        public long GetEventStartOffset()
        {
            return StartOffsetMsecs;
        }
        /// <summary>
        /// Adds the offset to the stored start. For example, StartDateMsecs 1000 with
        /// StartOffsetMsecs 500 returns 1500, and a zero offset returns StartDateMsecs unchanged.
        /// </summary>
        public long GetStartDate()
        {
            // Goes through GetEventStartOffset rather than reading the field, so a change to that
            // method also changes this result.
            return StartDateMsecs + GetEventStartOffset();
        }
        public EventTemplate()
        {
        }

        /// <summary>
        /// Keys 5 to 9 all read longs with ReadLongZ. Any key above 27 is passed to Skip.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    Enabled = _input.ReadBool();
                    break;
                case 3:
                    MustGoOnlineToStart = _input.ReadBool();
                    break;
                case 4:
                    MinPlayerLevel = _input.ReadIntZ();
                    break;
                case 5:
                    ShowDateMsecs = _input.ReadLongZ();
                    break;
                case 6:
                    StartDateMsecs = _input.ReadLongZ();
                    break;
                case 7:
                    StartOffsetMsecs = _input.ReadLongZ();
                    break;
                case 8:
                    EndDateMsecs = _input.ReadLongZ();
                    break;
                case 9:
                    HideDateMsecs = _input.ReadLongZ();
                    break;
                case 10:
                    EventMissions_id = _input.ReadStrings();
                    break;
                case 11:
                    IntroFlow_id = _input.ReadString();
                    break;
                case 12:
                    OutroFlow_id = _input.ReadString();
                    break;
                case 13:
                    EventVehiclePrefab = _input.ReadString();
                    break;
                case 14:
                    EventBigVehiclePrefab = _input.ReadString();
                    break;
                case 15:
                    Name = _input.ReadString();
                    break;
                case 16:
                    Desc = _input.ReadString();
                    break;
                case 17:
                    Image = _input.ReadString();
                    break;
                case 18:
                    CharacterSprite = _input.ReadString();
                    break;
                case 19:
                    CharacterBgSprite = _input.ReadString();
                    break;
                case 20:
                    VehicleSprite = _input.ReadString();
                    break;
                case 21:
                    MissionStampSprite = _input.ReadString();
                    break;
                case 22:
                    AllMissionsCompleted = _input.ReadString();
                    break;
                case 23:
                    EventEnded = _input.ReadString();
                    break;
                case 24:
                    PickupCurrency_General = _input.ReadString();
                    break;
                case 25:
                    PickupCurrency1 = _input.ReadString();
                    break;
                case 26:
                    PickupCurrency2 = _input.ReadString();
                    break;
                case 27:
                    PickupCurrency3 = _input.ReadString();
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

            // Only true is written for each of the two bools. False is left out and reads back as
            // the default of false.
            if (Enabled)
            {
                _output.Write(2, Enabled);
            }

            if (MustGoOnlineToStart)
            {
                _output.Write(3, MustGoOnlineToStart);
            }

            if (MinPlayerLevel != 0)
            {
                _output.WriteZ(4, MinPlayerLevel);
            }

            // Each of the five time values is written with WriteZ, and only when it is nonzero. A
            // zero date is left out and reads back as 0L.
            if (ShowDateMsecs != 0L)
            {
                _output.WriteZ(5, ShowDateMsecs);
            }

            if (StartDateMsecs != 0L)
            {
                _output.WriteZ(6, StartDateMsecs);
            }

            if (StartOffsetMsecs != 0L)
            {
                _output.WriteZ(7, StartOffsetMsecs);
            }

            if (EndDateMsecs != 0L)
            {
                _output.WriteZ(8, EndDateMsecs);
            }

            if (HideDateMsecs != 0L)
            {
                _output.WriteZ(9, HideDateMsecs);
            }

            if (EventMissions_id != null)
            {
                _output.Write(10, EventMissions_id);
            }

            if (!string.IsNullOrEmpty(IntroFlow_id))
            {
                _output.Write(11, IntroFlow_id);
            }

            if (!string.IsNullOrEmpty(OutroFlow_id))
            {
                _output.Write(12, OutroFlow_id);
            }

            if (!string.IsNullOrEmpty(EventVehiclePrefab))
            {
                _output.Write(13, EventVehiclePrefab);
            }

            if (!string.IsNullOrEmpty(EventBigVehiclePrefab))
            {
                _output.Write(14, EventBigVehiclePrefab);
            }

            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(15, Name);
            }

            if (!string.IsNullOrEmpty(Desc))
            {
                _output.Write(16, Desc);
            }

            if (!string.IsNullOrEmpty(Image))
            {
                _output.Write(17, Image);
            }

            if (!string.IsNullOrEmpty(CharacterSprite))
            {
                _output.Write(18, CharacterSprite);
            }

            if (!string.IsNullOrEmpty(CharacterBgSprite))
            {
                _output.Write(19, CharacterBgSprite);
            }

            if (!string.IsNullOrEmpty(VehicleSprite))
            {
                _output.Write(20, VehicleSprite);
            }

            if (!string.IsNullOrEmpty(MissionStampSprite))
            {
                _output.Write(21, MissionStampSprite);
            }

            if (!string.IsNullOrEmpty(AllMissionsCompleted))
            {
                _output.Write(22, AllMissionsCompleted);
            }

            if (!string.IsNullOrEmpty(EventEnded))
            {
                _output.Write(23, EventEnded);
            }

            if (!string.IsNullOrEmpty(PickupCurrency_General))
            {
                _output.Write(24, PickupCurrency_General);
            }

            if (!string.IsNullOrEmpty(PickupCurrency1))
            {
                _output.Write(25, PickupCurrency1);
            }

            if (!string.IsNullOrEmpty(PickupCurrency2))
            {
                _output.Write(26, PickupCurrency2);
            }

            if (!string.IsNullOrEmpty(PickupCurrency3))
            {
                _output.Write(27, PickupCurrency3);
            }

        }
    }


}
