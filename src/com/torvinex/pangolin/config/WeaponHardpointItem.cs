/*
 * Three nested records describe a weapon hardpoint: WeaponHardpointItem holds placement, aim,
 * launch and targeting values plus an optional WeaponProgression; the progression holds an array
 * of WeaponLevelItem entries; each level entry names a weapon by id and resolves it through
 * GameConfig. Reading flows top-down, with ReadObject and ReadObjects building the nested levels,
 * and writing mirrors it, each class emitting only fields that differ from their initial values.
 * Key numbers in ReadKey and Write must stay paired in each class.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class WeaponHardpointItem : RakshaItem
    {


        [DefaultValue(UpgradeType.None)]
        public UpgradeType upgradeRef = UpgradeType.None;
        /// <summary>
        /// Null unless key 2 is present; code reaching weaponLevels through this field must check
        /// for null first.
        /// </summary>
        [DefaultValue(null)]
        public WeaponProgression weaponProgression;
        [DefaultValue(false)]
        public bool affectedByBuffs;
        [DefaultValue(0f)]
        public float positionOffset;
        [DefaultValue(0f)]
        public float distanceOffset;
        [DefaultValue(0f)]
        public float aimAngle;
        [DefaultValue(false)]
        public bool rotateParent;
        [DefaultValue(LaunchType.Fixed)]
        public LaunchType launchType;
        [DefaultValue(0f)]
        public float launchDelay;
        [DefaultValue(TargetType.Fixed)]
        public TargetType targetType;
        [DefaultValue(0f)]
        public float targetOffset;
        /// <summary>
        /// Starts at 1, not 0, and Write omits it only at exactly 1; for example 1.5f writes key
        /// 12, and 0f writes key 12 too.
        /// </summary>
        [DefaultValue(1f)]
        public float targetMultiplier = 1f;
        public WeaponHardpointItem()
        {
        }

        /// <summary>
        /// Each branch consumes one value for its key; the enum cases cast the raw int without a
        /// range check, so an unknown number is kept as an undefined enum value.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    upgradeRef = (UpgradeType)_input.ReadInt();
                    break;
                case 2:
                    weaponProgression = (WeaponProgression)_input.ReadObject(typeof(WeaponProgression));
                    break;
                case 3:
                    affectedByBuffs = _input.ReadBool();
                    break;
                case 4:
                    positionOffset = _input.ReadFloat();
                    break;
                case 5:
                    distanceOffset = _input.ReadFloat();
                    break;
                case 6:
                    aimAngle = _input.ReadFloat();
                    break;
                case 7:
                    rotateParent = _input.ReadBool();
                    break;
                case 8:
                    launchType = (LaunchType)_input.ReadInt();
                    break;
                case 9:
                    launchDelay = _input.ReadFloat();
                    break;
                case 10:
                    targetType = (TargetType)_input.ReadInt();
                    break;
                case 11:
                    targetOffset = _input.ReadFloat();
                    break;
                case 12:
                    targetMultiplier = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (upgradeRef != UpgradeType.None)
            {
                _output.Write(1, (int)upgradeRef);
            }

            if (weaponProgression != null)
            {
                _output.Write(2, weaponProgression, true);
            }

            if (affectedByBuffs)
            {
                _output.Write(3, affectedByBuffs);
            }

            // Floats are compared exactly, so -0f counts as zero and is omitted, while any tiny
            // non-zero offset is written.
            if (positionOffset != 0f)
            {
                _output.Write(4, positionOffset);
            }

            if (distanceOffset != 0f)
            {
                _output.Write(5, distanceOffset);
            }

            if (aimAngle != 0f)
            {
                _output.Write(6, aimAngle);
            }

            if (rotateParent)
            {
                _output.Write(7, rotateParent);
            }

            if (launchType != 0)
            {
                _output.Write(8, (int)launchType);
            }

            if (launchDelay != 0f)
            {
                _output.Write(9, launchDelay);
            }

            if (targetType != 0)
            {
                _output.Write(10, (int)targetType);
            }

            if (targetOffset != 0f)
            {
                _output.Write(11, targetOffset);
            }

            if (targetMultiplier != 1f)
            {
                _output.Write(12, targetMultiplier);
            }

        }
    }


    /// <summary>
    /// Wraps the per-level weapon list so it can be nested as one object under key 2 of a
    /// hardpoint.
    /// </summary>
    public class WeaponProgression : RakshaItem
    {


        /// <summary>
        /// Starts empty so a progression read without key 1 still has a non-null array; Write skips
        /// it only when it is set to null.
        /// </summary>
        public WeaponLevelItem[] weaponLevels = new WeaponLevelItem[] {};
        public WeaponProgression()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    {
                        weaponLevels = (WeaponLevelItem[])_input.ReadObjects(typeof(WeaponLevelItem));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (weaponLevels != null)
            {
                _output.Write(1, weaponLevels);
            }

        }
    }


    /// <summary>
    /// One entry of a progression, storing only a weapon id.
    /// </summary>
    public class WeaponLevelItem : RakshaItem
    {


        [DefaultValue("")]
        public string weapon_id = "";
        public WeaponTemplate weapon
        {
            // Resolved through GameConfig on every call; the stored id, not the template, is what
            // gets serialized.
            get { return GetDb<GameConfig>().GetWeaponDatabaseById(weapon_id); }
        }
        public WeaponLevelItem()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    weapon_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Null and empty ids are treated alike and omitted.
            if (!string.IsNullOrEmpty(weapon_id))
            {
                _output.Write(1, weapon_id);
            }

        }
    }


}
