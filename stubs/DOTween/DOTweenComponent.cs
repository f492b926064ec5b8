// Stands in for DOTween's DOTweenComponent (DG.Tweening): the hidden object, kept across scene loads, whose
// Update moves every playing tween by the frame's time. When it goes, so do the tweens.
using UnityEngine;

namespace DG.Tweening
{
    internal class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent instance;

        public static void Ensure()
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
        }

        private void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        // The tweens go with the object that plays them (when the game quits)
        private void OnDestroy()
        {
            if (instance == this)
            {
                TweenManager.KillAll();
            }
        }
    }
}
