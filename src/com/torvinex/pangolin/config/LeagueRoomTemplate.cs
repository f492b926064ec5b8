/*
 * Defines one league room: its id and tier, its display text, boss details and score to beat, art
 * references, and lists of zone ids, rewards and entries, all read and written through
 * RakshaItem's keyed stream. Scalars and strings are written only when they differ from their
 * defaults. The boss vehicle and zones are kept as ids and are resolved through the GameConfig
 * database only when the BossVehicle and Zones properties are read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LeagueRoomTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue(0)]
        public int Tier;
        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string Description = "";
        [DefaultValue("")]
        public string Subtitle = "";
        [DefaultValue("")]
        public string Complete = "";
        [DefaultValue("")]
        public string BossName = "";
        [DefaultValue("")]
        public string BossPortrait = "";
        [DefaultValue("")]
        public string BossPortrait_Half = "";
        [DefaultValue("")]
        public string BossVehicle_id = "";
        [DefaultValue(0L)]
        public long BossScoreToBeat;
        [DefaultValue(0)]
        public int RivalLevel;
        [DefaultValue(0)]
        public int CityPath;
        [DefaultValue("")]
        public string BackgroundSprite = "";
        [DefaultValue("")]
        public string GangIcon = "";
        [DefaultValue("")]
        public string WheelIcon = "";
        /// <summary>
        /// Zones_id, Rewards and Entries start as empty arrays rather than null, so Write emits
        /// them and Zones can convert them even when the stream never carried keys 16, 17 or 18.
        /// </summary>
        public string[] Zones_id = new string[] {};
        public Resource[] Rewards = new Resource[] {};
        public LeagueRoomEntryTemplate[] Entries = new LeagueRoomEntryTemplate[] {};
        /// <summary>
        /// Looks up BossVehicle_id through GameConfig's league-boss vehicle lookup on each access;
        /// nothing is cached.
        /// </summary>
        public VehicleTemplate BossVehicle
        {
            get { return GetDb<GameConfig>().GetLeagueBossVehicleDatabaseById(BossVehicle_id); }
        }
        public ZoneTemplate[] Zones
        {
            // Builds a new array on every call by passing each id in Zones_id, in order, to the
            // zone lookup, so the result has the same length as Zones_id; for ids {"a","b"} it
            // makes two lookups and returns two elements. Array.ConvertAll throws if Zones_id is
            // null.
            get { return System.Array.ConvertAll(Zones_id, GetDb<GameConfig>().GetZoneDatabaseById); }
        }
        public LeagueRoomTemplate()
        {
        }

        /// <summary>
        /// Keys need not arrive in order, because each case assigns only its own field, and a key
        /// seen twice leaves the later value. Key 19 belongs to BossPortrait_Half even though that
        /// field is declared next to BossPortrait; the key numbers, not the field order, define the
        /// format.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    Tier = _input.ReadIntZ();
                    break;
                case 3:
                    Name = _input.ReadString();
                    break;
                case 4:
                    Description = _input.ReadString();
                    break;
                case 5:
                    Subtitle = _input.ReadString();
                    break;
                case 6:
                    Complete = _input.ReadString();
                    break;
                case 7:
                    BossName = _input.ReadString();
                    break;
                case 8:
                    BossPortrait = _input.ReadString();
                    break;
                case 9:
                    BossVehicle_id = _input.ReadString();
                    break;
                case 10:
                    BossScoreToBeat = _input.ReadLongZ();
                    break;
                case 11:
                    RivalLevel = _input.ReadIntZ();
                    break;
                case 12:
                    CityPath = _input.ReadIntZ();
                    break;
                case 13:
                    BackgroundSprite = _input.ReadString();
                    break;
                case 14:
                    GangIcon = _input.ReadString();
                    break;
                case 15:
                    WheelIcon = _input.ReadString();
                    break;
                case 16:
                    Zones_id = _input.ReadStrings();
                    break;
                case 17:
                    {
                        // Array keys replace the whole field with the array the reader returns, so
                        // the empty initial array is discarded.
                        Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
                        break;
                    }
                case 18:
                    {
                        Entries = (LeagueRoomEntryTemplate[])_input.ReadObjects(typeof(LeagueRoomEntryTemplate));
                        break;
                    }
                case 19:
                    BossPortrait_Half = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Writes keys 1 to 18 in ascending order and then 19. Integer fields use WriteZ to pair
        /// with the ReadIntZ and ReadLongZ calls in ReadKey.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (Tier != 0)
            {
                _output.WriteZ(2, Tier);
            }

            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(3, Name);
            }

            if (!string.IsNullOrEmpty(Description))
            {
                _output.Write(4, Description);
            }

            if (!string.IsNullOrEmpty(Subtitle))
            {
                _output.Write(5, Subtitle);
            }

            if (!string.IsNullOrEmpty(Complete))
            {
                _output.Write(6, Complete);
            }

            if (!string.IsNullOrEmpty(BossName))
            {
                _output.Write(7, BossName);
            }

            if (!string.IsNullOrEmpty(BossPortrait))
            {
                _output.Write(8, BossPortrait);
            }

            if (!string.IsNullOrEmpty(BossVehicle_id))
            {
                _output.Write(9, BossVehicle_id);
            }

            if (BossScoreToBeat != 0L)
            {
                _output.WriteZ(10, BossScoreToBeat);
            }

            if (RivalLevel != 0)
            {
                _output.WriteZ(11, RivalLevel);
            }

            if (CityPath != 0)
            {
                _output.WriteZ(12, CityPath);
            }

            if (!string.IsNullOrEmpty(BackgroundSprite))
            {
                _output.Write(13, BackgroundSprite);
            }

            if (!string.IsNullOrEmpty(GangIcon))
            {
                _output.Write(14, GangIcon);
            }

            if (!string.IsNullOrEmpty(WheelIcon))
            {
                _output.Write(15, WheelIcon);
            }

            // The array fields are tested only for null, so an empty Zones_id, Rewards or Entries
            // is still written under its key.
            if (Zones_id != null)
            {
                _output.Write(16, Zones_id);
            }

            if (Rewards != null)
            {
                _output.Write(17, Rewards);
            }

            if (Entries != null)
            {
                _output.Write(18, Entries);
            }

            if (!string.IsNullOrEmpty(BossPortrait_Half))
            {
                _output.Write(19, BossPortrait_Half);
            }

        }
    }


}
