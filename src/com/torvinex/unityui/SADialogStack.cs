using System;
using System.Collections.Generic;
using UnityEngine;
using com.torvinex.logger;
using Object = UnityEngine.Object;

namespace com.torvinex.unityui
{
    /// <summary>
    /// The open dialogs of the root UI, the current one on top.
    /// </summary>
    public class SADialogStack
    {
        private readonly List<SABaseDialog> dialogs = new List<SABaseDialog>();
        private readonly Transform layer;

        public SADialogStack(Transform layer)
        {
            this.layer = layer;
        }

        public SABaseDialog CurrentDialog
        {
            get { return dialogs.Count > 0 ? dialogs[dialogs.Count - 1] : null; }
        }

        public bool HasDialog
        {
            get { return dialogs.Count > 0; }
        }

        public bool ContainsDialog(Predicate<SABaseDialog> match)
        {
            return dialogs.Exists(match);
        }

        /// <summary>
        /// Spawns the dialog on the dialog layer and opens it on top of the others.
        /// </summary>
        public T AddDialogPrefab<T>(T prefab) where T : SABaseDialog
        {
            T dialog = Object.Instantiate(prefab, layer, false);
            SABaseDialog previous = CurrentDialog;
            dialog.Stack = this;
            dialogs.Add(dialog);
            if (previous != null)
            {
                previous.MovedToDialogQueue();
            }
            dialog.MovedDialogToTop();
            Logger.LogCh("Dialog", "Opened", dialog.name);
            return dialog;
        }

        public void CloseAllDialogs()
        {
            foreach (SABaseDialog dialog in Clear())
            {
                dialog.Close();
            }
        }

        /// <summary>
        /// Takes every dialog off the stack, the top one first, without bringing any other to the top.
        /// </summary>
        internal List<SABaseDialog> Clear()
        {
            var removed = new List<SABaseDialog>(dialogs);
            removed.Reverse();
            dialogs.Clear();
            foreach (SABaseDialog dialog in removed)
            {
                dialog.Stack = null;
            }
            return removed;
        }

        internal void Remove(SABaseDialog dialog)
        {
            int index = dialogs.IndexOf(dialog);
            if (index < 0)
            {
                return;
            }
            dialogs.RemoveAt(index);
            dialog.Stack = null;
            if (index == dialogs.Count && dialogs.Count > 0)
            {
                CurrentDialog.MovedDialogToTop(false);
            }
        }
    }
}
