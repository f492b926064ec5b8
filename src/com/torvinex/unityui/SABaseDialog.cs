using UnityEngine;
using com.torvinex.logger;

namespace com.torvinex.unityui
{
    /// <summary>
    /// A dialog of the root UI. On the dialog stack it transitions in when opened; the dialogs below it stay as they
    /// are and come back to the top without a transition. A closed dialog leaves the stack at once and is destroyed
    /// when it has transitioned out.
    /// </summary>
    public class SABaseDialog : MonoBehaviour
    {
        internal SADialogStack Stack;

        public bool IsClosed { get; private set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
            if (Stack != null)
            {
                Stack.Remove(this);
            }
        }

        public virtual void Close()
        {
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            Logger.LogCh("Dialog", "Closed", name);
            TransitionDialogOut();
            if (Stack != null)
            {
                Stack.Remove(this);
            }
        }

        /// <summary>
        /// The back key was pressed while this was the current dialog.
        /// </summary>
        public virtual void CloseFromEscKey()
        {
            Close();
        }

        /// <summary>
        /// The screen behind the dialog was clicked.
        /// </summary>
        public virtual void CloseFromBackground()
        {
            Close();
        }

        public virtual bool IsTransitionActive()
        {
            return false;
        }

        public virtual void MovedDialogToTop(bool playTransition = true)
        {
            if (playTransition)
            {
                TransitionDialogIn();
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        public virtual void MovedToDialogQueue(bool playTransition = true)
        {
        }

        protected virtual void TransitionDialogIn()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Ends the way out: a closed dialog is destroyed, any other is hidden.
        /// </summary>
        protected virtual void TransitionDialogOut()
        {
            if (IsClosed)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
