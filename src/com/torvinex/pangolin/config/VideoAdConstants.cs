/*
 * Holds ad-prompt settings: a maximum prompt count and four MinMax cooldown ranges for different
 * points in play. ReadKey fills one field per key, nesting each MinMax through ReadObject, and
 * Write emits keys 1 to 5 in order, skipping a zero count and any null range.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class VideoAdConstants : RakshaItem
    {


        [DefaultValue(0)]
        public int MaxPrompts;
        /// <summary>
        /// All four ranges start null, and a key absent from the data leaves its range null, so
        /// callers must handle null before reading one.
        /// </summary>
        [DefaultValue(null)]
        public MinMax AfterFirstRaceCooldown;
        [DefaultValue(null)]
        public MinMax OnMainMenuCooldown;
        [DefaultValue(null)]
        public MinMax OnRaceResultsCooldown;
        [DefaultValue(null)]
        public MinMax OnInterstitialCooldown;
        public VideoAdConstants()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    MaxPrompts = _input.ReadIntZ();
                    break;
                case 2:
                    AfterFirstRaceCooldown = (MinMax)_input.ReadObject(typeof(MinMax));
                    break;
                case 3:
                    OnMainMenuCooldown = (MinMax)_input.ReadObject(typeof(MinMax));
                    break;
                case 4:
                    OnRaceResultsCooldown = (MinMax)_input.ReadObject(typeof(MinMax));
                    break;
                case 5:
                    OnInterstitialCooldown = (MinMax)_input.ReadObject(typeof(MinMax));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // A MaxPrompts of 0 is not written, so it cannot be told apart from a missing key when
            // read.
            if (MaxPrompts != 0)
            {
                _output.WriteZ(1, MaxPrompts);
            }

            // Each range is written only when present; unlike the array fields in other classes,
            // there is no empty default to fall back on.
            if (AfterFirstRaceCooldown != null)
            {
                _output.Write(2, AfterFirstRaceCooldown, true);
            }

            if (OnMainMenuCooldown != null)
            {
                _output.Write(3, OnMainMenuCooldown, true);
            }

            if (OnRaceResultsCooldown != null)
            {
                _output.Write(4, OnRaceResultsCooldown, true);
            }

            if (OnInterstitialCooldown != null)
            {
                _output.Write(5, OnInterstitialCooldown, true);
            }

        }
    }


}
