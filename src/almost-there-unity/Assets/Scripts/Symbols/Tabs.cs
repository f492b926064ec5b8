/*
 * Switches between tab pages so that one is active at a time, starting from the serialized
 * activeTabIndex. Each Tab pairs a button with a content root and optional in and out animation
 * sequences. Clicking a tab's button deactivates the current tab and activates the clicked one.
 * The active tab's button is made non-interactable, and content implementing ITabContent is
 * notified when shown or hidden. With an out animation, the old page stays visible until that
 * animation completes.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.torvinex.pangolin {
    public class Tabs : MonoBehaviour {
        [SerializeField] int activeTabIndex = 0;
        [SerializeField] List<Tab> tabs = new List<Tab>();

        /// <summary>
        /// Reads and writes the selection through the index; ElementAtOrDefault gives null for an
        /// index outside the list.
        /// </summary>
        Tab activeTab {
            get { return tabs.ElementAtOrDefault(activeTabIndex); }
            set { activeTabIndex = tabs.IndexOf(value); }
        }

        void Awake() {
            foreach (var tab in tabs) {
                tab.Awake();
            }
        }

        // Use this for initialization
        void Start() {
            for (int i = 0; i < tabs.Count; i++) {
                var tab = tabs[i];
                // tab is declared inside the loop body, so each listener captures its own tab
                // rather than the last one.
                tab.button.onClick.AddListener(() => SetActiveTab(tab));
                if (i == activeTabIndex) {
                    tab.Activate();
                } else {
                    tab.Deactivate();
                }
            }
        }

        /// <summary>
        /// Clicking the tab that is already active does nothing; otherwise the old tab is told to
        /// leave before the new one enters.
        /// </summary>
        void SetActiveTab(Tab tab) {
            if (activeTab != tab) {
                if (activeTab != null) { activeTab.Deactivate(); }
                activeTab = tab;
                activeTab.Activate();
            }
        }

        [System.Serializable]
        class Tab {
            [SerializeField] internal Button button;
            [SerializeField] internal GameObject root;
            [SerializeField] UIAnimSequence transitionOut;
            [SerializeField] UIAnimSequence transitionIn;
            Sequence currentSequence;

            /// <summary>
            /// Refetched in SetContentActive, so it reflects the root's component each time the tab
            /// is shown.
            /// </summary>
            ITabContent tabContent;

            public void Awake() {
                tabContent = root.GetComponent<ITabContent>();
            }

            /// <summary>
            /// Preloads both sequences and hooks the out sequence's completion to hide the content.
            /// </summary>
            internal void Setup() {
                if (transitionIn) { transitionIn.PreloadSequence(true); }
                if (transitionOut) {
                    transitionOut.PreloadSequence(true);
                    transitionOut.Sequence.OnComplete(TransitionOutFinished);
                }
            }

            internal void Activate() {
                // Guarded by the root's active state, so activating an already visible tab does
                // not replay its entrance.
                if (!root.activeSelf) {
                    // Any sequence still running on this tab is finished before a new one starts.
                    if (currentSequence != null) {
                        currentSequence.Complete();
                    }
                    SetContentActive();
                    // The active tab's own button is disabled until the tab is deactivated again.
                    button.interactable = false;
                    if (transitionIn) {
                        transitionIn.Reset();
                        currentSequence = transitionIn.OnTriggerSequence();
                    }
                }
            }

            internal void Deactivate() {
                if (root.activeSelf) {
                    if (currentSequence != null) {
                        currentSequence.Complete();
                    }
                    // With an out animation, hiding the content and re-enabling the button wait
                    // until it completes; without one, both happen at once.
                    if (transitionOut) {
                        transitionOut.Reset();
                        currentSequence = transitionOut.OnTriggerSequence();
                        currentSequence.OnComplete(TransitionOutFinished);
                    } else {
                        button.interactable = true;
                        SetContentInactive();
                    }
                }
            }

            /// <summary>
            /// The end step of a deactivation, used as the out sequence's completion callback.
            /// </summary>
            void TransitionOutFinished() {
                button.interactable = true;
                SetContentInactive();
            }

            void SetContentActive() {
                root.SetActive(true);
                
                tabContent = root.GetComponent<ITabContent>();
                if (tabContent != null) {
                    tabContent.TabContentActivated();
                }
            }
            void SetContentInactive() {
                root.SetActive(false);

                if (tabContent != null) {
                    tabContent.TabContentDisabled();
                }
            }
        }
    }
}
