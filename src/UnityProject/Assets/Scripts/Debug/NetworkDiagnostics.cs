/*
 * Shows a translucent black strip along the bottom of the screen with the network manager's
 * status. ToggleUI creates one persistent GameObject holding this component on one call and
 * destroys it on the next, tracking it through a static field. Each OnGUI pass builds the style
 * once, then draws the state and the sync flag. Below them it shows either the seconds until the
 * next connection attempt or the host and queue counts.
 */
using UnityEngine;

public class NetworkDiagnostics : MonoBehaviour {
	/// <summary>
	/// Non-null exactly while the overlay exists, and ToggleUI is the only code that sets it.
	/// </summary>
	private static NetworkDiagnostics Instance;

	//INTERNAL STYLE
	private GUIStyle BlackGUIStyle;

	public NetworkDiagnostics() {
	}

	public static void ToggleUI() {
		if(Instance == null) {
			var go = new GameObject("NetworkDiagnostics", typeof(NetworkDiagnostics));
			Instance = go.GetComponent<NetworkDiagnostics>();
			DontDestroyOnLoad(go);
		} else {
			GameObject.Destroy(Instance.gameObject);
			Instance = null;
		}
	}

	private void InitStyles() {
		if(BlackGUIStyle == null) {
			// Created during the first OnGUI call, since it copies GUI.skin.box.
			BlackGUIStyle = new GUIStyle(GUI.skin.box);
			// A 2x2 texture of black at alpha 0.5 is stretched across the box.
			BlackGUIStyle.normal.background = MakeTex(2, 2, new Color(0f, 0f, 0f, 0.5f));
		}
	}

	private Texture2D MakeTex(int width, int height, Color col) {
		var pix = new Color[width * height];
		for(var i = 0; i < pix.Length; i++) {
			pix[i] = col;
		}

		var result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();

		return result;
	}

	void OnGUI() {
		InitStyles();

		var network = App.Instance.Network;
		// Without a network manager the box is not drawn at all.
		if(network == null) return;

		var boxHeight = 100;
		var paddingBetweenLines = 12;
		var r = new Rect(0, Screen.height - boxHeight, Screen.width, boxHeight);
		GUI.Box(r, string.Empty, BlackGUIStyle);

		r.x += 20;

		GUI.Label(r, string.Format("State={0}", network.State.ToString()));

		r.y += paddingBetweenLines;
		GUI.Label(r, string.Format("HaveDoneInitialSync={0}", network.HaveDoneInitialSync.ToString()));

		if(network.State == NetworkManager.NetworkState.Disconnected) {
			// This goes negative once the wait has passed, so a 5s wait that started 7s ago shows
			// -2.
			var timeToNextAttempt = (network.LastConnectionAttemptTime.Add(network.MininumConnectionAttemptWait) - System.DateTime.UtcNow).TotalSeconds;
			r.y += paddingBetweenLines;
			GUI.Label(r, string.Format("Next connection attempt {0}s", timeToNextAttempt));
		} else if(network.State == NetworkManager.NetworkState.Connected) {
			r.y += paddingBetweenLines;
			GUI.Label(r, string.Format("Connected to {0}", network.ConnectionProvider.Services.Config.NetConfig.host));

			r.y += paddingBetweenLines;
			GUI.Label(r, string.Format("Requests to send {0}", network.NetworkRequests.Count));

			r.y += paddingBetweenLines;
			GUI.Label(r, string.Format("Awaiting responses {0}", network.AwaitingResponses.Count));
		}
	}
}
