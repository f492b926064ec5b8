/*
 * Supplies the alliance panel with the player's profile name and Clide, and runs the panel's
 * commands on the game service from a coroutine on this object.
 */
using System.Collections;
using com.torvinex.rpc;
using UnityEngine;

namespace com.torvinex.animal.alliances
{
	public class PangolinMoronicAllianceUI : MonoBehaviour, IMoronicAllianceUIGame
	{
		public string GetMyPlayerClide ()
		{
			return App.Instance.Profile.ServerClide;
		}

		public string GetMyPlayerName ()
		{
			return App.Instance.Profile.Name;
		}

		public void RunCommand (IAuditCommand command, System.Action onFinished) {
			StartCoroutine (RunCommandTask (command, onFinished));
		}

		private IEnumerator RunCommandTask (IAuditCommand command, System.Action onFinished) {
			var rpc = command as IRpcCommand;
			var service = App.Instance.Network.ConnectionProvider.GameService;
			// RPC commands are awaited through ExecuteCoroutine. Any other command is only queued,
			// so onFinished runs without waiting for it.
			if (rpc != null) {
				yield return service.ExecuteCoroutine (rpc);
			} else {
				service.Queue (command);
			}

			if (onFinished != null) {
				onFinished ();
			}
		}
	}
}
