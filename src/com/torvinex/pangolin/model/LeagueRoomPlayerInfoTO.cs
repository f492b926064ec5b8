/*
 * Carries a league room player's display data: a Name, a SanitisedName, a ProfileImage string and
 * a Level. Each has its own key from 1 to 4, and Write leaves out empty strings and a zero level.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class LeagueRoomPlayerInfoTO : ProtoItem
    {

        [DefaultValue("")]
        public string Name = "";
        [DefaultValue("")]
        public string SanitisedName = "";
        [DefaultValue("")]
        public string ProfileImage = "";
        [DefaultValue(0)]
        public Int32 Level;
        public LeagueRoomPlayerInfoTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Name = _input.ReadString();
                    break;
                case 2:
                    SanitisedName = _input.ReadString();
                    break;
                case 3:
                    ProfileImage = _input.ReadString();
                    break;
                case 4:
                    // Level is the only number here; it is an Int32 read with ReadIntZ to match
                    // WriteZ in Write, and a level of 0 is not written.
                    Level = _input.ReadIntZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // Name and SanitisedName are read and written independently; nothing here derives one
            // from the other.
            if (!string.IsNullOrEmpty(Name))
            {
                _output.Write(1, Name);
            }

            if (!string.IsNullOrEmpty(SanitisedName))
            {
                _output.Write(2, SanitisedName);
            }

            if (!string.IsNullOrEmpty(ProfileImage))
            {
                _output.Write(3, ProfileImage);
            }

            if (Level != 0)
            {
                _output.WriteZ(4, Level);
            }

        }
    }


}
