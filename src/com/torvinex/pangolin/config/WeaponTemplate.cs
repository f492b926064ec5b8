/*
 * Defines a weapon: its id, WeaponType, prefab and sound event names, colours, a projectile
 * reference, damage values and firing figures such as shot count, spacing, rate, reload time and
 * ammo. ReadKey maps keys 1 to 13 onto these fields, and Write emits the same keys in order,
 * leaving out any field still equal to its initial value. The projectile property turns
 * projectile_id into a ProjectileTemplate through GameConfig on each access.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class WeaponTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue(WeaponType.Projectile)]
        public WeaponType type = WeaponType.Projectile;
        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue("")]
        public string SFXEvent = "";
        /// <summary>
        /// Null unless key 5 is read; the nested ColourSet is read with ReadObject and written with
        /// the three-argument Write.
        /// </summary>
        [DefaultValue(null)]
        public ColourSet Colors;
        [DefaultValue("")]
        public string projectile_id = "";
        [DefaultValue(0f)]
        public float baseDamage;
        [DefaultValue(0f)]
        public float levelModifier;
        /// <summary>
        /// Defaults to 1, so Write omits 1 but writes 0; for example numShots = 3 writes key 9
        /// through WriteZ and is read back through ReadIntZ.
        /// </summary>
        [DefaultValue(1)]
        public int numShots = 1;
        [DefaultValue(0f)]
        public float shotSpacing;
        [DefaultValue(0f)]
        public float rateOfFire;
        [DefaultValue(0f)]
        public float reloadTime;
        [DefaultValue(0)]
        public int ammoCount;
        public ProjectileTemplate projectile
        {
            get { return GetDb<GameConfig>().GetProjectileDatabaseById(projectile_id); }
        }
        public WeaponTemplate()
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
                    // The int is cast to WeaponType without checking that it is a defined member.
                    type = (WeaponType)_input.ReadInt();
                    break;
                case 3:
                    prefab = _input.ReadString();
                    break;
                case 4:
                    SFXEvent = _input.ReadString();
                    break;
                case 5:
                    Colors = (ColourSet)_input.ReadObject(typeof(ColourSet));
                    break;
                case 6:
                    projectile_id = _input.ReadString();
                    break;
                case 7:
                    baseDamage = _input.ReadFloat();
                    break;
                case 8:
                    levelModifier = _input.ReadFloat();
                    break;
                case 9:
                    numShots = _input.ReadIntZ();
                    break;
                case 10:
                    shotSpacing = _input.ReadFloat();
                    break;
                case 11:
                    rateOfFire = _input.ReadFloat();
                    break;
                case 12:
                    reloadTime = _input.ReadFloat();
                    break;
                case 13:
                    ammoCount = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Keys are written in ascending order, matching the case order in ReadKey; a key number
        /// used here must map to the same field there.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (type != WeaponType.Projectile)
            {
                _output.Write(2, (int)type);
            }

            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(3, prefab);
            }

            if (!string.IsNullOrEmpty(SFXEvent))
            {
                _output.Write(4, SFXEvent);
            }

            if (Colors != null)
            {
                _output.Write(5, Colors, true);
            }

            if (!string.IsNullOrEmpty(projectile_id))
            {
                _output.Write(6, projectile_id);
            }

            // baseDamage and levelModifier are written independently; how they combine is not
            // decided in this class.
            if (baseDamage != 0f)
            {
                _output.Write(7, baseDamage);
            }

            if (levelModifier != 0f)
            {
                _output.Write(8, levelModifier);
            }

            if (numShots != 1)
            {
                _output.WriteZ(9, numShots);
            }

            if (shotSpacing != 0f)
            {
                _output.Write(10, shotSpacing);
            }

            if (rateOfFire != 0f)
            {
                _output.Write(11, rateOfFire);
            }

            if (reloadTime != 0f)
            {
                _output.Write(12, reloadTime);
            }

            // An ammoCount of 0 is omitted and reads back as 0.
            if (ammoCount != 0)
            {
                _output.WriteZ(13, ammoCount);
            }

        }
    }


}
