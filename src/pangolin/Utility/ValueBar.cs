using System;
using UnityEngine;
using UnityEngine.UI;

namespace pangolin.Utility
{
    /// <summary>
    /// A bar filled each frame to the value it is given (0 to 1), coloured by one of its gradients, chosen each frame too.
    /// </summary>
    public class ValueBar : MonoBehaviour
    {
        public Image Fill;
        public Gradient[] Gradients;

        private Func<float> valueGetter;
        private Func<int> gradientSetter;

        public void SetValueGetter(Func<float> getter)
        {
            valueGetter = getter;
        }

        public void SetGradientSetter(Func<int> setter)
        {
            gradientSetter = setter;
        }

        private void Update()
        {
            if (valueGetter == null)
            {
                return;
            }
            float value = Mathf.Clamp01(valueGetter());
            Fill.fillAmount = value;
            if (gradientSetter != null && Gradients.Length > 0)
            {
                Fill.color = Gradients[Mathf.Clamp(gradientSetter(), 0, Gradients.Length - 1)].Evaluate(value);
            }
        }
    }
}
