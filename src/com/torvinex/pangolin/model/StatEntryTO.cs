/*
 * Holds one stat type and its amount as a keyed message. ReadKey assigns the field for key 1 or 2
 * and skips any other key. Write emits a field only when it differs from its default, so a default
 * entry writes nothing, and an absent key leaves the field initializer in place.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class StatEntryTO : ProtoItem
    {

        [DefaultValue(com.torvinex.pangolin.config.StatType.TotalScore)]
        public com.torvinex.pangolin.config.StatType Stat = com.torvinex.pangolin.config.StatType.TotalScore;
        [DefaultValue(0L)]
        public Int64 Amount;
        public StatEntryTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Stat = (com.torvinex.pangolin.config.StatType)_input.ReadUint();
                    break;
                case 2:
                    Amount = _input.ReadLongZ();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // TotalScore is never written, so reading a TotalScore entry relies on the field
            // initializer; the initializer and this check must name the same value.
            if (Stat != com.torvinex.pangolin.config.StatType.TotalScore)
            {
                _output.Write(1, (UInt32)Stat);
            }

            if (Amount != 0)
            {
                _output.WriteZ(2, Amount);
            }

        }
    }


}
