/*
 * Base for in-game overlays that stay hidden until an event fires. Init stores the session, caches
 * the required UIAnimSequence, preloads it and deactivates the object. Subclasses call base.Init
 * first, subscribe to a session event there, unsubscribe in OnDestroy, and call ShowOverlay, which
 * reactivates the object. The static helpers push existing label text into each font's glyph
 * texture ahead of display.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UIAnimSequence))]
public class OverlayWidget : MonoBehaviour
{
    protected GameSessionModel GameSession;
    protected UIAnimSequence AnimationSequence;

    public virtual void Init(GameSessionModel gameSession)
    {
        this.GameSession = gameSession;
        // RequireComponent guarantees that this lookup finds a UIAnimSequence on the same object.
        this.AnimationSequence = GetComponent<UIAnimSequence>();
        this.AnimationSequence.PreloadSequence(true);
        this.gameObject.SetActive(false);
    }

    protected void FindAndPrepareTexts()
    {
        Text[] texts = this.gameObject.GetComponentsInChildren<Text>();
        PrecacheTexts(texts);
    }

    protected static void PrecacheTexts(Text[] texts)
    {
        for (int i = 0; i < texts.Length; ++i)
        {
            Text text = texts[i];
            // Uses each widget's current text, so only the characters already in the labels are
            // cached.
            PrecacheText(text, text.text);
        }
    }

    protected static void PrecacheText(Text textWidget, string textText)
    {
        // Adds the glyphs of textText at this widget's size and style to the font texture, so
        // showing that text later needs no glyph rebuild.
        textWidget.font.RequestCharactersInTexture(
            textText,
            textWidget.fontSize,
            textWidget.fontStyle
        );
    }

    public virtual void ShowOverlay()
    {
        this.gameObject.SetActive(true);
    }

}
