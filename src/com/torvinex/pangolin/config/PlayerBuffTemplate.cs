/*
 * Holds one player buff definition: an id, a tag reference, a duration, a race-count limit and
 * several percentage bonuses. ReadKey and Write convert it to and from keyed fields. Each key
 * ReadKey assigns is the key Write emits for the same field. Write leaves out any field still at
 * its initial value, and a key missing on read keeps that value, so a round trip restores the same
 * object. The tag is stored only as an id string and is resolved through the GameConfig database
 * when the Tag property is read.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class PlayerBuffTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string Id = "";
        [DefaultValue("")]
        public string Tag_id = "";
        [DefaultValue(0)]
        public int DurationSeconds;
        [DefaultValue(0)]
        public int RaceAmountLimit;
        [DefaultValue(0)]
        public int PermanentCashBonusPercent;
        [DefaultValue(0)]
        public int KeyRechargeRateBonusPercent;
        [DefaultValue(0)]
        public int EndOfRaceSoftCurrency1BonusPercent;
        [DefaultValue(0)]
        public int EndOfRacePremiumBonusPercent;
        [DefaultValue(0)]
        public int EndOfRaceXPBonusPercent;
        [DefaultValue(0)]
        public int JobRechargeRateBonusPercent;
        /// <summary>
        /// Looks the tag up in GameConfig on every access and caches nothing, so a change to Tag_id
        /// shows on the next read.
        /// </summary>
        public Tag Tag
        {
            get { return GetDb<GameConfig>().GetTagDatabaseById(Tag_id); }
        }
        /// <summary>
        /// True when at least one of the three end-of-race bonuses is positive; zero or negative
        /// values do not count. For example, soft 0, premium 0 and XP 10 gives true, while all
        /// three at 0 gives false.
        /// </summary>
        public bool IsEndOfRaceBuff()
        {
            return EndOfRaceSoftCurrency1BonusPercent > 0 || EndOfRacePremiumBonusPercent > 0 || EndOfRaceXPBonusPercent > 0;
        }
        /// <summary>
        /// A limit of 0, which is the initial value, or any negative number makes this false.
        /// </summary>
        public bool IsRaceAmountLimitedBuff()
        {
            return RaceAmountLimit > 0;
        }
        public PlayerBuffTemplate()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Id = _input.ReadString();
                    break;
                case 2:
                    Tag_id = _input.ReadString();
                    break;
                case 3:
                    DurationSeconds = _input.ReadIntZ();
                    break;
                case 4:
                    RaceAmountLimit = _input.ReadIntZ();
                    break;
                case 5:
                    PermanentCashBonusPercent = _input.ReadIntZ();
                    break;
                case 6:
                    KeyRechargeRateBonusPercent = _input.ReadIntZ();
                    break;
                case 7:
                    EndOfRaceSoftCurrency1BonusPercent = _input.ReadIntZ();
                    break;
                case 8:
                    EndOfRacePremiumBonusPercent = _input.ReadIntZ();
                    break;
                case 9:
                    EndOfRaceXPBonusPercent = _input.ReadIntZ();
                    break;
                case 10:
                    JobRechargeRateBonusPercent = _input.ReadIntZ();
                    break;
                // Keys this class does not handle are passed to Skip instead of being assigned, so
                // no field changes for them.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                _output.Write(1, Id);
            }

            if (!string.IsNullOrEmpty(Tag_id))
            {
                _output.Write(2, Tag_id);
            }

            // Integer fields are written with WriteZ here and read with ReadIntZ in ReadKey. The
            // two must stay paired for each key, or a value would be read back by a different
            // method than it was written with.
            if (DurationSeconds != 0)
            {
                _output.WriteZ(3, DurationSeconds);
            }

            if (RaceAmountLimit != 0)
            {
                _output.WriteZ(4, RaceAmountLimit);
            }

            if (PermanentCashBonusPercent != 0)
            {
                _output.WriteZ(5, PermanentCashBonusPercent);
            }

            if (KeyRechargeRateBonusPercent != 0)
            {
                _output.WriteZ(6, KeyRechargeRateBonusPercent);
            }

            if (EndOfRaceSoftCurrency1BonusPercent != 0)
            {
                _output.WriteZ(7, EndOfRaceSoftCurrency1BonusPercent);
            }

            if (EndOfRacePremiumBonusPercent != 0)
            {
                _output.WriteZ(8, EndOfRacePremiumBonusPercent);
            }

            if (EndOfRaceXPBonusPercent != 0)
            {
                _output.WriteZ(9, EndOfRaceXPBonusPercent);
            }

            if (JobRechargeRateBonusPercent != 0)
            {
                _output.WriteZ(10, JobRechargeRateBonusPercent);
            }

        }
    }


}
