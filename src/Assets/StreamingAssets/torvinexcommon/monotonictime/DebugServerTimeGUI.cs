/*
 * Debug overlay that shows the active ServerTime implementation and its current time. Show creates
 * one instance that is kept across scene loads, and Hide destroys it.
 */
using UnityEngine;


namespace com.torvinex.pangolin.time
{
public class DebugServerTimeGUI : MonoBehaviour
{
	private static DebugServerTimeGUI instance;

	
	private static DebugServerTimeGUI GetInstance()
	{
		if (!instance)
		{
			instance = GameObject.FindObjectOfType<DebugServerTimeGUI>();
		}

		return instance;
	}


	public static void Show()
	{
		DebugServerTimeGUI instance = GetInstance();
		
		if (!instance)
		{
			GameObject go = new GameObject("Debug Server Time GUI", typeof(DebugServerTimeGUI));
			instance = go.GetComponent<DebugServerTimeGUI>();
			DontDestroyOnLoad(instance.gameObject);
		}
	}


	public static void Hide()
	{
		DebugServerTimeGUI instance = GetInstance();

		if (instance)
		{
			Destroy(instance.gameObject);
		}
	}


	void OnGUI()
	{
		// The box spans the right half of the screen, between 5/8 and 6/8 of its height; at
		// 1920x1080 that is x 960–1920, y 675–810.
		GUILayout.BeginArea(
			Rect.MinMaxRect(Screen.width/2, Screen.height*5/8, Screen.width, Screen.height*6/8),
			GUIContent.none,
			"box"
			);

		GUILayout.Label(ServerTime.Instance.GetType().Name + ": " + ServerTime.Instance.GetCurrentTime());

		GUILayout.EndArea();
	}
}

}
