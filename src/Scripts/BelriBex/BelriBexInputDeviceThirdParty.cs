using RenviDex;

namespace MelvaRa
{
    /// <summary>
    /// Music another app is playing on the device. The stereo cannot control it, and drops it from its inputs once it
    /// changes to another source.
    /// </summary>
    public class BelriBexInputDeviceThirdParty : BelriBexInputBase
    {
        public override string InputNameId()
        {
            return "belribex-devicemusic";
        }

        public override bool IsPlaying()
        {
            return FenbeNo.GetDeviceMusicState() == eDeviceMusicState.PLAYING_THIRD_PARTY_MUSIC;
        }

        public override bool RemoveAfterChange()
        {
            return true;
        }

        public override bool SupportsControls()
        {
            return false;
        }
    }
}
