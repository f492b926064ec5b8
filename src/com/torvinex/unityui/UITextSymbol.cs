/*
 * Exposes a Text component's string as the symbol's Text property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A symbol showing a text.
    /// </summary>
    public class UITextSymbol : MonoBehaviour, UISymbolic
    {
        public Text TextObject;

        [UISymbolProperty]
        public string Text
        {
            // Unity's bool test fails for an unassigned or destroyed TextObject; the getter then
            // returns an empty string and the setter does nothing.
            get { return TextObject ? TextObject.text : string.Empty; }
            set
            {
                if (TextObject)
                {
                    TextObject.text = value;
                }
            }
        }
    }
}
