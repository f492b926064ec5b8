/*
 * Groups a weapon mount: a mount position and distance, an array of WeaponHardpointItem records
 * and an on-hit buff referenced by id. ReadKey reads the hardpoints as a nested array under key 3,
 * Write emits keys 1 to 4 in order while skipping zeros, null and empty values, and onHitBuff
 * resolves the id through GameConfig when read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class WeaponSystemTemplate : RakshaItem
    {


        [DefaultValue(0f)]
        public float MountPosition;
        [DefaultValue(0f)]
        public float MountDistance;
        /// <summary>
        /// Starts as an empty array; only null suppresses key 3, so an empty array is still handed
        /// to Write.
        /// </summary>
        public WeaponHardpointItem[] weaponHardpoints = new WeaponHardpointItem[] {};
        [DefaultValue("")]
        public string onHitBuff_id = "";
        public BuffTemplate onHitBuff
        {
            // Recomputed from onHitBuff_id on each access; an empty id is still passed to the
            // lookup.
            get { return GetDb<GameConfig>().GetBuffDatabaseById(onHitBuff_id); }
        }
        public WeaponSystemTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    MountPosition = _input.ReadFloat();
                    break;
                case 2:
                    MountDistance = _input.ReadFloat();
                    break;
                case 3:
                    {
                        weaponHardpoints = (WeaponHardpointItem[])_input.ReadObjects(typeof(WeaponHardpointItem));
                        break;
                    }
                case 4:
                    onHitBuff_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (MountPosition != 0f)
            {
                _output.Write(1, MountPosition);
            }

            if (MountDistance != 0f)
            {
                _output.Write(2, MountDistance);
            }

            if (weaponHardpoints != null)
            {
                _output.Write(3, weaponHardpoints);
            }

            if (!string.IsNullOrEmpty(onHitBuff_id))
            {
                _output.Write(4, onHitBuff_id);
            }

        }
    }


}
