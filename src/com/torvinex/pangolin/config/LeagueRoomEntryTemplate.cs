/*
 * Holds one float multiplier for a league room entry, read and written under key 1; its default is
 * 1, so Write leaves out a multiplier of exactly 1f and a reader gets 1 back from the initializer.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LeagueRoomEntryTemplate : RakshaItem
    {


        [DefaultValue(1f)]
        public float multiplier = 1f;
        public LeagueRoomEntryTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    multiplier = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (multiplier != 1f)
            {
                _output.Write(1, multiplier);
            }

        }
    }


}
