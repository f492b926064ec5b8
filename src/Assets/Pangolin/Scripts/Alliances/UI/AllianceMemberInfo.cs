/*
 * Fills one row of a member list with the member's name and translated role.
 */
using com.torvinex.alliances;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvinex.pangolin.ui.alliance
{
    public class AllianceMemberInfo : MonoBehaviour
    {
        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Text roleText;

        public void Setup(AllianceMember member)
        {
            if (nameText)
            {
                nameText.text = member.Name;
            }
            if (roleText)
            {
                // The translation key is built from the lowercased role name; for example, a role
                // named Leader looks up "alliance-role-leader" and falls back to "Leader".
                roleText.text = Lang.Tran("alliance-role-" + member.Role.ToString().ToLower(), member.Role.ToString());
            }
        }
    }
}
