/*
 * Holds per-request metadata (config version strings, the client clock and optional analytics
 * data) as keyed fields. Write sends only non-empty strings, a non-zero time and a non-null
 * analytics object, and ReadKey restores each by its key.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    public class RequestHeader : ProtoItem
    {

        [DefaultValue("")]
        public string gameConfigVersion = "";
        [DefaultValue("")]
        public string langConfigVersion = "";
        /// <summary>
        /// Time in milliseconds as Int64, read with ReadLongZ and written with the WriteZ overload
        /// for longs; 0 is never sent.
        /// </summary>
        [DefaultValue(0L)]
        public Int64 clientUtcTimeMs;
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.AnalyticsDataTO analyticsData;
        public RequestHeader()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    gameConfigVersion = _input.ReadString();
                    break;
                case 2:
                    langConfigVersion = _input.ReadString();
                    break;
                case 3:
                    clientUtcTimeMs = _input.ReadLongZ();
                    break;
                case 4:
                    // The field stays null when key 4 is absent, which matches the null check in
                    // Write.
                    analyticsData = (com.torvinex.pangolin.model.AnalyticsDataTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.AnalyticsDataTO));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // IsNullOrEmpty also treats a null string as absent, so a null version is simply not
            // sent.
            if (!string.IsNullOrEmpty(gameConfigVersion))
            {
                _output.Write(1, gameConfigVersion);
            }

            if (!string.IsNullOrEmpty(langConfigVersion))
            {
                _output.Write(2, langConfigVersion);
            }

            if (clientUtcTimeMs != 0)
            {
                _output.WriteZ(3, clientUtcTimeMs);
            }

            if (analyticsData != null)
            {
                _output.Write(4, analyticsData, true);
            }

        }
    }


}
