/*
 * Searches alliances by text and shows the results in an AllianceInfoList. A search starts from
 * the search button or when editing of the search field ends. The loading indicator is shown while
 * the request runs and is hidden again on both success and error. The dialog closes itself
 * whenever an AllianceJoined event is raised on the alliance event bus.
 */
using System.Globalization;
using com.torvinex.alliances;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.pangolin.ui.alliance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.torvinex.pangolin.ui.alliances
{
    public class FindAllianceDialog : BaseDialog
    {
        [SerializeField]
        private InputField searchTerm;

        [SerializeField]
        private ButtonSymbol searchButton;

        [SerializeField]
        private AllianceInfoList allianceInfoList;

        [SerializeField]
        private GameObject loadingIndicator;

        private void Awake()
        {
            if (searchButton != null)
            {
                searchButton.SetOnClick(HandleClickSearchButton);
            }
            if (searchTerm != null)
            {
                // Listeners already on onEndEdit are removed, so finishing an edit runs only this
                // search.
                searchTerm.onEndEdit.RemoveAllListeners();
                searchTerm.onEndEdit.AddListener(HandleSearchTermChanged);
            }
            AllianceEventBus.EventBus.AddListener<AllianceJoined>(HandleAllianceJoined, gameObject);
        }

        private void HandleAllianceJoined(AllianceJoined obj)
        {
            Close();
        }

        private void HandleSearchTermChanged(string text)
        {
            HandleClickSearchButton();
        }

        private void HandleClickSearchButton()
        {
            // Empty search text sends no request and leaves the previous results and the indicator
            // as they are.
            if (searchTerm && !string.IsNullOrEmpty(searchTerm.text))
            {
                GameObjectUtils.SetActiveIfExists(loadingIndicator, true);
                App.Instance.Profile.Alliance.StartFindAlliances(searchTerm.text, alliances =>
                {
                    if (allianceInfoList)
                    {
                        // The results replace the list even when empty, because Setup destroys the
                        // old entries first.
                        allianceInfoList.Setup(alliances);
                    }
                    GameObjectUtils.SetActiveIfExists(loadingIndicator, false);
                }, HandleError);
            }
        }

        private void HandleError(int errorCode, string errormessage)
        {
            // After an error the previous results stay on screen; only the indicator is hidden.
            GameObjectUtils.SetActiveIfExists(loadingIndicator, false);
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-search-error", "ErrorCode", errorCode.ToString(CultureInfo.InvariantCulture), "There was a problem finding crews ([ErrorCode]), please try again later"), true, new BasicDialog.Button
            {
                Text = Lang.Tran("button-ok", null),
                IsClose = true
            }));
        }
    }
}
