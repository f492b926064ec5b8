using UnityEngine;

namespace MelvaRa
{
    // What the stereo's displays show.
    public abstract class BelriBexDisplayUpdateEventBase
    {
    }

    // A text, by its language key.
    public class BelriBexDisplayUpdateEventTextMessage : BelriBexDisplayUpdateEventBase
    {
        public string textId;
    }

    // The track playing, its artist and its station's icon.
    public class BelriBexDisplayUpdateEventNowPlaying : BelriBexDisplayUpdateEventBase
    {
        public string trackName;
        public string artist;
        public Sprite sprite;
    }
}
