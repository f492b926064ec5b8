/*
 * Holds an upsell URL and the id of a chest reward, read and written as keys 1 and 2.
 * AppleMusicSyncReward resolves the chest through the GameConfig database on each access. Empty
 * strings are left out by Write and restored by the initializers on read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class MusicConfig : RakshaItem
    {


        [DefaultValue("")]
        public string AppleMusicUpsellUrl = "";
        [DefaultValue("")]
        public string AppleMusicSyncReward_id = "";
        /// <summary>
        /// Nothing is cached: a new lookup runs on every get, using whatever id is currently
        /// stored.
        /// </summary>
        public ChestTemplate AppleMusicSyncReward
        {
            get { return GetDb<GameConfig>().GetChestDatabaseById(AppleMusicSyncReward_id); }
        }
        public MusicConfig()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    AppleMusicUpsellUrl = _input.ReadString();
                    break;
                case 2:
                    AppleMusicSyncReward_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(AppleMusicUpsellUrl))
            {
                _output.Write(1, AppleMusicUpsellUrl);
            }

            if (!string.IsNullOrEmpty(AppleMusicSyncReward_id))
            {
                _output.Write(2, AppleMusicSyncReward_id);
            }

        }
    }


}
