/*
 * Holds the text and styling strings for one local notification: separate Android headline, body
 * and ticker fields, an iOS body, an icon name and a background colour string. ReadKey maps keys 1
 * to 6 to these fields in declaration order and skips any other key. Write emits each non-empty
 * string under the same key, so a round trip keeps every non-empty value and restores empty ones
 * from the initializers.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class LocalNotificationPayload : RakshaItem
    {


        [DefaultValue("")]
        public string androidHeadline = "";
        [DefaultValue("")]
        public string androidBody = "";
        [DefaultValue("")]
        public string androidTicker = "";
        [DefaultValue("")]
        public string iosBody = "";
        [DefaultValue("")]
        public string icon = "";
        /// <summary>
        /// backgroundColour is kept as a plain string; nothing here parses or checks its format.
        /// </summary>
        [DefaultValue("")]
        public string backgroundColour = "";
        public LocalNotificationPayload()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    androidHeadline = _input.ReadString();
                    break;
                case 2:
                    androidBody = _input.ReadString();
                    break;
                case 3:
                    androidTicker = _input.ReadString();
                    break;
                case 4:
                    iosBody = _input.ReadString();
                    break;
                case 5:
                    icon = _input.ReadString();
                    break;
                case 6:
                    backgroundColour = _input.ReadString();
                    break;
                // Unknown keys are skipped rather than rejected, so a stream with more keys than
                // these six still loads the known fields.
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(androidHeadline))
            {
                _output.Write(1, androidHeadline);
            }

            if (!string.IsNullOrEmpty(androidBody))
            {
                _output.Write(2, androidBody);
            }

            if (!string.IsNullOrEmpty(androidTicker))
            {
                _output.Write(3, androidTicker);
            }

            if (!string.IsNullOrEmpty(iosBody))
            {
                _output.Write(4, iosBody);
            }

            if (!string.IsNullOrEmpty(icon))
            {
                _output.Write(5, icon);
            }

            if (!string.IsNullOrEmpty(backgroundColour))
            {
                _output.Write(6, backgroundColour);
            }

        }
    }


}
