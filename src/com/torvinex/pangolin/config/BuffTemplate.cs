/*
 * Describes one buff: an id, its lifetime rules (lifetime type, duration, stack count, refresh on
 * stack), a mission tag, presentation strings, on/off effect flags, flat amounts such as heal and
 * damage, and multiplier-style numbers. ReadKey maps keys 1 to 30 onto these fields in declaration
 * order, and Write sends each field only when it differs from its initial value. Every modifier
 * field starts at 1 except scoreModifier, which starts at 0f, so omitted modifiers read back as
 * those values. The two enums go through ReadInt and an int cast, unlike the unsigned enum
 * encoding in the command messages.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class BuffTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        /// <summary>
        /// The field has no initializer, so it starts at the enum's zero value, and Write checks it
        /// against 0 rather than against a named member.
        /// </summary>
        [DefaultValue(BuffLifetimeType.Timed)]
        public BuffLifetimeType lifeTimeType;
        [DefaultValue(0f)]
        public float duration;
        [DefaultValue(0)]
        public int stacks;
        [DefaultValue(false)]
        public bool refreshDurationOnStack;
        /// <summary>
        /// Same as lifeTimeType: zero-initialized, compared to 0 in Write, and read with ReadInt.
        /// </summary>
        [DefaultValue(MissionTagType.NA)]
        public MissionTagType missionTag;
        [DefaultValue("")]
        public string effect = "";
        [DefaultValue("")]
        public string sfxEvent = "";
        [DefaultValue(false)]
        public bool screenWipe;
        [DefaultValue(false)]
        public bool zoom;
        [DefaultValue(false)]
        public bool magnet;
        [DefaultValue(false)]
        public bool piercing;
        [DefaultValue(false)]
        public bool critical;
        [DefaultValue(false)]
        public bool invulnerable;
        [DefaultValue(0)]
        public int heal;
        [DefaultValue(0)]
        public int shields;
        [DefaultValue(0)]
        public int damage;
        [DefaultValue(0)]
        public int damageBonus;
        /// <summary>
        /// Starting at 1f means a template that never sets key 19 reads back as 1f, and Write
        /// leaves 1f out; for example, damageModifier = 1.5f is sent as key 19, while 1f produces
        /// no key.
        /// </summary>
        [DefaultValue(1f)]
        public float damageModifier = 1f;
        [DefaultValue(0f)]
        public float speedBonus;
        [DefaultValue(1f)]
        public float speedModifer = 1f;
        [DefaultValue(1f)]
        public float fireRateModifier = 1f;
        /// <summary>
        /// An int that defaults to 1 and is written with WriteZ only when it is not 1, so a value
        /// of 0 is sent explicitly.
        /// </summary>
        [DefaultValue(1)]
        public int shotCountModifier = 1;
        [DefaultValue(0)]
        public int extraShots;
        [DefaultValue(0f)]
        public float difficultyBonus;
        [DefaultValue(1f)]
        public float difficultyModifier = 1f;
        [DefaultValue(1f)]
        public float collisionScaleModifier = 1f;
        /// <summary>
        /// Unlike the other modifiers, this starts at 0f, so it is omitted at 0f, and a value of 1f
        /// is sent.
        /// </summary>
        [DefaultValue(0f)]
        public float scoreModifier;
        [DefaultValue(1f)]
        public float cashModifier = 1f;
        [DefaultValue(1f)]
        public float xpModifier = 1f;
        public BuffTemplate()
        {
        }

        /// <summary>
        /// Keys follow field order from 1 to 30; each case overwrites its field, so a repeated key
        /// keeps the last value, and keys outside 1 to 30 go to Skip.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    // ReadInt pairs with the int cast in Write, whereas the command messages use
                    // ReadUint and UInt32 for their enums; the two forms must not be mixed for one
                    // key.
                    lifeTimeType = (BuffLifetimeType)_input.ReadInt();
                    break;
                case 3:
                    duration = _input.ReadFloat();
                    break;
                case 4:
                    stacks = _input.ReadIntZ();
                    break;
                case 5:
                    // Booleans are read with ReadBool; Write sends only true, so false and a
                    // missing key read back alike.
                    refreshDurationOnStack = _input.ReadBool();
                    break;
                case 6:
                    missionTag = (MissionTagType)_input.ReadInt();
                    break;
                case 7:
                    effect = _input.ReadString();
                    break;
                case 8:
                    sfxEvent = _input.ReadString();
                    break;
                case 9:
                    screenWipe = _input.ReadBool();
                    break;
                case 10:
                    zoom = _input.ReadBool();
                    break;
                case 11:
                    magnet = _input.ReadBool();
                    break;
                case 12:
                    piercing = _input.ReadBool();
                    break;
                case 13:
                    critical = _input.ReadBool();
                    break;
                case 14:
                    invulnerable = _input.ReadBool();
                    break;
                case 15:
                    heal = _input.ReadIntZ();
                    break;
                case 16:
                    shields = _input.ReadIntZ();
                    break;
                case 17:
                    damage = _input.ReadIntZ();
                    break;
                case 18:
                    damageBonus = _input.ReadIntZ();
                    break;
                case 19:
                    damageModifier = _input.ReadFloat();
                    break;
                case 20:
                    speedBonus = _input.ReadFloat();
                    break;
                case 21:
                    speedModifer = _input.ReadFloat();
                    break;
                case 22:
                    fireRateModifier = _input.ReadFloat();
                    break;
                case 23:
                    shotCountModifier = _input.ReadIntZ();
                    break;
                case 24:
                    extraShots = _input.ReadIntZ();
                    break;
                case 25:
                    difficultyBonus = _input.ReadFloat();
                    break;
                case 26:
                    difficultyModifier = _input.ReadFloat();
                    break;
                case 27:
                    collisionScaleModifier = _input.ReadFloat();
                    break;
                case 28:
                    scoreModifier = _input.ReadFloat();
                    break;
                case 29:
                    cashModifier = _input.ReadFloat();
                    break;
                case 30:
                    xpModifier = _input.ReadFloat();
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

            // The enum member with value 0 is never sent; whichever member that is, it is also
            // what an absent key 2 reads back as.
            if (lifeTimeType != 0)
            {
                _output.Write(2, (int)lifeTimeType);
            }

            if (duration != 0f)
            {
                _output.Write(3, duration);
            }

            if (stacks != 0)
            {
                _output.WriteZ(4, stacks);
            }

            if (refreshDurationOnStack)
            {
                _output.Write(5, refreshDurationOnStack);
            }

            if (missionTag != 0)
            {
                _output.Write(6, (int)missionTag);
            }

            if (!string.IsNullOrEmpty(effect))
            {
                _output.Write(7, effect);
            }

            if (!string.IsNullOrEmpty(sfxEvent))
            {
                _output.Write(8, sfxEvent);
            }

            // Each flag is written only when true; with keys 9 to 14 all false, none of them
            // appears in the output.
            if (screenWipe)
            {
                _output.Write(9, screenWipe);
            }

            if (zoom)
            {
                _output.Write(10, zoom);
            }

            if (magnet)
            {
                _output.Write(11, magnet);
            }

            if (piercing)
            {
                _output.Write(12, piercing);
            }

            if (critical)
            {
                _output.Write(13, critical);
            }

            if (invulnerable)
            {
                _output.Write(14, invulnerable);
            }

            if (heal != 0)
            {
                _output.WriteZ(15, heal);
            }

            if (shields != 0)
            {
                _output.WriteZ(16, shields);
            }

            if (damage != 0)
            {
                _output.WriteZ(17, damage);
            }

            if (damageBonus != 0)
            {
                _output.WriteZ(18, damageBonus);
            }

            // Exact float comparison: 1f is skipped, while 0.999f or NaN is written. Changing an
            // initializer without changing its check here makes absent and default values read
            // back differently.
            if (damageModifier != 1f)
            {
                _output.Write(19, damageModifier);
            }

            if (speedBonus != 0f)
            {
                _output.Write(20, speedBonus);
            }

            if (speedModifer != 1f)
            {
                _output.Write(21, speedModifer);
            }

            if (fireRateModifier != 1f)
            {
                _output.Write(22, fireRateModifier);
            }

            // Compared with 1 to match its initializer, not with 0 like extraShots below.
            if (shotCountModifier != 1)
            {
                _output.WriteZ(23, shotCountModifier);
            }

            if (extraShots != 0)
            {
                _output.WriteZ(24, extraShots);
            }

            if (difficultyBonus != 0f)
            {
                _output.Write(25, difficultyBonus);
            }

            if (difficultyModifier != 1f)
            {
                _output.Write(26, difficultyModifier);
            }

            if (collisionScaleModifier != 1f)
            {
                _output.Write(27, collisionScaleModifier);
            }

            // Compared with 0f because its initializer is 0f, while the neighbouring cash and xp
            // modifiers compare with 1f.
            if (scoreModifier != 0f)
            {
                _output.Write(28, scoreModifier);
            }

            if (cashModifier != 1f)
            {
                _output.Write(29, cashModifier);
            }

            if (xpModifier != 1f)
            {
                _output.Write(30, xpModifier);
            }

        }
    }


}
