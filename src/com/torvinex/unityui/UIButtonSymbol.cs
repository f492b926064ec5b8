using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A symbol around a button: what a click does, and whether it can be clicked.
    /// </summary>
    public class UIButtonSymbol : MonoBehaviour, UISymbolic
    {
        public Button ButtonObject;

        private UnityAction onClickAction;

        public Button.ButtonClickedEvent OnClick
        {
            get { return ButtonObject.onClick; }
        }

        [UISymbolProperty]
        public bool Interactable
        {
            get { return ButtonObject != null && ButtonObject.interactable; }
            set
            {
                if (ButtonObject != null)
                {
                    ButtonObject.interactable = value;
                }
            }
        }

        /// <summary>
        /// Makes the action the one that a click runs, in place of the last one set here; null sets none.
        /// </summary>
        public void SetOnClick(UnityAction action)
        {
            if (onClickAction != null)
            {
                OnClick.RemoveListener(onClickAction);
            }
            onClickAction = action;
            if (action != null)
            {
                OnClick.AddListener(action);
            }
        }
    }
}
