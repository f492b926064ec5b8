/*
 * Shows the player's current alliance and its members and lets the player leave it. Start fills
 * both child views from the profile's current alliance. Leaving goes through a confirm dialog and
 * then a transition lock, which is released on either outcome. The switch to NotInAllianceDialog
 * happens only when an AllianceLeft event arrives, not in the leave success callback.
 */
using System.Globalization;
using com.torvinex.pangolin.alliances.events;
using UnityEngine;
using UnityEngine.Events;

namespace com.torvinex.pangolin.ui.alliance
{
    public class InAllianceDialog : BaseDialog
    {
        [SerializeField]
        private AllianceInfo myCurrentAllianceInfo;

        [SerializeField]
        private AllianceMembers myCurrentAllianceMembers;

        private void Awake()
        {
            AllianceEventBus.EventBus.AddListener<AllianceLeft>(HandleAllianceLeft, gameObject);
        }

        private void Start()
        {
            if (myCurrentAllianceInfo)
            {
                myCurrentAllianceInfo.LoadMyCurrentAllianceInfo();
            }
            if (myCurrentAllianceMembers)
            {
                myCurrentAllianceMembers.LoadMyCurrentAllianceMembers();
            }
        }

        private void HandleAllianceLeft(AllianceLeft left)
        {
            // This dialog closes first, and then the not-in-alliance dialog is loaded from
            // resources and added in its place.
            Close();

            var prefab = ResourceCache.Load<BaseDialog>("UIPrefabs/Alliance/NotInAllianceDialog");
            App.Instance.RootUI.AddDialogPrefab(prefab);
        }

        public void ClickLeaveAlliance()
        {
            BasicDialog.AppendSequence(new BasicDialog.Parameters(
                Lang.Tran("alliance-leave-confirm", "Are you sure you want to leave your crew?"),
                false,
                new BasicDialog.Button
                {
                    IsClose = true,
                    Text = Lang.Tran("alliance-leave-confirm-yes", "Yes, leave!"),
                    Action = DoLeaveAlliance
                },
                new BasicDialog.Button
                {
                    IsClose = true,
                    Text = Lang.Tran("alliance-leave-confirm-no", "No, stay!")
                }
            ));
        }

        private void HandleAllianceLeftError(int errorCode, string errorString)
        {
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-leave-error", "ErrorCode", errorCode.ToString(CultureInfo.InvariantCulture), "There was a problem leaving your crew ([ErrorCode]), please try again later"), false, new BasicDialog.Button
            {
                Text = Lang.Tran("button-ok", null),
                IsClose = true
            }));
        }

        private void DoLeaveAlliance()
        {
            var transition = App.Instance.RootUI.ShowRandomTransition();
            // On success only the lock is released; the change of dialog is handled by
            // HandleAllianceLeft.
            App.Instance.Profile.Alliance.StartLeaveAlliance(() => { transition.Release(); }, (errorCode, errorString) =>
            {
                HandleAllianceLeftError(errorCode, errorString);
                transition.Release();
            });
        }
    }
}
