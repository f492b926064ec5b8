/*
 * Shows one mission star as a toggle, optionally playing a pop animation when it is switched.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionStarElement : MonoBehaviour
{
	public Toggle Toggle;
	public Pop Pop;

	internal void Set(bool toggle)
	{
		Set(toggle, false);
	}
	
	public void Set(bool toggle, bool pop)
	{
		Toggle.isOn = toggle;

		if (pop)
		{
			Pop.PopBegin(true);
		}
	}
}
