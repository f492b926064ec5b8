/*
 * Drives the main menu dialog: it sets the badges on the menu buttons, runs a polling loop that
 * shows or hides the video-ad notification, and opens the other dialogs when buttons are pressed.
 * The badge helpers call profile and garage unlock and upgrade operations with OpTypes.Fake and
 * count or test for OpResult.Success. Badges and the notification loop are refreshed in Start and
 * again on every SaveEvent from the current profile bus. The notification loop runs as a coroutine
 * on App rather than on this dialog, so OnDestroy has to stop it there and also remove the
 * SaveEvent listener.
 */
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using events = com.torvinex.pangolin.events;

public class MainMenu : BaseDialog
{
    public RoosterSymbol GarageRooster;
    public RoosterSymbol DronesRooster;
    public RoosterSymbol PickupsRooster;
    public RoosterSymbol MissionsRooster;
    public RoosterSymbol EventMissionsRooster;

    public List<StatEnabledSymbol> StatSymbols;
    public VideoNotification Notification;

    /// <summary>
    /// Handle from App.Instance.StartCoroutine, kept so OnDestroy can stop the loop on App, which
    /// hosts it.
    /// </summary>
    Coroutine CheckVideoCoroutine;
    /// <summary>
    /// Stops a second notification loop from starting. It is set at the top of the loop and cleared
    /// only when the loop ends after the dialog closes.
    /// </summary>
    bool CheckVideoNotificationsActive = false;

    /// <summary>
    /// Runs the same refresh that OnSave repeats, then subscribes so each later save runs it again.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        CheckRoosters();
        CheckVideoNotification();

        App.Instance.Profile.CheckTutorials();
        App.Instance.Profile.PostLoadProfileChecks();

        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<events.SaveEvent>(OnSave);
    }

    public override void Init(RootUI rootUI)
    {
        base.Init(rootUI);
        RootUI.AddPrefabToUnderlay(Resources.Load<GameObject>("UIPrefabs/Background"));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // With no App instance, both the unsubscribe and the coroutine stop are skipped.
        if (App.Instance != null)
        {
            App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<events.SaveEvent>(OnSave);
            App.Instance.StopCoroutine(CheckVideoCoroutine);
        }
    }

    /// <summary>
    /// Calling CheckVideoNotification here starts no second loop while the first is still running.
    /// </summary>
    void OnSave(events.SaveEvent save)
    {
        CheckRoosters();
        CheckVideoNotification();
        App.Instance.Profile.CheckTutorials();
        App.Instance.Profile.PostLoadProfileChecks();

        StatSymbols.ForEach(s => s.CheckTest());
    }

    /// <summary>
    /// Only the garage and mission badges carry a count; drones and pickups pass 0 and show a flag
    /// only. With 2 completed active missions and a completed event mission, Missions shows 2 and
    /// EventMissions shows 3.
    /// </summary>
    void CheckRoosters()
    {
        int count = HowManyGarageThingsCanIDo();

        GarageRooster.Setup(count > 0, count);
        DronesRooster.Setup(CanDoDroneThings(), 0);
        PickupsRooster.Setup(CanDoPickupThings(), 0);

        int count2;
        bool active = CanDoMissionThings(out count2, false);
        MissionsRooster.Setup(active, count2);

        active = CanDoMissionThings(out count2, true);
        EventMissionsRooster.Setup(active, count2);

        App.Instance.Profile.Shop.RefreshShop();
    }

    /// <summary>
    /// Acts only when this dialog is on top. On platforms other than Android and the editor, the
    /// Esc key does nothing here.
    /// </summary>
    public override void CloseFromEscKey()
    {
        if (App.Instance.RootUI.Dialogs.CurrentDialog == this)
        {
            if (Application.platform == RuntimePlatform.Android || Application.isEditor)
            {
                BasicDialog.Show(
                    App.Instance.CoroutineRunner,
                    Lang.Tran("quit-prompt", "Do you really want to exit the app?"),
                    false, 
                    "UIPrefabs/BasicDialog", 
                    new BasicDialog.Button[] {
                        new BasicDialog.Button() { Action = () => { Application.Quit(); }, Text = Lang.Tran("quit-confirm", "Yes, exit")},
                        new BasicDialog.Button() { IsClose = true, Text = Lang.Tran("quit-cancel", "No, stay") },
                    });
            }
        }
    }

    void CheckVideoNotification()
    {
        if(CheckVideoNotificationsActive == false)
        {
            // StartCoroutine runs the body synchronously up to its first yield, so the active flag
            // is already true when this returns.
            CheckVideoCoroutine = App.Instance.StartCoroutine(CheckVideoNotifications());
        }
    }

    /// <summary>
    /// The outer loop runs until the dialog closes. The inner loop polls once per frame while the
    /// profile has an active video entry. Entries of type OnRaceResults or without a timer are
    /// treated as no event. When the entry clears, the notification is hidden and the loop waits 5
    /// seconds before checking again.
    /// </summary>
    IEnumerator CheckVideoNotifications()
    {
        CheckVideoNotificationsActive = true;

        while(IsClosed == false)
        {
            App.Instance.Profile.Videos.CheckAllEventDurations();

            var activeEvent = App.Instance.Profile.Videos.ActiveVideoEntry;
            if(activeEvent != null && (activeEvent.Event == VideoEventType.OnRaceResults || activeEvent.HasTimer == false))
            {
                activeEvent = null;
            }
            Logger.LogCh("VideoAds", "ActiveEvent: "+(activeEvent != null ? activeEvent.ActiveEvent : "[null]"));

            // The template is looked up only for an event that passed the filter, and the inner
            // loop reads it only while activeEvent is non-null.
            var activeTemplate = activeEvent != null ? GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(activeEvent.ActiveEvent) : null;
            Notification.Set(activeEvent);

            while (App.Instance.Profile.Videos.ActiveVideoEntry != null)
            {
                // The comparison is by reference. A new entry object goes through the same filter
                // and lookup again.
                if(activeEvent != App.Instance.Profile.Videos.ActiveVideoEntry)
                {
                    activeEvent = App.Instance.Profile.Videos.ActiveVideoEntry;
                    if (activeEvent != null && (activeEvent.Event == VideoEventType.OnRaceResults || activeEvent.HasTimer == false))
                    {
                        activeEvent = null;
                    }

                    activeTemplate = activeEvent != null ? GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(activeEvent.ActiveEvent) : null;
                    Notification.Set(activeEvent);
                }

                if(activeEvent != null)
                {
                    bool active = true;

                    // The ad kind must match the template: an interstitial ad for interstitial
                    // templates, a rewarded video otherwise. Ad videos must also be in the Idle
                    // state.
                    active &= (activeTemplate.IsInterstitial == true && App.Instance.Ads.HasAdAvailable(AdsType.Interstitial) == true) ||
                              (activeTemplate.IsInterstitial == false && App.Instance.Ads.HasAdAvailable(AdsType.RewardedVideo) == true);

                    active &= App.Instance.Profile.Videos.VideoState == PlayerAds.VideoStates.Idle;

                    if(activeEvent.HasTimer)
                    {
                        // A null remaining time clears the local event, so SetActive is skipped
                        // this frame, and the profile's event durations are checked again.
                        var remaining = Notification.GetTimeRemaining();
                        if(remaining != null)
                        {
                            Notification.SetTimer(remaining);
                        }
                        else
                        {
                            activeEvent = null;
                            App.Instance.Profile.Videos.CheckAllEventDurations();
                        }
                    }
                    
                    if(activeEvent != null)
                    {
                        Notification.SetActive(active);
                    }
                }
                // One check per frame.
                yield return null;
            }

            Notification.SetActive(false);
            yield return new WaitForSeconds(5);
        }

        // Reached only after IsClosed, so a later CheckVideoNotification call can start a fresh
        // loop.
        CheckVideoNotificationsActive = false;
    }

    /// <summary>
    /// Counts completed entries among the active missions, and adds the event mission if it is
    /// requested and complete. Returns whether the count is above zero.
    /// </summary>
    bool CanDoMissionThings(out int count, bool includeEventMission)
    {
        var pp = App.Instance.Profile;

        count = 0;

        foreach (var v in pp.Missions.ActiveMissions)
        {
            if (v.Entry.Complete)
            {
                count++;
            }
        }

        if (includeEventMission && pp.Events.ActiveMission != null && pp.Events.ActiveMission.Entry.Complete)
        {
            count++;
        }

        return count > 0;
    }
    /// <summary>
    /// Returns true at the first Pickups-category option of the player upgrade set whose unlock or
    /// upgrade succeeds under OpTypes.Fake. Returns false if none succeeds or the set has no such
    /// option.
    /// </summary>
    bool CanDoPickupThings()
    {
        var pp = App.Instance.Profile;
        var ug = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;
        foreach (var uo in ug.upgradeOptions)
        {
            if (uo.upgradeCategory != UpgradeCategoryType.Pickups)
            {
                continue;
            }

            if (pp.UnlockUpgrade(ug, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
            {
                return true;
            }
            if (pp.Upgrade(ug, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Checks each drone template's own upgrade options first, then the Drones-category options of
    /// the player upgrade set. Returns true at the first success.
    /// </summary>
    bool CanDoDroneThings()
    {
        var pp = App.Instance.Profile;
        var pg = pp.Garage;
        foreach (var droneTemplate in GameConfigHandler.Instance.Data.DroneDatabase)
        {
            foreach (var uo in droneTemplate.upgradeOptions)
            {
                if (pg.UnlockDroneUpgrade(droneTemplate, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
                {
                    return true;
                }
                if (pg.UpgradeDrone(droneTemplate, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
                {
                    return true;
                }
            }
        }
        var ugDrones = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;
        foreach (var uo in ugDrones.upgradeOptions)
        {
            if (uo.upgradeCategory != UpgradeCategoryType.Drones)
            {
                continue;
            }

            if (pp.UnlockUpgrade(ugDrones, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
            {
                return true;
            }
            if (pp.Upgrade(ugDrones, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each vehicle whose unlock succeeds adds 1. For the current vehicle only, each option can add
    /// up to 2, one for unlock and one for upgrade. Unseen skins are added at the end. Example: 1
    /// unlockable vehicle, 2 successful upgrades on the current vehicle and 4 unseen skins give 7.
    /// </summary>
    int HowManyGarageThingsCanIDo()
    {
        var pg = App.Instance.Profile.Garage;

        int ct = 0;

        foreach (var vehicleTemplate in GameConfigHandler.Instance.Data.PlayerVehicleDatabase)
        {
            if (pg.UnlockVehicle(vehicleTemplate, OpTypes.Fake) == OpResult.Success)
            {
                ct++;
            }

            if (pg.CurrentVehicle != null && pg.CurrentVehicle.Template == vehicleTemplate.id)
            {
                foreach (var uo in vehicleTemplate.upgradeOptions)
                {
                    if (pg.UnlockVehicleUpgrade(vehicleTemplate, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
                    {
                        ct++;
                    }
                    if (pg.UpgradeVehicle(vehicleTemplate, uo.upgradeType, OpTypes.Fake) == OpResult.Success)
                    {
                        ct++;
                    }
                }
            }
        }

        ct += App.Instance.Profile.Skins.UnseenSkins.Count();

        return ct;
    }

    void OnVehicleSelected(VehicleProfileTO vehicle)
    {
    }

    public void OnPlayButtonPressed()
    {
        App.Instance.StartNewGame(null);
    }

    public void OnGarageButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/GarageMenu"));
    }

    public void OnDronesButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/DroneMenu"));
    }

    public void OnPickupsButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/PickupMenu"));
    }

    public void OnOptionsButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/OptionsMenu"));
    }

    public void OnMissionsButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/MissionsMenu"));
    }

    public void OnLeagueRoomInfoButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/LeagueViewMenu"));
    }

    public void OnAllianceButtonPressed()
    {
        // The prefab depends on whether the profile already has an alliance.
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>(App.Instance.Profile.Alliance.MyAlliance != null ? "UIPrefabs/Alliance/InAllianceDialog" : "UIPrefabs/Alliance/NotInAllianceDialog"));
    }

    public void OnShopButtonPressed()
    {
        App.Instance.OpenShopMenu("shop_button");
    }
}
