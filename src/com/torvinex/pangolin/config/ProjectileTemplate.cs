/*
 * Defines a projectile: an id, a prefab name, speed, damage, the number of hits allowed and an
 * optional on-hit buff, serialized as keys 1 to 6. Write skips values equal to their initial ones,
 * and ReadKey leaves absent keys at those values. onHitBuff resolves its id through GameConfig on
 * each access.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ProjectileTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string prefab = "";
        [DefaultValue(0f)]
        public float speed;
        [DefaultValue(0f)]
        public float damage;
        /// <summary>
        /// Starts at 1, not 0, and Write compares against 1. A projectile with 3 allowed hits
        /// writes key 5; one with 1 writes nothing and reads back as 1.
        /// </summary>
        [DefaultValue(1)]
        public int allowedHits = 1;
        [DefaultValue("")]
        public string onHitBuff_id = "";
        public BuffTemplate onHitBuff
        {
            get { return GetDb<GameConfig>().GetBuffDatabaseById(onHitBuff_id); }
        }
        public ProjectileTemplate()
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
                    prefab = _input.ReadString();
                    break;
                case 3:
                    speed = _input.ReadFloat();
                    break;
                case 4:
                    damage = _input.ReadFloat();
                    break;
                case 5:
                    allowedHits = _input.ReadIntZ();
                    break;
                case 6:
                    onHitBuff_id = _input.ReadString();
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

            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(2, prefab);
            }

            // Floats are compared exactly with 0f, so any non-zero speed or damage, negatives
            // included, is written.
            if (speed != 0f)
            {
                _output.Write(3, speed);
            }

            if (damage != 0f)
            {
                _output.Write(4, damage);
            }

            if (allowedHits != 1)
            {
                _output.WriteZ(5, allowedHits);
            }

            if (!string.IsNullOrEmpty(onHitBuff_id))
            {
                _output.Write(6, onHitBuff_id);
            }

        }
    }


}
