/*
 * Drives a panel of alliance actions: buttons create, join, leave and look up an alliance and its
 * members, and a list shows fetched alliances. Each handler prepares local state, builds a command
 * and hands it to the IMoronicAllianceUIGame given in Setup, which runs it and calls back, usually
 * into UpdateUI. The panel keeps the current alliance, the player's membership and the fetched
 * list in fields. Commands receive these objects or return results through callbacks, and UpdateUI
 * redraws everything from them, rebuilding both lists by cloning hidden prototype rows. Setup must
 * be called before any handler that uses gameInfo runs.
 */
using System.Linq;
using com.torvinex.alliances;
using com.torvinex.pangolin.alliances;
using com.torvinex.rpc;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.animal.alliances
{
	public class MoronicAllianceUI : MonoBehaviour
	{
		[SerializeField] private Text currentAllianceId;
		[SerializeField] private InputField currentAllianceName;
		[SerializeField] private Text currentAllianceMemberName;
		[SerializeField] private Text currentAllianceMemberRole;
		[SerializeField] private Text currentAllianceMemberAllianceId;
		[SerializeField] private Button createAlliance;
		[SerializeField] private Button leaveAlliance;
		[SerializeField] private Button getMembers;
		[SerializeField] private Button getAllianceMembership;
		[SerializeField] private Button getAllianceFromMembership;
		[SerializeField] private Button getBunchOfAlliancesButton;

		[SerializeField]
		private MoronicAllianceMemberUI allianceMemberPrototype;

		[SerializeField]
		private MoronicAllianceEntryUI allianceEntryPrototype;


		/// <summary>
		/// UpdateUI renders these fields. A null alliance or member shows "-" and changes which
		/// buttons are enabled.
		/// </summary>
		private IAlliance currentAlliance;
		private IAllianceMember currentAllianceMember;
		private IAlliance[] bunchOfAlliances;

		private IMoronicAllianceUIGame gameInfo;


		/// <summary>
		/// Listeners are added only for assigned fields. The prototypes are hidden so that only
		/// their clones appear in the lists.
		/// </summary>
		private void Awake () {
			if (createAlliance) {
				createAlliance.onClick.AddListener (HandleCreateAlliance);
			}

			if (leaveAlliance) {
				leaveAlliance.onClick.AddListener (HandleLeaveAlliance);
			}

			if (getMembers) {
				getMembers.onClick.AddListener (HandleGetMembers);
			}

			if (getAllianceMembership) {
				getAllianceMembership.onClick.AddListener (HandleGetAllianceMembership);
			}

			if (currentAllianceName) {
				currentAllianceName.onEndEdit.AddListener (HandleAllianceNameUpdated);
			}

			if (getAllianceFromMembership) {
				getAllianceFromMembership.onClick.AddListener (HandleGetAllianceFromMembership);
			}

			if (allianceMemberPrototype) {
				allianceMemberPrototype.gameObject.SetActive (false);
			}

			if (allianceEntryPrototype) {
				allianceEntryPrototype.gameObject.SetActive (false);
			}

			if (getBunchOfAlliancesButton) {
				getBunchOfAlliancesButton.onClick.AddListener (HandleGetBunchOfAlliances);
			}
		}

		private void HandleGetBunchOfAlliances () {
			// The list is emptied first, so the immediate UpdateUI drops stale entries. The
			// callback replaces the list, and a null result draws an empty list. UpdateUI also
			// runs again when RunCommand finishes.
			bunchOfAlliances = new Alliance[0];

			var cmd = new GetABunchOfAlliancesCommand (3, alliances => {
				Debug.Log ("GetABunchOfAlliancesCommand returned " + (alliances != null ? alliances.Length.ToString () : "null"));
				bunchOfAlliances = alliances;

				UpdateUI ();
			}, null);

			UpdateUI ();
			gameInfo.RunCommand (cmd, UpdateUI);
		}

		public void Setup (IMoronicAllianceUIGame gameInfo) {
			this.gameInfo = gameInfo;
		}

		void OnEnable () {
			UpdateUI ();
		}

		private void HandleGetAllianceFromMembership () {
			// A fresh Alliance is passed to the command together with the membership's AllianceId,
			// and the known membership is then added to it locally. This needs
			// currentAllianceMember; UpdateUI enables this button only when a member exists and no
			// alliance is loaded.
			currentAlliance = new Alliance ();

			var cmd = new GetAllianceCommand (currentAllianceMember.AllianceId, currentAlliance, null, null);

			UpdateUI ();
			gameInfo.RunCommand (cmd, UpdateUI);

			currentAlliance.AddMember (currentAllianceMember);
		}

		private void HandleGetAllianceMembership () {
			// Drops any loaded alliance and passes a blank membership to the command. UpdateUI
			// runs before the command starts and again when it finishes.
			currentAlliance = null;

			currentAllianceMember = new AllianceMember ();
			UpdateUI ();
			var cmd = new GetAllianceMembershipCommand (currentAllianceMember);
			gameInfo.RunCommand (cmd, () => UpdateUI ());
		}

		private void HandleCreateAlliance () {
			// Builds the alliance and membership only locally, from the typed name and the
			// player's name and Clide; no command runs here. While an alliance is loaded, a second
			// press does nothing.
			if (currentAlliance == null) {
				currentAlliance = new Alliance ();
				currentAlliance.Info.name = currentAllianceName.text;

				currentAllianceMember = new AllianceMember ();
				currentAllianceMember.Name = gameInfo.GetMyPlayerName ();
				currentAllianceMember.Clide = gameInfo.GetMyPlayerClide ();

				UpdateUI ();
			}
		}

		private void HandleGetMembers () {
			if (currentAlliance != null) {
				// Sends the request only when an alliance is loaded, and redraws the member list
				// when the command finishes.
				var command = new GetAllianceMembersCommand (currentAlliance, null, null);

				gameInfo.RunCommand (command, UpdateUI);
			}
		}

		/// <summary>
		/// Redraws everything from the three state fields. Create is enabled only without a member,
		/// leave only with one, fetch-alliance only with a member but no alliance, and get-members
		/// only with an alliance. The membership lookup is always enabled.
		/// </summary>
		private void UpdateUI () {
			if (currentAllianceName) {
				currentAllianceName.text = currentAlliance != null ? currentAlliance.Info.name : string.Empty;
			}

			if (currentAllianceId) {
				currentAllianceId.text = currentAlliance != null ? currentAlliance.Id : "-";
			}

			if (currentAllianceMemberRole) {
				currentAllianceMemberRole.text = currentAllianceMember != null ? currentAllianceMember.Role.ToString () : "-";
			}

			if (currentAllianceMemberName) {
				currentAllianceMemberName.text = currentAllianceMember != null ? currentAllianceMember.Name : "-";
			}

			if (currentAllianceMemberAllianceId) {
				currentAllianceMemberAllianceId.text = currentAllianceMember != null ? currentAllianceMember.AllianceId : "-";
			}

			if (createAlliance) {
				createAlliance.interactable = currentAllianceMember == null;
			}

			if (leaveAlliance) {
				leaveAlliance.interactable = currentAllianceMember != null;
			}

			if (getAllianceFromMembership) {
				getAllianceFromMembership.interactable = currentAllianceMember != null && currentAlliance == null;
			}

			if (getAllianceMembership) {
				getAllianceMembership.interactable = true;
			}

			if (getMembers) {
				getMembers.interactable = currentAlliance != null;
			}

			// Both lists are rebuilt from scratch on every call: all siblings of the prototype are
			// destroyed and one clone is made per entry. For example, an alliance with 3 members
			// gives 3 active rows beside the hidden prototype.
			if (allianceMemberPrototype) {
				DestroyAllSiblings (allianceMemberPrototype);

				if (currentAlliance != null) {
					foreach (var member in currentAlliance.GetMembers ()) {
						var allianceMemberUI = (MoronicAllianceMemberUI) Instantiate (allianceMemberPrototype, allianceMemberPrototype.transform.parent);
						allianceMemberUI.gameObject.SetActive (true);

						allianceMemberUI.Setup (member, HandleKickMember);
					}
				}
			}


			if (allianceEntryPrototype) {
				DestroyAllSiblings (allianceEntryPrototype);

				if (bunchOfAlliances != null) {
					foreach (var alliance in bunchOfAlliances) {
						var entryUI = (MoronicAllianceEntryUI) Instantiate (allianceEntryPrototype, allianceEntryPrototype.transform.parent);
						entryUI.gameObject.SetActive (true);

						entryUI.Setup (alliance, HandleJoinAlliance);
					}
				}
			}
		}

		/// <summary>
		/// Copies the other children into an array before destroying them. Unity's Destroy takes
		/// effect at the end of the frame, and clones made after the copy are not in it. The
		/// prototype must have a parent.
		/// </summary>
		private static void DestroyAllSiblings (Component component) {
			var parent = component.transform.parent;

			var siblings = parent.Cast<Transform> ().Where (t => t != component.transform).ToArray ();
			foreach (var go in siblings) {
				Destroy (go.gameObject);
			}
		}

		/// <summary>
		/// Joins only when the player has no membership yet. The membership is filled from the
		/// chosen alliance and the player's details before the command is sent.
		/// </summary>
		private void HandleJoinAlliance (IAlliance alliance) {
			if (currentAllianceMember == null) {
				currentAllianceMember = new AllianceMember ();
				currentAllianceMember.AllianceId = alliance.Id;
				currentAllianceMember.Clide = gameInfo.GetMyPlayerClide ();
				currentAllianceMember.Name = gameInfo.GetMyPlayerName ();

				var command = new JoinAllianceRequestCommand (alliance, currentAllianceMember, null, null);
				gameInfo.RunCommand (command, UpdateUI);
			}
		}

		private void HandleKickMember (IAllianceMember obj) {
			if (currentAlliance != null) {
			}
		}

		/// <summary>
		/// State is cleared only in the completion callback, so the panel keeps showing the
		/// alliance until the command finishes.
		/// </summary>
		private void HandleLeaveAlliance () {
			if (currentAllianceMember != null) {
				var command = new LeaveAllianceCommand (currentAlliance, currentAllianceMember, null, null);
				gameInfo.RunCommand (command, () => {
					currentAlliance = null;
					currentAllianceMember = null;

					UpdateUI ();
				});
			}
		}

		/// <summary>
		/// Edits rename only a loaded alliance. With none loaded, the typed text stays until the
		/// next UpdateUI clears it, and HandleCreateAlliance reads it before that.
		/// </summary>
		private void HandleAllianceNameUpdated (string newName) {
			if (currentAlliance != null) {
				currentAlliance.Info.name = newName;
			}
		}
	}
}
