/*
 * Turns profile events such as level-ups, unlocks, league promotions, ads, chests, tutorial phases
 * and server reward claims into coroutine sequences that each show a dialog. Init subscribes one
 * handler per event type on the profile bus. Most handlers return early when SuppressNotifications
 * is set, then append a coroutine to the App's SequenceRunner; chest and server reward sequences
 * are inserted ahead of those already queued. Tutorial phases go to a separate
 * TutorialSequenceRunner and wait for the main runner to empty. Each coroutine loads a prefab,
 * configures the dialog and yields every frame until the dialog reports closed, so the sequence
 * lasts as long as its dialog.
 */
using System.Collections;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.model;
using UnityEngine;
using UIState = com.torvinex.pangolin.config.UIStates;

public class RewardHandler
{
    /// <summary>
    /// When true, most handlers discard their events rather than deferring them; server reward
    /// claims ignore this flag.
    /// </summary>
    public bool SuppressNotifications { get; set; }
    public App App { get; private set; }
    public PlayerProfileUtil PlayerUtil { get; private set; }

    /// <summary>
    /// Subscribes to the bus that is current at the time of this call.
    /// </summary>
    public void Init(App app)
    {
        App = app;

        PlayerUtil = App.ProfileUtil;

        // Register event handlers
        PlayerUtil.CurrentProfileBus.AddListener<VehicleAvailableEvent>(OnVehicleAvailable);
        PlayerUtil.CurrentProfileBus.AddListener<DroneUnlockedEvent>(OnDroneUnlocked);
        PlayerUtil.CurrentProfileBus.AddListener<DroneRankedUpEvent>(OnDroneRankedUp);
        PlayerUtil.CurrentProfileBus.AddListener<LeaguePromotionEvent>(OnLeaguePromotion);
        PlayerUtil.CurrentProfileBus.AddListener<TutorialStartedEvent>(OnTutorialStarted);
        PlayerUtil.CurrentProfileBus.AddListener<AdEventEvent>(OnAdEvent);
        PlayerUtil.CurrentProfileBus.AddListener<ChestAwardingEvent>(OnChestAwarding);
        PlayerUtil.CurrentProfileBus.AddListener<ServerRewardClaimCompleteEvent>(OnServerRewardsClaimed);
        PlayerUtil.CurrentProfileBus.AddListener<TutorialPhaseEvent>(OnTutorialPhase);
        PlayerUtil.CurrentProfileBus.AddListener<LevelUpEvent>(OnLevelUp);
    }

    private void OnLevelUp(LevelUpEvent e)
    {
        if (SuppressNotifications)
            return;
        // The level pair is put on LevelUpDialog's static queue; the sequence below shows the
        // dialog only while that queue is non-empty.
        LevelUpDialog.LevelEventQueue.Enqueue(new LevelUpDialog.LevelEvent()
        {
            FromLevel = e.OldLevel,
            ToLevel = e.NewLevel
        });
        global::App.Instance.SequenceRunner.QueueAppend<int, int>(OnLevelUp_Sequence, e.OldLevel, e.NewLevel);
    }

    private IEnumerator OnLevelUp_Sequence(int oldLevel, int newLevel)
    {
        
        if (LevelUpDialog.LevelEventQueue.Count > 0)
        {
            LevelUpDialog dialog = global::App.Instance.RootUI.AddDialogPrefab<LevelUpDialog>(Resources.Load<LevelUpDialog>("UIPrefabs/LevelUpAlert"));
            while (!dialog.IsClosed)
            {
                yield return null;
            }
        }
    }

    private void OnTutorialPhase(TutorialPhaseEvent e)
    {
        if (SuppressNotifications)
            return;

        // Tutorial phases raised while a game is active are dropped, not deferred.
        if (!global::App.Instance.IsGameActive)
        {
            global::App.Instance.TutorialSequenceRunner.QueueAppend<OnboardingFlowTemplate, TutorialPhaseTemplate, bool>(
                OnTutorialPhase_Sequence, e.OnboardingFlowTemplate, e.TutorialPhaseTemplate, e.Save);
        }
    }

    private IEnumerator OnTutorialPhase_Sequence(OnboardingFlowTemplate onboardingFlow, TutorialPhaseTemplate tutorialPhase, bool save)
    {
        // Ignore if we haven't finished cashing stuff 
        if(!PlayerPrefKeys.TutorialValueCached)
            yield break;
        
        
        // Wait for rewards to finish
        while (global::App.Instance.SequenceRunner.HasAnythingToDo())
        {
            yield return null;

        }
        
        
        Debug.LogFormat("Started OnTutorialPhase_Sequence For {0}", tutorialPhase.id);
        
        // A phase that names a UI state waits until the root UI reaches that state; None skips the
        // wait.
        if (tutorialPhase.requiredUIState != UIState.None)
        {
            while (global::App.Instance.RootUI.ActiveUIState != tutorialPhase.requiredUIState)
            {
                yield return null;
            }
        }

        
        // If the current dialog is mid-transition, the tutorial dialog is not added until the
        // transition ends.
        BaseDialog currentDialog = global::App.Instance.RootUI.Dialogs.CurrentDialog as BaseDialog;
        if (currentDialog != null)
        {
            while (currentDialog.IsTransitioning)
            {
                yield return null;
            }
        }
        
        TutorialPhaseDialog tutorialPhaseDialog = global::App.Instance.RootUI.AddDialogPrefab<TutorialPhaseDialog>(Resources.Load<TutorialPhaseDialog>(tutorialPhase.uiPrefab));
            
        tutorialPhaseDialog.Init(onboardingFlow, tutorialPhase, save);
        
        // Analytics receives the flow id, the phase's index in the flow's phase array and the
        // phase id.
        PangolinAnalytics.TrackTutorial(onboardingFlow.id, ArrayUtils.IndexOf<TutorialPhaseTemplate>(onboardingFlow.tutorialPhases, tutorialPhase), tutorialPhase.id);
        
        // The null test also ends the wait if the dialog has been destroyed, since Unity objects
        // compare equal to null once destroyed.
        while (tutorialPhaseDialog != null && !tutorialPhaseDialog.IsClosed)
        {
            yield return null;
        }
    }

    private void OnChestAwarding(ChestAwardingEvent e)
    {
        // Only Show The Rewards On the Main Menu Screen, and Only If They Have An Effect On the Player
        if (!SuppressNotifications && global::App.Instance.Profile.WouldHaveAnyEffect(e.Rewards) && !global::App.Instance.IsGameActive)
        {
            // The level is read when the event arrives and passed to the dialog, so a level change
            // before the dialog opens does not alter it. Rewards the player did not start
            // themselves are shown with a confirm button.
            int playerLevelAtTimeOfReward = PlayerUtil.Profile.Resources.Level;
            // Put it In Front Of All The Other Queued Up Sequences
            global::App.Instance.SequenceRunner.InsertAppend<ChestTemplate, Reward[], int, bool>(OpenChestRewardDialog_Sequence, e.ChestTemplate, e.Rewards, playerLevelAtTimeOfReward, !e.UserInitiated);
        } 
        else
        {
            // Logged whenever any of the three conditions fails, including rewards that would have
            // no effect on the profile.
            Logger.InfoCh("reward", "Suppressing chest awarding view because SuppressNotifications=",
                SuppressNotifications, "App.Instance.IsGameActive=", global::App.Instance.IsGameActive);
        }
    }

    private void OnAdEvent(AdEventEvent e)
    {
        if (SuppressNotifications)
            return;

        Logger.Log("VideoAds", "REWARD HANDLER OnAdEvent" + e.VideoEntry.Event);
        
        // Only show Ad Popup If its Special, On the Main Menu, Or an Interstitial Outside Of a Game
        bool showPopup = e.VideoEntry.Event == VideoEventType.Special || e.VideoEntry.Event == VideoEventType.OnMainMenu || (e.VideoEntry.Event == VideoEventType.Interstitial && !global::App.Instance.IsGameActive);
        if (showPopup)
        {
            Logger.Log("VideoAds", "REWARD HANDLER OnAdEvent" + e.VideoEvent.id);
            // Interstitials play the ad directly; other qualifying video events first show a
            // prompt dialog.
            if (e.VideoEvent.IsInterstitial)
            {
               	global::App.Instance.SequenceRunner.QueueAppend<VideoEntryTO, VideoEventTemplate>(OnInterstitialEvent_Sequence, e.VideoEntry, e.VideoEvent);
            }
            else
            {
                global::App.Instance.SequenceRunner.QueueAppend<VideoEntryTO, VideoEventTemplate>(OnVideoEvent_Sequence, e.VideoEntry, e.VideoEvent);
            }
        }
    }
    
    private IEnumerator OnInterstitialEvent_Sequence(VideoEntryTO entry, VideoEventTemplate template)
    {
        // Play Ad, and wait for it to finish
        UIAnimSequence sponsorAnim;
        // Returns whether an interstitial started and outputs its sponsor animation; when it
        // returns false the sequence ends without waiting.
        bool playing = global::App.Instance.Profile.Videos.WatchInterstitial(out sponsorAnim);
        
        // Track starting Interstial
        PangolinAnalytics.TrackAdStart(AdsType.Interstitial, template.EventDuration > 0 ? template.EventDuration : 0, template.Reward != null ? template.Reward.id : null);
        
        if (playing)
        {
            // Keeps waiting while the sponsor animation has not started or an interstitial ad is
            // still playing.
            while (!sponsorAnim.IsPlaying() || global::App.Instance.Ads.IsPlayingAd(AdsType.Interstitial))
            {
                yield return null;
            }
        }
    }

    private IEnumerator OnVideoEvent_Sequence(VideoEntryTO entry, VideoEventTemplate template)
    {
        VideoPromptDialog videoAdDialog = global::App.Instance.RootUI.AddDialogPrefab<VideoPromptDialog>(
                                              Resources.Load<VideoPromptDialog>("UIPrefabs/VideoAdPrompt"));
        videoAdDialog.Show(entry, template, null);
        while (!videoAdDialog.IsClosed)
        {
            yield return null;
        }
    }

    private void OnVehicleAvailable(VehicleAvailableEvent e)
    {
        if (SuppressNotifications)
            return;
        
        global::App.Instance.SequenceRunner.QueueAppend<VehicleTemplate>(OnVehicleAvailable_Sequence, e.VehicleTemplate);
    }

    private IEnumerator OnVehicleAvailable_Sequence(VehicleTemplate vehicle)
    {
        // The database holding the vehicle picks the dialog. A player vehicle gets the vehicle
        // alert. A transformation vehicle gets the transform alert, but only when the
        // Transformations flag is on. A vehicle in neither database shows nothing, and the
        // sequence ends at once.
        if (ArrayUtils.Contains<VehicleTemplate>(GameConfigHandler.Instance.Data.PlayerVehicleDatabase, vehicle))
        {
            VehicleUnlockedDialog dialog = global::App.Instance.RootUI.AddDialogPrefab<VehicleUnlockedDialog>(Resources.Load<VehicleUnlockedDialog>("UIPrefabs/VehicleAlert"));
            dialog.Set(vehicle);
            while (!dialog.IsClosed)
            {
                yield return null;
            }
        }
        else if (FeatureFlags.Transformations && ArrayUtils.Contains<VehicleTemplate>(GameConfigHandler.Instance.Data.TransformationVehicleDatabase, vehicle))
        {
            TransformUnlockedDialog dialog = global::App.Instance.RootUI.AddDialogPrefab<TransformUnlockedDialog>(Resources.Load<TransformUnlockedDialog>("UIPrefabs/TransformAlert"));
            dialog.Set(vehicle);
            while (!dialog.IsClosed)
            {
                yield return null;
            }
        }
    }

    private void OnTutorialStarted(TutorialStartedEvent e)
    {
        if (SuppressNotifications)
            return;
        
        global::App.Instance.SequenceRunner.QueueAppend<TutorialTemplate>(OnTutorialCommand_Sequence, e.TutorialTemplate);
    }

    private IEnumerator OnTutorialCommand_Sequence(TutorialTemplate template)
    {
        TutorialPromptDialog tutorialDialog = global::App.Instance.RootUI.AddDialogPrefab<TutorialPromptDialog>(Resources.Load<TutorialPromptDialog>("UIPrefabs/CharacterPrompt"));
        tutorialDialog.Show(template);
        while (!tutorialDialog.IsClosed)
        {
            yield return null;
        }
    }

    private void OnDroneUnlocked(DroneUnlockedEvent e)
    {
        if (SuppressNotifications)
            return;
        
        global::App.Instance.SequenceRunner.QueueAppend<DroneTemplate>(OnDroneUnlocked_Sequence, e.DroneTemplate);
    }

    private IEnumerator OnDroneUnlocked_Sequence(DroneTemplate drone)
    {
        DroneUnlockedDialog dialog = global::App.Instance.RootUI.AddDialogPrefab<DroneUnlockedDialog>(Resources.Load<DroneUnlockedDialog>("UIPrefabs/DroneAlert"));
        // Unlock and rank-up events share one prefab and differ by UnlockTypes; an unlock passes 0
        // stars.
        dialog.Set(drone, DroneUnlockedDialog.UnlockTypes.Unlocked, 0);
        while (!dialog.IsClosed)
        {
            yield return null;
        }
    }

    private void OnDroneRankedUp(DroneRankedUpEvent e)
    {
        if (SuppressNotifications)
            return;
        
        global::App.Instance.SequenceRunner.QueueAppend<DroneTemplate, int>(OnDroneRankedUp_Sequence, e.DroneTemplate, e.stars);
    }

    private IEnumerator OnDroneRankedUp_Sequence(DroneTemplate drone, int stars)
    {
        DroneUnlockedDialog dialog = global::App.Instance.RootUI.AddDialogPrefab<DroneUnlockedDialog>(Resources.Load<DroneUnlockedDialog>("UIPrefabs/DroneAlert"));
        dialog.Set(drone, DroneUnlockedDialog.UnlockTypes.RankedUp, stars);
        while (!dialog.IsClosed)
        {
            yield return null;
        }
    }

    private void OnLeaguePromotion(LeaguePromotionEvent e)
    {
        if (SuppressNotifications)
            return;
        
        App.Instance.Network.LeagueRoom.SetSeenLeagueScores(null); //Don't show league popup on the main menu if this view practically shows you the same business
        
        global::App.Instance.SequenceRunner.QueueAppend<int>(OnLeaguePromotion_Sequence, e.League);
    }

    private IEnumerator OnLeaguePromotion_Sequence(int toTier)
    {
        LeaguePromotionDialog promotionDialog = global::App.Instance.RootUI.AddDialogPrefab<LeaguePromotionDialog>(
                                                    Resources.Load<LeaguePromotionDialog>(
                                                        "UIPrefabs/LeaguePromotionAlert"));
        // The dialog receives the tier minus one; for example an event league of 3 reaches it as
        // 2.
        promotionDialog.Set(toTier - 1);
        while (!promotionDialog.IsClosed)
        {
            yield return null;
        }

        // After the promotion alert closes, the league view opens and plays its animations, so one
        // event shows two dialogs in turn.
        LeagueViewDialog leagueViewDialog =
            global::App.Instance.RootUI.AddDialogPrefab<LeagueViewDialog>(Resources.Load<LeagueViewDialog>("UIPrefabs/LeagueViewMenu"));
        leagueViewDialog.PlayAnims();
        while (!leagueViewDialog.IsClosed)
        {
            yield return null;
        }
    }
    
    private void OnServerRewardsClaimed(ServerRewardClaimCompleteEvent e)
    {
        // Send the prefabs
        if (global::App.Instance.Profile.WouldHaveAnyEffect(e.Rewards))
        {
            // Unlike the other handlers, this ignores SuppressNotifications and whether a game is
            // active; it checks only that the rewards have some effect.
            int playerLevelAtTimeOfReward = PlayerUtil.Profile.Resources.Level;
            // Put it In Front Of All The Other Queued Up Sequences
            global::App.Instance.SequenceRunner.InsertAppend<Reward[], int, bool>(OnServerRewardsClaimed_Sequence, e.Rewards, playerLevelAtTimeOfReward, !e.UserInitiated);
        }
    }

    private IEnumerator OnServerRewardsClaimed_Sequence(Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
    {
        // Server rewards reuse the chest dialog flow, using the chest configured globally for
        // server awards.
        ChestTemplate chest = GameConfigHandler.Instance.Data.GlobalConfig.ServerAwardedChestConfig;
        IEnumerator openChestSequence = OpenChestRewardDialog_Sequence(chest, rewards, playerLevelAtTimeOfReward, useConfirmButton);
        // Steps the inner coroutine by hand and re-yields each value, so it runs inside this
        // sequence instead of being scheduled separately.
        while (openChestSequence.MoveNext())
        {
            yield return openChestSequence.Current;
        }
    }

    public static IEnumerator OpenChestRewardDialog_Sequence(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
    {
        BaseDialog chestRewardDialog;
        // A chest with its own prefab path opens it as a CurrencyRewardDialog. Otherwise both
        // gacha chest types get the gacha dialog, and every other type gets the default currency
        // dialog.
        if (!string.IsNullOrEmpty(chest.prefab))
        {
            chestRewardDialog = OpenChestRewardDialog<CurrencyRewardDialog>(chest.prefab, chest, rewards, playerLevelAtTimeOfReward, useConfirmButton);
        }
        else if (chest.chestType == ChestType.Gacha_Box || chest.chestType == ChestType.Gacha_Any)
        {
            chestRewardDialog = OpenChestRewardDialog<GachaRewardDialog>("UIPrefabs/GatchaRewardDialog", chest, rewards, playerLevelAtTimeOfReward, useConfirmButton);
        }
        else
        {
            chestRewardDialog = OpenChestRewardDialog<CurrencyRewardDialog>("UIPrefabs/CurrencyRewardDialog", chest, rewards, playerLevelAtTimeOfReward, useConfirmButton);
        }
        while (!chestRewardDialog.IsClosed)
        {
            yield return null;
        }
        // Once the reward dialog closes, the dialog beneath it reapplies its UI state, if it is a
        // BaseDialog.
        if (global::App.Instance.RootUI.Dialogs.HasDialog)
        {
            var previousDialog = global::App.Instance.RootUI.Dialogs.CurrentDialog as BaseDialog;
            if (previousDialog != null)
            {
                previousDialog.SetUIState();
            }
        }
    }

    private static T OpenChestRewardDialog<T>(string resourcePath, ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton) where T : BaseDialog, IChestRewardDialog
    {
        // Placed on the root UI's transition layer through AddPrefabToLayer, not through
        // AddDialogPrefab as the other sequences do.
        T chestRewardDialog = global::App.Instance.RootUI.AddPrefabToLayer<T>(Resources.Load<T>(resourcePath), global::App.Instance.RootUI.TransitionLayer);
        chestRewardDialog.Show(chest, rewards, playerLevelAtTimeOfReward, useConfirmButton);
        return chestRewardDialog;
    }
}
