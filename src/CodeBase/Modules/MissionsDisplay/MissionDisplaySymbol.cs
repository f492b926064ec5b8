/*
 * Exposes a MissionDisplayWidget's AutoInit and ShowEmptyJobs flags as symbol properties, reading
 * false and ignoring writes when no widget is assigned; Init initialises the widget with the app's
 * profile.
 */
using com.torvinex.pangolin;
using com.torvinex.unityui;
using UnityEngine;

public class MissionDisplaySymbol : MonoBehaviour, UISymbolic
{
	public MissionDisplayWidget MissionObject;

    [UISymbolProperty]
	public bool AutoInit
	{
		get { return MissionObject != null ? MissionObject.AutoInit : false; }
		set { if (MissionObject != null) { MissionObject.AutoInit = value; } }
	}
    
    [UISymbolProperty]
    public bool ShowEmptyJobs
    {
	    get { return MissionObject != null ? MissionObject.ShowEmptyJobs : false; }
	    set { if (MissionObject != null) { MissionObject.ShowEmptyJobs = value; } }
    }

	public void Init()
	{
		if (MissionObject != null)
		{
			// The widget ignores repeat Init calls.
			MissionObject.Init(App.Instance.Profile);
		}
	}
}
