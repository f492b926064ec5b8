/*
 * Check compares the config's news id with the id saved in PlayerPrefs. When a profile exists and
 * its stats pass the conditions under the And test type, Check queues the static Show coroutine on
 * the app's sequence runner. Show instantiates the prefab and calls Setup, then keeps running
 * until the dialog is destroyed or is closed and no longer transitioning. The id is saved only
 * after the dialog finishes transitioning in.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torvinex.pangolin.config;
using System.Collections;

namespace com.torvinex.pangolin.ui
{
	/// <summary>
	/// A dialog that shows the configured news item once, when the player
	/// meets its conditions and has not yet seen that item.
	/// </summary>
	public class NewsDialog : BaseDialog
	{
		private const string PREF_LAST_SEEN = "NewsLastSeen";
		public static void Check()
		{
			NewsConfig newsConfig = GameConfigHandler.Instance.Data.NewsConfig;
			if (newsConfig != null && App.HasProfile && App.Instance.Profile.Stats.CheckConditions(newsConfig.conditions, PlayerStats.TestTypes.And))
			{
				// With no saved id the default is null, so any non-null news id counts as unseen.
				string seen = PlayerPrefs.GetString(PREF_LAST_SEEN, null);
				if (newsConfig.id != seen)
				{
					// Show
					App.Instance.SequenceRunner.QueueAppend<NewsConfig>(Show, newsConfig);
				}
			}
		}

		public static void ResetLastSeen()
		{
			// Deleting the key makes the next Check treat the current news as unseen.
			PlayerPrefs.DeleteKey(PREF_LAST_SEEN);
		}
		
		static IEnumerator Show(NewsConfig newsConfig)
		{
			NewsDialog newsDialogPrefab = Resources.Load<NewsDialog>("UIPrefabs/NewsDialog");
			NewsDialog newsDialog = App.Instance.RootUI.Dialogs.AddDialogPrefab<NewsDialog>(newsDialogPrefab);
			newsDialog.Setup(newsConfig);
			// A destroyed dialog converts to false, which also ends the wait.
			while (newsDialog && !(newsDialog.IsClosed && !newsDialog.IsTransitioning))
				yield return null;
		}

		private string currentId;

		[SerializeField]
		private Text titleText;
		[SerializeField]
		private Text bodyText;
		[SerializeField]
		private ButtonSymbol button;
		[SerializeField]
		private Image characterImage;

		private void Setup(NewsConfig newsConfig)
		{
			currentId = newsConfig.id;

			// Each field is optional: a missing widget or an empty id leaves the prefab's own
			// content in place.
			if (titleText && !string.IsNullOrEmpty(newsConfig.titleText_id))
				Lang.SetTran(titleText, newsConfig.titleText_id);

			if (bodyText && !string.IsNullOrEmpty(newsConfig.bodyText_id))
				Lang.SetTran(bodyText, newsConfig.bodyText_id);

			if (button && !string.IsNullOrEmpty(newsConfig.buttonText_id))
				button.TextId = newsConfig.buttonText_id;

			if (characterImage && !string.IsNullOrEmpty(newsConfig.characterImage))
				ResourceCache.LoadSpriteIntoImage(newsConfig.characterImage, characterImage, ResourceCache.Scope.Scene);
		}

	    protected override void OnTransitionInComplete()
	    {
	        base.OnTransitionInComplete();
			// Recorded only after the transition in, so a dialog that never finishes appearing is
			// offered again on a later Check.
			PlayerPrefs.SetString(PREF_LAST_SEEN, currentId);
	    }
	}
}
