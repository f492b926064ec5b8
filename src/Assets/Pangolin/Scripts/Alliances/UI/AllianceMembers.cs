/*
 * Fills a container with one row per alliance member. It first uses the members the alliance
 * object already holds, then builds the list again when StartGetAllianceMembers returns. Each pass
 * destroys the existing rows before adding new ones, so the later list replaces the earlier one. A
 * failed request shows an error dialog with its code and leaves the first list on screen.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using com.torvinex.alliances;
using com.torvinex.pangolin.alliances.events;
using UnityEngine;

namespace com.torvinex.pangolin.ui.alliance
{
    public class AllianceMembers : MonoBehaviour, IAllianceComponent
    {
        [SerializeField]
        private AllianceMemberInfo memberInfoPrefab;

        [SerializeField]
        private RectTransform membersContainer;

        public void LoadMyCurrentAllianceMembers()
        {
            var myAlliance = App.Instance.Profile.Alliance.MyAlliance;
            // With no current alliance, the container is left as it is.
            if (myAlliance != null)
            {
                SetupAlliance(myAlliance);
            }
        }

        public void SetupAlliance(Alliance alliance)
        {
            // OfType keeps only the AllianceMember entries and skips nulls, so rows appear right
            // away while the request is still running.
            HandleGotMembers(alliance.Members.OfType<AllianceMember>().ToList());
            App.Instance.Profile.Alliance.StartGetAllianceMembers(alliance, HandleGotMembers, HandleGetMembersError);
        }

        private void HandleGotMembers(IList<AllianceMember> members)
        {
            GameObjectUtils.DestroyChildren(membersContainer, false);
            foreach (var member in members)
            {
                AllianceMemberInfo newPrefab = App.Instance.RootUI.AddPrefabToLayer(memberInfoPrefab, membersContainer);
                newPrefab.Setup(member);
            }
        }

        private void HandleGetMembersError(int errorCode, string errorMessage)
        {
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-members-error", "ErrorCode", errorCode.ToString(CultureInfo.InvariantCulture), "There was a problem getting crew list ([ErrorCode]), please try again later"), true, new BasicDialog.Button
            {
                Text = Lang.Tran("button-ok", null),
                IsClose = true
            }));
        }
    }
}
