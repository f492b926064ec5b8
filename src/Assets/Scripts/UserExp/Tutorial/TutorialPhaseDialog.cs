/*
 * Shows one step of an onboarding flow as a dialog. Init fills text, character art and vertical
 * offset from a phase template, and hides the radio or resources views when the phase asks. It
 * also pulls the phase's tutorial objects out of the UI into ObjectRoot and gives each a looping
 * bounce. Close undoes each of these changes, marks the flow complete when Save was set, and then
 * runs the phase's close action. Close can be reached from a blocker click, a tutorial object
 * click, being moved to the dialog queue, or a game start event.
 */
using UnityEngine;
using DG.Tweening;
using com.torvinex.pangolin.config;
using UnityEngine.UI;
using System.Collections.Generic;
using com.torvinex.pangolin.events;
using System.Linq;

public class TutorialPhaseDialog : BaseDialog
{
    public Text Title;
    public Text Content;
    public Image Character;
    public RectTransform OffsetRoot;
    public RectTransform ObjectRoot;
    public GameObject CloseBlocker;

    /// <summary>
    /// Records where a highlighted object came from (parent, sibling index, scale), along with its
    /// placeholder and its bounce tween, so Close can put it back.
    /// </summary>
    private class TutorialObjectSettings
    {
        public TutorialObject Object;
        public GameObject PlaceholderInstance;
        public Transform OriginalRoot;
        public int OriginalSiblingIndex;
        public Vector3 OriginalScale;
        public Sequence Sequence;

    }
    /// <summary>
    /// Filled by Init in phase order; Close walks it to restore or destroy each entry and then
    /// clears it.
    /// </summary>
    private List<TutorialObjectSettings> TutorialObjects = new List<TutorialObjectSettings>();
    public OnboardingFlowTemplate Flow { get; private set; }
    public TutorialPhaseTemplate Phase { get; private set; }
    /// <summary>
    /// When true, Close marks Flow as complete on the profile.
    /// </summary>
    public bool Save { get; private set; }


    protected override void Awake()
    {
        base.Awake();

        if (TransitionIn != null)
            TransitionIn.PreloadSequence();

        // Any game start closes the dialog, running the same teardown as a click.
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<GameStartingEvent>(onGameStarting, gameObject);
    }

    public virtual void Init(OnboardingFlowTemplate flow, TutorialPhaseTemplate phase, bool save)
    {
        // A null phase closes at once. Save is still false then, so nothing is marked complete,
        // and nothing has been changed yet that would need undoing.
        if (phase == null)
        {
            Close();
            return;
        }

        Flow = flow;
        Phase = phase;
        Save = save;

        #region Text Init
        if (Title != null)
            Title.text = Lang.Tran(phase.Title);

        if (Content != null)
            Content.text = Lang.Tran(phase.Content);
        #endregion

        #region Character Init
        if (Character != null && !string.IsNullOrEmpty(phase.CharacterSprite))
        {
            ResourceCache.LoadSpriteIntoImage(phase.CharacterSprite, Character, ResourceCache.Scope.Scene);
        }
        #endregion

        #region OffsetRoot Init
        if (OffsetRoot != null)
        {
            // Only the y anchored position changes; x keeps its prefab value.
            OffsetRoot.anchoredPosition = new Vector2(OffsetRoot.anchoredPosition.x, phase.yOffset);
        }
        #endregion

        #region RadioView.SetActive ResourceView.SetActive
        if (Phase != null)
        {
            // Only change if flags are off
            if (!Phase.ShowRadio || !Phase.ShowResources)
            {
                // When either flag is off, both views are set to their flags. For example,
                // ShowRadio true and ShowResources false keeps the radio and hides resources.
                // Close later turns both back on under the same test.
                App.Instance.RadioView.SetActive(Phase.ShowRadio);
                App.Instance.ResourcesView.SetActive(Phase.ShowResources);
            }
        }
        #endregion
        #region RaceZoneOverride

        // The override stays on App while the dialog is open; Close sets RaceOverrides back to
        // null.
        if(Phase.RaceZoneOverride != null)
        {
            App.Instance.RaceOverrides = new App.RaceSettingOverrides()
            {
                ZoneTemplate = Phase.RaceZoneOverride
            };
        }
        #endregion
        #region TutorialObject Init
        // The true argument includes inactive objects, so hidden targets can still be found.
        var allTutorialObjects = RootUI.GetComponentsInChildren<TutorialObject>(true);

        foreach (var tutorialObjectID in phase.TutorialObjects)
        {
            // IDs with no matching object under RootUI are skipped without error.
            var tutorialObject = ArrayUtils.Find(allTutorialObjects, s => s.TutorialObjectID == tutorialObjectID);

            if (tutorialObject != null)
            {
                var instance = new TutorialObjectSettings();
                // A clone is created under ObjectRoot keeping its world position, while the
                // original stays in place.
                instance.Object = tutorialObject.ShouldClone ? Instantiate(tutorialObject, ObjectRoot, true) as TutorialObject : tutorialObject;
                // Parent, sibling index and scale are read from the source before the reparenting
                // below, so they describe its place in the original layout.
                instance.OriginalRoot = tutorialObject.transform.parent;
                instance.OriginalSiblingIndex = tutorialObject.transform.GetSiblingIndex();
                instance.OriginalScale = tutorialObject.transform.localScale;

                if (phase.ClickTutorialObjectToClose && instance.Object.Clicked != null)
                {
                    instance.Object.Clicked.AddListener(OnTutorialObjectClicked);
                }

                TutorialObjects.Add(instance);

                if (!tutorialObject.ShouldClone)
                {
                    // worldPositionStays true keeps the moved original at the same spot on screen
                    // while it now sits under ObjectRoot.
                    instance.Object.transform.SetParent(ObjectRoot, true);
                }

                if (tutorialObject.Scale != 1f)
                {
                    // Scales relative to the recorded scale; for example, Scale 1.2 on an original
                    // scale of 1 reaches 1.2 over 0.45 seconds.
                    instance.Object.transform.DOScale(tutorialObject.Scale * instance.OriginalScale, 0.45f);
                }

                if (tutorialObject.PlaceholderPrefab != null)
                {
                    // The placeholder takes the emptied slot in the original parent at the same
                    // sibling index.
                    instance.PlaceholderInstance = Instantiate(tutorialObject.PlaceholderPrefab);
                    instance.PlaceholderInstance.transform.SetParent(instance.OriginalRoot, false);
                    instance.PlaceholderInstance.transform.SetSiblingIndex(instance.OriginalSiblingIndex);
                }

                instance.Sequence = DOTween.Sequence();
                // Each loop waits 0.8 seconds, then punches the object 25 units up and back over
                // 0.8 seconds with 5 vibrations. SetLoops(-1) repeats this until Close kills it.
                instance.Sequence.Append(instance.Object.transform.DOPunchPosition(Vector3.up * 25f, 0.8f, 5).SetDelay(0.8f));
                instance.Sequence.SetLoops(-1);
            }
        }
        #endregion

        if (CloseBlocker != null)
        {
            // The blocker is shown only for phases that close on any click; OnClickBlocker handles
            // its clicks.
            CloseBlocker.SetActive(phase.ClickAnywhereToClose);
        }
    }

    private void onGameStarting(GameStartingEvent gameStartingEvent)
    {
        Close();
    }

    private void OnTutorialObjectClicked()
    {
        if (Phase.ClickTutorialObjectToClose)
        {
            Close();
        }
    }

    public override void MovedToDialogQueue(bool playTransition = true)
    {
        // Being moved to the dialog queue closes the phase instead of leaving it waiting.
        Close();
    }


    public void OnClickBlocker()
    {
        // Clicks are ignored while the opening transition plays, so the phase cannot be dismissed
        // before it has appeared.
        if (TransitionIn == null || !TransitionIn.IsPlaying())
            Close();
    }

    public override void Close()
    {
        // Returns at once if already closed, so the several close paths don't repeat the teardown.
        if (IsClosed)
            return;

        if (Save)
        {
            // Save only becomes true after Phase is set in Init, so Phase.id is available here.
            App.Instance.Profile.CompleteOnboardingFlow(Flow);
            Debug.LogFormat("Finished OnTutorialPhase_Sequence For {0}", Phase.id);
        }

        #region RaceZoneOverride

        if (Phase != null && Phase.RaceZoneOverride != null)
        {
            App.Instance.RaceOverrides = null;
        }
        #endregion

        if (TutorialObjects.Count > 0)
        {
            foreach (var tutorialObject in TutorialObjects)
            {
                if (tutorialObject.Object != null)
                {
                    // Clones are simply destroyed; only moved originals need their parent, order,
                    // scale and listener restored.
                    if (tutorialObject.Object.ShouldClone)
                    {
                        DestroyObject(tutorialObject.Object.gameObject);
                    }
                    else
                    {
                        if (tutorialObject.Sequence != null)
                        {
                            // Rewinding to the start before Kill returns the object to its
                            // unpunched position; killing alone would leave it wherever the bounce
                            // had it.
                            tutorialObject.Sequence.Goto(0);
                            tutorialObject.Sequence.Kill();
                        }

                        if (tutorialObject.PlaceholderInstance != null)
                        {
                            DestroyObject(tutorialObject.PlaceholderInstance);
                        }

                        // Puts the original back under its recorded parent and slot, keeping its
                        // world position.
                        tutorialObject.Object.transform.SetParent(tutorialObject.OriginalRoot, true);
                        tutorialObject.Object.transform.SetSiblingIndex(tutorialObject.OriginalSiblingIndex);

                        if (tutorialObject.Object.Scale != 1f)
                        {
                            tutorialObject.Object.transform.DOScale(tutorialObject.OriginalScale, 0.45f);
                        }

                        // TutorialObjects is only filled after Phase is set, so Phase is non-null
                        // inside this loop.
                        if (Phase.ClickTutorialObjectToClose && tutorialObject.Object.Clicked != null)
                        {
                            tutorialObject.Object.Clicked.RemoveListener(OnTutorialObjectClicked);
                        }
                    }
                }
            }

            TutorialObjects.Clear();
        }

        #region RadioView.SetActive ResourceView.SetActive
        if (Phase != null)
        {
            // Only change back if flags were off
            if (!Phase.ShowRadio || !Phase.ShowResources)
            {
                App.Instance.RadioView.SetActive(true);
                App.Instance.ResourcesView.SetActive(true);
            }
        }
        #endregion

        base.Close();

        // The close action runs after the dialog's own close. A race start passes its zone as a
        // fresh override, and a dialog action loads its prefab from Resources by the stored path.
        if (Phase != null && Phase.OnCloseAction != null)
        {
            if (Phase.OnCloseAction is StartRaceAction)
            {
                var startRaceAction = Phase.OnCloseAction as StartRaceAction;

                App.Instance.StartNewGame(new App.RaceSettingOverrides { ZoneTemplate = startRaceAction.zoneTemplate });
            }
            else if(Phase.OnCloseAction is OpenDialogAction)
            {
                var openDialogAction = Phase.OnCloseAction as OpenDialogAction;

                App.Instance.RootUI.AddDialogPrefab(Resources.Load<BaseDialog>(openDialogAction.uiDialog));
            }
        }
    }
}
