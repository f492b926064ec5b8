using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// An image showing how many stars are unlocked: one sprite a count, from none up.
    /// </summary>
    public class UnlockedStarSprite : MonoBehaviour
    {
        public Image Image;
        public Sprite[] StarSprites;

        public void Setup(int stars)
        {
            if (StarSprites.Length > 0)
            {
                Image.sprite = StarSprites[Mathf.Clamp(stars, 0, StarSprites.Length - 1)];
            }
        }
    }
}
