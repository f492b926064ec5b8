/*
 * Holds three leaderboard settings, a size, a fetch chunk size and a minimum time between fetches,
 * as keys 1 to 3.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class TopLeaderboardConstants : RakshaItem
    {


        [DefaultValue(0)]
        public int Size;
        [DefaultValue(0)]
        public int FetchChunkSize;
        /// <summary>
        /// All three fields start at 0 and Write skips 0, so an absent key and an explicit 0 are
        /// the same after a round trip. The float key uses ReadFloat and Write; the ints use
        /// ReadIntZ and WriteZ.
        /// </summary>
        [DefaultValue(0f)]
        public float MinTimeBetweenFetches;
        public TopLeaderboardConstants()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Size = _input.ReadIntZ();
                    break;
                case 2:
                    FetchChunkSize = _input.ReadIntZ();
                    break;
                case 3:
                    MinTimeBetweenFetches = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (Size != 0)
            {
                _output.WriteZ(1, Size);
            }

            if (FetchChunkSize != 0)
            {
                _output.WriteZ(2, FetchChunkSize);
            }

            if (MinTimeBetweenFetches != 0f)
            {
                _output.Write(3, MinTimeBetweenFetches);
            }

        }
    }


}
