/*
 * Lets the player join the alliance handed over by SetupAlliance. A click opens a confirm dialog,
 * and only its yes button sends the join request. A failed join opens an error dialog that shows
 * the numeric code. The success callback is empty, so a successful join changes nothing in this
 * component.
 */
using System.Globalization;
using com.torvinex.alliances;
using com.torvinex.pangolin.alliances.events;
using UnityEngine;
using UnityEngine.Events;

namespace com.torvinex.pangolin.ui.alliance
{
    public class AllianceJoinButton : MonoBehaviour, IAllianceComponent
    {
        [SerializeField]
        private ButtonSymbol joinButton;

        private Alliance alliance;

        private void Awake()
        {
            // If no button is set in the inspector, a ButtonSymbol on the same object is used
            // instead; if neither exists, clicks are never wired.
            if (!joinButton)
            {
                joinButton = GetComponent<ButtonSymbol>();
            }
            if (joinButton)
            {
                joinButton.SetOnClick(HandleJoin);
            }
        }

        public void SetupAlliance(Alliance alliance)
        {
            this.alliance = alliance;
        }

        private void HandleJoin()
        {
            // Clicks that come before SetupAlliance has run are ignored.
            if (alliance != null)
            {
                BasicDialog.Show(
                    App.Instance.CoroutineRunner,
                    Lang.Tran("alliance-join-confirm-body", "AllianceName", alliance.Info.name, "Do you want to join crew [AllianceName]?"),
                    true,
                    new BasicDialog.Button
                    {
                        Text = Lang.Tran("alliance-join-button-yes", "Yes! Join them!"),
                        Action = DoJoin,
                        IsClose = true
                    },
                    new BasicDialog.Button
                    {
                        Text = Lang.Tran("alliance-join-button-no", "No, don't join."),
                        IsClose = true
                    }
                );
            }
        }

        private void DoJoin()
        {
            App.Instance.Profile.Alliance.StartJoinAlliance(alliance, () => { }, HandleJoinError);
        }

        private void HandleJoinError(int errorCode, string errormessage)
        {
            BasicDialog.Show(
                App.Instance.CoroutineRunner,
                Lang.Tran("alliance-join-error", "ErrorCode", errorCode.ToString(CultureInfo.InvariantCulture), "There was a problem joining the crew ([ErrorCode]), please try again later"),
                true,
                new BasicDialog.Button
                {
                    Text = Lang.Tran("button-ok", null),
                    IsClose = true
                }
            );
        }
    }
}
