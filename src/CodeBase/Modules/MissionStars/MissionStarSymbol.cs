/*
 * Exposes a MissionStarWidget's auto-init flag and title text as symbol properties, reading false
 * or an empty string and ignoring writes when the widget or its title is unassigned.
 */
using com.torvinex.unityui;
using UnityEngine;

public class MissionStarSymbol : MonoBehaviour, UISymbolic
{
	public MissionStarWidget MissionObject;

    [UISymbolProperty]
	public bool AutoInit
	{
		get { return MissionObject != null ? MissionObject.AutoInit : false; }
		set { if (MissionObject != null) { MissionObject.AutoInit = value; } }
	}

    [UISymbolProperty]
	public string Title
	{
		get { return MissionObject != null && MissionObject.Title != null ? MissionObject.Title.text : string.Empty; }
		set { if (MissionObject != null && MissionObject.Title != null) { MissionObject.Title.text = value; } }
	}

	public void Init()
	{
		if (MissionObject != null)
		{
			// Passes true so the widget redraws at once, whatever AutoInit says.
			MissionObject.Init(App.Instance.Profile, true);
		}
	}
}
