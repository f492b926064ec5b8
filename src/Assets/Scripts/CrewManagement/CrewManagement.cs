/*
 * Holds two list-row views. One shows an alliance's id and name with a join button; the other
 * shows a member's Clide, name and role with a kick button. Each Setup replaces the button's
 * listeners with one that passes that row's own alliance or member to the caller's callback, so a
 * row holds no state beyond that closure.
 */
using System;
using com.torvinex.alliances;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.animal.alliances
{
    public class MoronicAllianceEntryUI : MonoBehaviour
    {
        [SerializeField] internal Text idText;
        [SerializeField] internal Text nameText;
        [SerializeField] internal Button joinButton;

        public void Setup(IAlliance alliance, Action<IAlliance> onJoin)
        {
            if (idText)
            {
                idText.text = alliance.Id;
            }
            if (nameText)
            {
                nameText.text = alliance.Info.name;
            }

            if (joinButton)
            {
                // RemoveAllListeners removes only listeners added at runtime, so a reused row
                // reports just the alliance from its latest Setup.
                joinButton.onClick.RemoveAllListeners();
                joinButton.onClick.AddListener(() => onJoin(alliance));
            }
        }
    }

    public class MoronicAllianceMemberUI : MonoBehaviour
    {
        [SerializeField] internal Text nameText;
        [SerializeField] internal Text idText;
        [SerializeField] internal Text roleText;
        [SerializeField] internal Button kickButton;

        internal void Setup(IAllianceMember allianceMember, Action<IAllianceMember> onKick)
        {
            if (idText)
            {
                idText.text = allianceMember.Clide;
            }
            if (nameText)
            {
                nameText.text = allianceMember.Name;
            }
            if (roleText)
            {
                // The role is shown as the raw enum name, without the translation that
                // AllianceMemberInfo applies.
                roleText.text = allianceMember.Role.ToString();
            }

            kickButton.onClick.RemoveAllListeners();
            kickButton.onClick.AddListener(() => onKick(allianceMember));
        }
    }
}
