/*
 * Drives the in-race HUD in the Playing state. Init subscribes to rival tracking, spawn,
 * transformation, dodge and zone events, all removed again in OnDestroy. Rival changes choose
 * between the boss and regular rival cards, and spawn and transformation events swap what the
 * health bar reads. Update rewrites the cash, multiplier and event labels only when their cached
 * previous value changes. It also pushes the player and target scores to the leaderboard cards
 * each frame and fades a pause overlay from Time.timeScale.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using com.torvinex.utils;

using pangolin.Utility;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class PlayingHUD : BaseHUD
{
    public LeaderboardPlayer Player;
    public LeaderboardPlayer Rival;
    public LeaderboardPlayer Boss;

    public GameObject HighScoreAchievedRoot;
    public ValueBar HealthBar;
    public Text TransformTimer;
    public Text HighScoreAchievedLabel;
    public Text CashLabel;
    public Text MultiplierLabel;
    public Text PickupCurrencyLabel;
    public Text PointsLabel;
    public Image EnemyImage;

    public PooledUIAnimSequence DodgeAlert;

    public Color PickupCurrencyTrackerColor = Color.green;
    public CanvasGroup PauseOverlayGroup;

    public MissionDisplaySymbol MissionDisplaySymbol;
    public GameObject EventItem;

    /// <summary>
    /// These starting values differ from the first real reading, so the cash and event labels are
    /// written on the first frame.
    /// </summary>
    private int PrevSoftCurrency1 = int.MinValue;
    private float PrevScoreModifier;
    private long PrevEventStat = long.MinValue;

    private PlayerMissions.MissionEntry activeEventMission;

    /// <summary>
    /// IsTargetBoss is only set by OnRivalChanged, so until the first rival change the regular
    /// Rival card is the target.
    /// </summary>
    public LeaderboardPlayer ActiveTarget { get { return IsTargetBoss ? Boss : Rival; } }

    public bool IsTargetBoss { get; private set; }

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Playing;
    }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.RivalTracking.PlayerChanged.AddListener(OnPlayerChanged);
        GameSession.RivalTracking.RivalChanged.AddListener(OnRivalChanged);
        GameSession.OnPlayerSpawned.AddListener(onPlayerSpawned);
        GameSession.OnTransformationSpawned.AddListener(onTransformationSpawned);
        GameSession.OnPlayerDodged.AddListener(onPlayerDodged);
        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(onZoneChanged);

        activeEventMission = GameSession.Player.Missions.GetActiveEventMission();
        EventItem.SetActive(activeEventMission != null && !activeEventMission.Entry.Complete);
    }

    protected override void OnDestroy()
    {
        GameSession.RivalTracking.PlayerChanged.RemoveListener(OnPlayerChanged);
        GameSession.RivalTracking.RivalChanged.RemoveListener(OnRivalChanged);
        GameSession.OnPlayerSpawned.RemoveListener(onPlayerSpawned);
        GameSession.OnTransformationSpawned.RemoveListener(onTransformationSpawned);
        GameSession.OnPlayerDodged.RemoveListener(onPlayerDodged);
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(onZoneChanged);
    }

    private void onPlayerDodged(IDodgeable dodged, GameSessionModel.DodgeTracker tracker)
    {
        // Alerts appear only for dodges whose stat a mission tracks.
        if (!GameSession.Player.Missions.IsStatTracked(tracker.DodgedStat))
        {
            return;
        }

        if (Pool != null)
        {
            var pooled = Pool.TryGet(DodgeAlert.gameObject, null);
            if (pooled != null)
            {
                var anim = pooled.transform as RectTransform;
                if (anim != null)
                {
                    // The alert is parented without keeping its world position. It is then placed
                    // at the screen anchor of the dodge's world position as seen by the main
                    // camera.
                    anim.SetParent(transform, false);
                    anim.localScale = Vector3.one;
                    anim.anchoredPosition = RootUI.WorldToScreenAnchor(tracker.Position, Camera.main);
                }
            }
        }
    }

    private void onZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify)
    {
        if (zone != null && notify == WorldBuilderStrategy.ZoneNotifyTypes.GameSpeed)
        {
            // Floors the vehicle level plus the traveller offset, so level 3 and 1.5 give 4. The
            // flagship enemy of that level fills the label and image.
            int zoneTravellerInt = Mathf.FloorToInt(GameSession.ActiveVehicle.Template.level + GameSession.NextZoneTraveller);
            var normal = ArrayUtils.Find(GameSession.ActiveZoneFauna.Enemies, (s) => s.level == zoneTravellerInt && s.tierFlagship);
            if (normal != null)
            {
                // Points are scaled by the current score modifier before shortening, e.g. 1000 ×
                // 1.5 = 1500.
                PointsLabel.text = ScoreTracker.GetCommaShortenedScore((long)(normal.pointsValue * GameSession.PlayerVehicle.Buffs.ScoreModifier));
                EnemyImage.sprite = ResourceCache.Load<SpriteRenderer>(normal.prefab).sprite;
            }
        }
    }

    private void OnRivalChanged(RivalTracker tracker, bool newHighscore)
    {
        // A rival is treated as the boss only when Clide equals "BOSS". The matching card's popper
        // is shown and the other is hidden.
        IsTargetBoss = tracker.CurrentRival.Clide == "BOSS";
        Boss.Popper.gameObject.SetActive(IsTargetBoss);
        Rival.Popper.gameObject.SetActive(!IsTargetBoss);
        ActiveTarget.Set(tracker.CurrentRival, tracker.RivalScore, force: true);
        // SetActive is only called when the flag actually changes.
        if (HighScoreAchievedRoot.gameObject.activeSelf != newHighscore)
        {
            HighScoreAchievedRoot.gameObject.SetActive(newHighscore);
        }
    }

    private void OnPlayerChanged(RivalTracker tracker)
    {
        Player.Set(tracker.PlayerLeagueEntry, tracker.PlayerScore, force: true);
    }

    public override void OnActivated()
    {
        RivalTracker rivalTracker = GameSession.RivalTracking;

        // The player's card starts from 0; Update feeds the live score from the next frame.
        Player.Set(rivalTracker.PlayerLeagueEntry, 0, force: true);
        ActiveTarget.Set(rivalTracker.CurrentRival, rivalTracker.RivalScore, force: true);
        HighScoreAchievedRoot.gameObject.SetActive(false);
        Boss.Popper.gameObject.SetActive(IsTargetBoss);
        Rival.Popper.gameObject.SetActive(!IsTargetBoss);

        onPlayerSpawned(GameSession.PlayerVehicle);
        onZoneChanged(GameSession.ActiveZoneTemplate, WorldBuilderStrategy.ZoneNotifyTypes.Difficulty);
    }

    private void onTransformationSpawned(VehicleModel transformation)
    {
        // Permanent transformations show health; others show the ratio of Duration to the template
        // duration, so 3 of 10 gives 0.3. The bar itself is hidden and the timer text is shown
        // instead.
        HealthBar.SetValueGetter(() =>
        {
            if (transformation.Template.permanent)
            {
                return transformation.Health.HealthPercentage;
            }
            else
            {
                return transformation.Duration / transformation.Template.duration;
            }
        });
        HealthBar.SetGradientSetter(() => { return 0; });
        HealthBar.gameObject.SetActive(false);
        TransformTimer.gameObject.SetActive(true);
    }

    private void onPlayerSpawned(VehicleModel vehicle)
    {
        HealthBar.SetValueGetter(() =>
        {
            // While any shield remains, the shield percentage is shown with gradient index 1.
            // Otherwise health is shown with index 0.
            return vehicle.Health.ShieldPercentage > 0f ? vehicle.Health.ShieldPercentage : vehicle.Health.HealthPercentage;
        });
        HealthBar.SetGradientSetter(() => { return vehicle.Health.ShieldPercentage > 0f ? 1 : 0; });
        HealthBar.gameObject.SetActive(true);
        TransformTimer.gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        if (GameSession.TransformationVehicle != null)
        {
            TransformTimer.text = string.Format("{0:0.00}s", GameSession.TransformationVehicle.Duration);
        }

        var softCurrency1 = GameSession.SessionResources.Get(ResourceType.SoftCurrency1);
        // The label is rewritten only when the value differs from the last frame's.
        if (softCurrency1 != PrevSoftCurrency1)
        {
            CashLabel.text = string.Format("{0}", softCurrency1);
            PrevSoftCurrency1 = softCurrency1;
        }

        var scoreModifier = GameSession.PlayerVehicle.Buffs.ScoreModifier;
        if (scoreModifier != PrevScoreModifier)
        {
            MultiplierLabel.text = string.Format("{0:0.0}", scoreModifier);
            PrevScoreModifier = scoreModifier;
        }

        // Runs only while the label is active and an event mission exists. The change check uses
        // the race-scoped stat, but the text shows the entry's progress since Start against the
        // template amount.
        if(PickupCurrencyLabel.IsActive() && activeEventMission != null)
        {
            var eventStat = GameSession.Player.Stats.Get(activeEventMission.Template.Stat, StatScopeType.Race);
            if (eventStat != PrevEventStat)
            {
                PickupCurrencyLabel.text = string.Format(Lang.Tran("mission-progress-of-total", "<color=#{0}>{1}</color>/{2}"), 
                        PickupCurrencyTrackerColor.GetHexFromColor(), 
                        activeEventMission.Template.GetAmountAsText(activeEventMission.Entry.Current - activeEventMission.Entry.Start), 
                        activeEventMission.Template.GetAmountAsText());
                PrevEventStat = eventStat;
            }
        }
        
        RivalTracker rivalTracker = GameSession.RivalTracking;
        Player.Set(rivalTracker.PlayerLeagueEntry, rivalTracker.PlayerScore, force: false);

        // Shows the gap whenever rivals remain or the target is someone else; for example, a rival
        // at 1000 and a player at 600 give 400. When the player's own entry is the target and no
        // rivals remain, the rival score is shown as it is.
        if (rivalTracker.RivalsAvailable || rivalTracker.CurrentRival != rivalTracker.PlayerLeagueEntry)
        {
            ActiveTarget.Set(rivalTracker.CurrentRival, rivalTracker.RivalScore - rivalTracker.PlayerScore, force: false);
        }
        else
        {
            ActiveTarget.Set(rivalTracker.CurrentRival, rivalTracker.RivalScore, force: false);
        }

        PlayerInputController inputController = GameSession.InputController as PlayerInputController;
        // Mission progress is refreshed only while the input state is Up.
        if (inputController != null && inputController.InputState == PlayerInputController.InputStates.Up && this.MissionDisplaySymbol != null)
        {
            this.MissionDisplaySymbol.MissionObject.RefreshProgress();
        }

        // A full time scale gives a transparent overlay and a stopped one gives an opaque overlay;
        // a scale of 0.25 gives an alpha of 0.75.
        PauseOverlayGroup.alpha = 1f - Time.timeScale;
    }
}
