/*
 * Describes one mission, read from and written to keyed fields: display strings, the stat it
 * tracks and the target amount, tags, star count, weighting, level bounds, rewards and optional
 * event overrides. ReadKey assigns one field per key, and keys 1 to 18 are mirrored exactly in
 * Write. Write leaves out any field equal to its starting value, so a key missing on read leaves
 * the initializer in place. ChestReward resolves the stored id through the GameConfig database on
 * every access.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class MissionTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string Desc = "";
        [DefaultValue("")]
        public string Icon = "";
        [DefaultValue(MissionCategoryType.Legacy)]
        public MissionCategoryType MissionCategory;
        [DefaultValue(StatType.TotalScore)]
        public StatType Stat;
        [DefaultValue(StatScopeType.Global)]
        public StatScopeType Scope;
        [DefaultValue(0L)]
        public long Amount;
        public MissionTagType[] Tags = new MissionTagType[] {};
        [DefaultValue(1)]
        public int NumStars = 1;
        [DefaultValue(1f)]
        public float Weighting = 1f;
        [DefaultValue(0)]
        public int MinLevel;
        [DefaultValue(0)]
        public int MaxLevel;
        [DefaultValue(false)]
        public bool CompleteOnce;
        public Resource[] Rewards = new Resource[] {};
        [DefaultValue(false)]
        public bool RewardsScaleWithLevel;
        [DefaultValue("")]
        public string ChestReward_id = "";
        [DefaultValue(null)]
        public MissionEventOverrides EventOverrides;
        /// <summary>
        /// The result is not cached: each get performs a fresh lookup by ChestReward_id, so a
        /// changed id takes effect immediately. What comes back for an empty id depends on
        /// GetChestDatabaseById.
        /// </summary>
        public ChestTemplate ChestReward
        {
            get { return GetDb<GameConfig>().GetChestDatabaseById(ChestReward_id); }
        }
        public MissionTemplate()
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
                    Name = _input.ReadString();
                    break;
                case 3:
                    Desc = _input.ReadString();
                    break;
                case 4:
                    Icon = _input.ReadString();
                    break;
                case 5:
                    // Enum fields travel as plain ints, and the cast accepts any int, including
                    // values with no named member.
                    MissionCategory = (MissionCategoryType)_input.ReadInt();
                    break;
                case 6:
                    Stat = (StatType)_input.ReadInt();
                    break;
                case 7:
                    Scope = (StatScopeType)_input.ReadInt();
                    break;
                case 8:
                    // Amount is a long read with ReadLongZ, matching WriteZ(8, ...) in Write.
                    Amount = _input.ReadLongZ();
                    break;
                case 9:
                    // Key 9 carries the tags as an int array. ConvertAll maps each int to
                    // MissionTagType one for one, and Write does the reverse.
                    Tags = System.Array.ConvertAll(_input.ReadInts(), v => (MissionTagType)v);
                    break;
                case 10:
                    // NumStars starts at 1, not 0, so an absent key 10 keeps 1. Write skips the
                    // field only when it equals 1: NumStars 3 is written and read back as 3, while
                    // NumStars 1 is omitted and restored by the initializer.
                    NumStars = _input.ReadIntZ();
                    break;
                case 11:
                    // Same scheme as NumStars, with a starting value of 1f. Write compares floats
                    // exactly, so 1.0001f is written.
                    Weighting = _input.ReadFloat();
                    break;
                case 12:
                    MinLevel = _input.ReadIntZ();
                    break;
                case 13:
                    MaxLevel = _input.ReadIntZ();
                    break;
                case 14:
                    CompleteOnce = _input.ReadBool();
                    break;
                case 15:
                    {
                        Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
                        break;
                    }
                case 16:
                    RewardsScaleWithLevel = _input.ReadBool();
                    break;
                case 17:
                    ChestReward_id = _input.ReadString();
                    break;
                case 18:
                    // The nested object is read whole. It stays null when the key is absent, which
                    // is the same null that Write skips.
                    EventOverrides = (MissionEventOverrides)_input.ReadObject(typeof(MissionEventOverrides));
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

            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(2, Name);
            }

            if (!string.IsNullOrEmpty(Desc))
            {
                _output.Write(3, Desc);
            }

            if (!string.IsNullOrEmpty(Icon))
            {
                _output.Write(4, Icon);
            }

            // Enum fields without an initializer start at their zero value, so testing against 0
            // here matches what ReadKey leaves when the key is missing.
            if (MissionCategory != 0)
            {
                _output.Write(5, (int)MissionCategory);
            }

            if (Stat != 0)
            {
                _output.Write(6, (int)Stat);
            }

            if (Scope != 0)
            {
                _output.Write(7, (int)Scope);
            }

            if (Amount != 0L)
            {
                _output.WriteZ(8, Amount);
            }

            // Only null is skipped, so an empty Tags array (the initial value) is still passed to
            // Write under key 9.
            if (Tags != null)
            {
                _output.Write(9, System.Array.ConvertAll(Tags, v => (int)v));
            }

            if (NumStars != 1)
            {
                _output.WriteZ(10, NumStars);
            }

            if (Weighting != 1f)
            {
                _output.Write(11, Weighting);
            }

            if (MinLevel != 0)
            {
                _output.WriteZ(12, MinLevel);
            }

            if (MaxLevel != 0)
            {
                _output.WriteZ(13, MaxLevel);
            }

            if (CompleteOnce)
            {
                _output.Write(14, CompleteOnce);
            }

            if (Rewards != null)
            {
                _output.Write(15, Rewards);
            }

            if (RewardsScaleWithLevel)
            {
                _output.Write(16, RewardsScaleWithLevel);
            }

            if (!string.IsNullOrEmpty(ChestReward_id))
            {
                _output.Write(17, ChestReward_id);
            }

            if (EventOverrides != null)
            {
                _output.Write(18, EventOverrides, true);
            }

        }
    }


}
