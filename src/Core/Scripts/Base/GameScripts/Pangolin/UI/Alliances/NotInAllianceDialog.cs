/*
 * Dialog whose buttons open the create-alliance and find-alliance dialogs. When an alliance is
 * created or joined, it closes itself and opens the in-alliance dialog.
 */
using com.torvinex.pangolin.alliances.events;
using com.torvinex.pangolin.events;
using UnityEngine;

namespace com.torvinex.pangolin.ui.alliances
{
	public class NotInAllianceDialog : BaseDialog
	

	{
		private void Awake()
		{
			// Both events lead to the same swap: this dialog closes, and the in-alliance prefab is
			// loaded through ResourceCache and added to RootUI.
			AllianceEventBus.EventBus.AddListener<AllianceCreated>(HandleAllianceCreated, gameObject);
			AllianceEventBus.EventBus.AddListener<AllianceJoined>(HandleAllianceJoined, gameObject);
		}

		private void HandleAllianceJoined(AllianceJoined obj)
		{
			Close();

			var prefab = ResourceCache.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
			App.Instance.RootUI.AddDialogPrefab(prefab);
		}
	

		private void HandleAllianceCreated (AllianceCreated obj) {
			Close();

			var prefab = ResourceCache.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
			App.Instance.RootUI.AddDialogPrefab(prefab);

		}

		public void ClickCreateAlliance()
		{
			var prefab = ResourceCache.Load<CreateAllianceDialog>("UIPrefabs/Alliance/CreateAllianceDialog");
			App.Instance.RootUI.AddDialogPrefab(prefab);
		}

		public void ClickFindAlliance()
		{
			var prefab = ResourceCache.Load<FindAllianceDialog>("UIPrefabs/Alliance/FindAllianceDialog");
			App.Instance.RootUI.AddDialogPrefab(prefab);
		}
	}
}
