/*
 * Declares the calls a stereo UI accepts: input name ids, display update events, enabling
 * controls, the current input and the playing state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelvaRa
{
    public interface iStereoUI
    {
        void SetInputs (List<string> inputNameIds);
        void UpdateDisplay (BelriBexDisplayUpdateEventBase updateEvent);
        void SetControls (bool enableControls);
        void SetCurrentInput (iBelriBexInput input);
        void UpdatePlayingState (bool isPlaying);
    }
}
