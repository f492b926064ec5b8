/*
 * Exposes an Image's sprite as a UI symbol property; without an assigned Image, reading gives null
 * and writing does nothing.
 */
using com.torvinex.unityui;
using UnityEngine;
using UnityEngine.UI;

public class ImageSymbol : MonoBehaviour, UISymbolic
{
    public Image ImageObject;

    [UISymbolProperty]
    public Sprite Sprite
    {
        get { return ImageObject ? ImageObject.sprite : null; }
        set
        {
            if (ImageObject)
            {
                ImageObject.sprite = value;
            }
        }
    }
}
