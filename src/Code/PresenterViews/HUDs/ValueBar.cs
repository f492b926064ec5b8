using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar that shows each frame the value its getter gives, from 0 to 1, in the colour of its gradient at the point
/// its gradient setter gives
/// </summary>
public class ValueBar : MonoBehaviour
{
	public Image Fill;
	public Gradient Gradient;

	private Func<float> ValueGetter;
	private Func<float> GradientSetter;

	public void SetValueGetter(Func<float> valueGetter)
	{
		ValueGetter = valueGetter;
	}

	public void SetGradientSetter(Func<float> gradientSetter)
	{
		GradientSetter = gradientSetter;
	}

	protected void Update()
	{
		if (ValueGetter != null)
		{
			Fill.fillAmount = ValueGetter();
		}
		if (GradientSetter != null)
		{
			Fill.color = Gradient.Evaluate(GradientSetter());
		}
	}
}
