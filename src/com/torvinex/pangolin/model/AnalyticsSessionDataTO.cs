/*
 * Holds an analytics session's id and startTime under keys 1 and 2; Write leaves out an empty id
 * and a zero startTime.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class AnalyticsSessionDataTO : ProtoItem
    {

        [DefaultValue("")]
        public string id = "";
        [DefaultValue(0L)]
        public Int64 startTime;
        public AnalyticsSessionDataTO()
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
                    // Read with ReadLongZ to match the WriteZ in Write; a zero is never written,
                    // so it reads back as the field's default of 0.
                    startTime = _input.ReadLongZ();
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

            if (startTime != 0)
            {
                _output.WriteZ(2, startTime);
            }

        }
    }


}
