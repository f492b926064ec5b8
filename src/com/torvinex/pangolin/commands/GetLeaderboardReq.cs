/*
 * Carries a leaderboard query (board type, offset, count, own-position flag) as keyed fields.
 * ReadKey maps each key to one field, and Write emits a field only when it differs from its
 * initial value, so an absent key leaves that initial value in place on read.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class GetLeaderboardReq : ProtoItem
    {

        [DefaultValue(com.torvinex.pangolin.model.LeaderboardType.Global)]
        public com.torvinex.pangolin.model.LeaderboardType leaderboardType = com.torvinex.pangolin.model.LeaderboardType.Global;
        [DefaultValue(0)]
        public Int32 offset;
        [DefaultValue(0)]
        public Int32 count;
        [DefaultValue(false)]
        public bool includeMyPosition;
        public GetLeaderboardReq()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    // The enum travels as an unsigned integer, paired with the UInt32 cast in
                    // Write; a number with no named member is still accepted, since an enum cast
                    // does not check range.
                    leaderboardType = (com.torvinex.pangolin.model.LeaderboardType)_input.ReadUint();
                    break;
                case 2:
                    // offset and count use the Z reader to match WriteZ in Write; changing one
                    // side alone would misread the value.
                    offset = _input.ReadIntZ();
                    break;
                case 3:
                    count = _input.ReadIntZ();
                    break;
                case 4:
                    includeMyPosition = _input.ReadBool();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Global is the initializer, so a Global request sends no key 1 and the reader falls
            // back to Global; changing the initializer without this check breaks the round trip.
            if (leaderboardType != com.torvinex.pangolin.model.LeaderboardType.Global)
            {
                _output.Write(1, (UInt32)leaderboardType);
            }

            if (offset != 0)
            {
                _output.WriteZ(2, offset);
            }

            if (count != 0)
            {
                _output.WriteZ(3, count);
            }

            if (includeMyPosition)
            {
                _output.Write(4, includeMyPosition);
            }

        }
    }


}
