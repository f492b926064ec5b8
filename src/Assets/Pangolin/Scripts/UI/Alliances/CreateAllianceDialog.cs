 /*
  * Collects a name, a description and the chosen logo, then asks the profile's alliance service to
  * create the alliance. A transition lock is taken on click and released in both callbacks, after
  * their handlers have run. On success this dialog closes and a congratulation dialog is appended.
  * On failure an error dialog is appended and this dialog stays open with its inputs intact.
  */
 using System.Globalization;
using com.torvinex.alliances;
using com.torvinex.pangolin.alliances.events;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using com.torvinex.pangolin.UI.Alliance;
using com.torvinex.unityui;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.pangolin.ui.alliances
{
    public class CreateAllianceDialog : BaseDialog
    {
        [SerializeField]
        private InputField nameInput;

        [SerializeField]
        private InputField descriptionInput;

        [SerializeField]
        private AllianceLogoSelector logoSelector;

        private void HandleAllianceCreated(IAlliance obj)
        {
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-created", "Well done! You've created your own crew"), true, new BasicDialog.Button
            {
                Text = Lang.Tran("button-ok", null),
                IsClose = true
            }));
            Close();
        }

        private void HandleAllianceCreatedError(int errorCode, string errorString)
        {
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-created-error", "ErrorCode", errorCode.ToString(CultureInfo.InvariantCulture), "There was a problem creating your crew ([ErrorCode]), please try again later"), true, new BasicDialog.Button
            {
                Text = Lang.Tran("button-ok", null),
                IsClose = true
            }));
        }

        public void ClickCreateAlliance()
        {
            SAUITransitionLock transitionLock = App.Instance.RootUI.ShowRandomTransition();
            // A field is null when its input or selector is missing, and logo is also null when no
            // logo has been selected.
            PangolinAllianceInfoTO allianceInfo = new PangolinAllianceInfoTO
            {
                name = nameInput ? nameInput.text : null,
                description = descriptionInput ? descriptionInput.text : null,
                logo = logoSelector != null && logoSelector.SelectedLogo != null ? logoSelector.SelectedLogo.id : null
            };
            
            App.Instance.Profile.Alliance.StartCreateAlliance(allianceInfo, alliance =>
            {
                HandleAllianceCreated(alliance);
                transitionLock.Release();
            }, (errorCode, errorString) =>
            {
                HandleAllianceCreatedError(errorCode, errorString);
                transitionLock.Release();
            });
        }
    }
}
