/*
 * Shows a vehicle model in the scene. MakeView takes a pooled instance and adds weapon and armor
 * views. Init scales the sprite and subscribes to the model's health, buff, shield, active and
 * game-state events. It also sets up the world-space health bar and score popup, the destruction
 * overlays and the shield. Tick follows the runner's position, tilts with lateral speed, rescales
 * the damage collider and ticks the weapons. OnPoolSleep undoes the Init subscriptions and
 * releases child pooled objects, and only then clears Model, so the two must stay paired.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.torvinex.utils;
using com.torvinex.unityui;
using com.torvinex.pangolin.config;

public class VehicleView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public Transform WeaponMountSprite;

    
    [SerializeField]
    private Color FlashColor = Color.red;

    [SerializeField]
    bool IsBoss;

    [SerializeField]
    bool FlashOnHit = false;

	public VehicleModel Model { get; private set; }

	public GameObjectPool Pool { get; private set; }
    public PooledGameObject PooledObject { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

    /// <summary>
    /// Holds one effect instance per buff template. Entries are released when the buff is
    /// deactivated or the vehicle dies.
    /// </summary>
    private Dictionary<BuffTemplate, PooledGameObject> BuffEffectsCache = new Dictionary<BuffTemplate, PooledGameObject>();

	private List<WeaponView> Weapons = new List<WeaponView>();

    private ProgressBar HealthProgress;

    private SAUIWorldTracker HealthBarWorldTracker;

	public ArmorView ArmorView { get; private set; }

	/// <summary>
	/// These instances match Model.Template.destruction.destructionLevels by position.
	/// OnHealthChanged indexes both with the same i.
	/// </summary>
	public List<GameObject> DestructionLevels = new List<GameObject>();

    [SerializeField]
    private UnityEngine.BoxCollider2D DamageCollider;

    private Text ScoreText;
    private WorldTrackingUI ScoreWorldTracker;

    /// <summary>
    /// TargetLateralAngle is the current smoothed tilt in degrees, and LateralAngleBlend is the
    /// velocity that SmoothDamp carries between ticks.
    /// </summary>
    private float TargetLateralAngle;
    private float LateralAngleBlend;
    [SerializeField]
    private bool ShowLateralMovement = true;

    /// <summary>
    /// The prefab's damage-collider size is the base that Tick multiplies by the collision buff.
    /// </summary>
    private Vector2 ColliderScale;

    [SerializeField]
    private SpriteRenderer LeagueDecal;

    /// <summary>
    /// The base font size is stored once, so the critical enlargement in OnDeath never compounds
    /// across reuses.
    /// </summary>
    private float ScoreFontSize;

    private PooledGameObject ShieldInstance;

    public static VehicleView MakeView(VehicleModel model, GameObject parent, GameObjectPool pool)
    {
        string prefabPath = model.Template.prefab;
        // An event override replaces the template prefab path with one taken from the profile's
        // events.
        if (model.Template.eventPrefabOverride != EventPrefabOverrideType.None)
        {
            prefabPath = App.Instance.Profile.Events.GetEventPrefabPath(model.Template.eventPrefabOverride);
        }
        var prefab = ResourceCache.Load<VehicleView>(prefabPath);
        if (prefab == null)
        {
            Debug.LogError("FAILED to load " + model.Template.prefab);
            return null;
        }
        var instance = pool.TryGet(prefab.gameObject, null);
		instance.transform.SetParent(parent.transform, false);
		var view = instance.gameObject.GetComponent<VehicleView>();

		view.Init(model, pool);
        // This reads from the prefab, not the instance, because a reused instance still has the
        // collider size that Tick scaled.
        view.ColliderScale = prefab.DamageCollider.size;

		// Mount values from the template are divided by 100 to get local units.
		if (view.WeaponMountSprite != null && model.Template.weaponSystem != null)
		{
			// Set Spawn Position
			view.WeaponMountSprite.localPosition = new Vector3( model.Template.weaponSystem.MountPosition, model.Template.weaponSystem.MountDistance) / 100f;
		}

		// Init Weapons
		if (model.Template.weaponSystem != null)
		{
			for (int i = 0, count = model.Template.weaponSystem.weaponHardpoints.Length; i < count; i++)
			{
                // Check that the player has this weapon upgrade hardpoint unlocked
                if (model.IsPlayer && !model.IsTransformation && !model.IsUpgradeUnlocked(model.Template.weaponSystem.weaponHardpoints[i].upgradeRef))
				{
					continue;
				}

                // The weapon is chosen by hardpoint index and upgrade level. A null template or
                // null view leaves that hardpoint empty.
                int level = model.GetUpgradeLevel(model.Template.weaponSystem.weaponHardpoints[i].upgradeRef);
                var weaponTemplate = model.Weapons.GetWeapon(i, level);
				if (weaponTemplate != null)
				{
					var weaponView = WeaponView.MakeView(model.Weapons, model.Template.weaponSystem.weaponHardpoints[i], weaponTemplate, instance.gameObject, pool);
                    if (weaponView != null)
                    {
                        view.Weapons.Add(weaponView);
                    }
				}
			}
		}

		if (!String.IsNullOrEmpty(model.Template.armorPrefab))
		{
			// global:: is needed because this class's ArmorView property hides the type of the
			// same name.
			view.ArmorView = global::ArmorView.MakeView(model, view.gameObject, pool);
		}

		return view;
	}

    public virtual void Init(VehicleModel model, GameObjectPool pool)
	{
		Model = model;
		Pool = pool;
        Sprite = GetComponent<SpriteRenderer>();

        // Scale the vehicle
        float vehicleScale = ViewManager.CalculateWorldScale(Model.Template.worldSize, Sprite.sprite.bounds.size.y);
        transform.localScale = new Vector3(vehicleScale, vehicleScale, 1.0f);

        // Setup listeners for health and buffs
        Model.Buffs.OnBuffActivatedEvent.AddListener(BuffActivated);
        Model.Buffs.OnBuffDeactivatedEvent.AddListener(BuffDeactivated);
        Model.Health.OnHealthChanged.AddListener(OnHealthChanged);
        Model.Health.OnDeath.AddListener(OnDeath);
		Model.Health.OnShieldActivated.AddListener(OnShieldActivated);
		Model.Health.OnShieldDepleted.AddListener(OnShieldDepleted);
        Model.OnActiveChanged.AddListener(OnActiveChanged);
        Model.GameSession.OnStateChanged.AddListener(OnStateChanged);

        // Init UI
        InitTrackers();

        // Init destruction levels
        InitDestruction();

		// Shield
		if( !string.IsNullOrEmpty(Model.Template.shieldPrefab) )
		{
			var prefab = ResourceCache.Load<GameObject>( Model.Template.shieldPrefab );
			if (prefab != null)
			{
				// The shield sits half a world size above the vehicle and stays hidden until
				// OnShieldActivated.
				ShieldInstance = Pool.TryGet(prefab, transform);
				ShieldInstance.transform.position = transform.position + new Vector3(0, Model.Template.worldSize * 0.5f, 0);
				ShieldInstance.transform.localScale = prefab.transform.localScale;
				ShieldInstance.gameObject.SetActive(false);
			}
		}

        VehicleSpriteUtil.SetupColours(Sprite, Model.Template, Model.Definition.CurrentSkin, Model.Definition.CurrentLivery);

        // The object starts visible only if the model is active, and OnActiveChanged keeps it in
        // step after that.
        gameObject.SetActive(Model.IsActive);

        if (!string.IsNullOrEmpty(Model.Template.SFXLoop))
        {
            App.Instance.Sound.Play(Model.Template.SFXLoop);
        }

        // Setup the player league decals
        if (LeagueDecal != null)
        {
            // The decal shows the gang icon of the league room for the profile's current tier.
            var leagueTemplate = GameConfigHandler.Instance.GetLeagueRoom(App.Instance.Profile.LeagueTier);
            LeagueDecal.sprite = ResourceCache.Load<Sprite>(leagueTemplate.GangIcon);
        }
    }

    private void OnStateChanged(GameSessionModel.GameState state)
    {
        // When the stage is complete, the player vehicle stops lateral tilting so Tick can't
        // overwrite the tween. It then rolls to -50 degrees over 1.15 s after a 0.4 s delay.
        if (Model.IsPlayer && state == GameSessionModel.GameState.StageComplete)
        {
            ShowLateralMovement = false;
            transform.DORotate(new Vector3(0, 0, -50), 1.15f).SetDelay(0.4f).SetEase(Ease.InOutQuad);
        }
    }

    private void OnActiveChanged(bool active)
    {
        gameObject.SetActive(active);
    }

    private void InitDestruction()
    {
        // On reuse, the overlays from the previous template are destroyed, so the list always
        // matches the current template's levels.
        if (DestructionLevels.Count > 0)
        {
            for( int i = 0; i < DestructionLevels.Count; i++)
            {
                GameObject.DestroyObject(DestructionLevels[i]);
            }
            DestructionLevels.Clear();
        }

        if (Model.Template.destruction != null)
        {
            foreach (var destruction in Model.Template.destruction.destructionLevels)
            {
                // Overlays are made with Instantiate rather than the pool, and stay hidden until
                // health falls into their band.
                var prefab = UnityEngine.Object.Instantiate(ResourceCache.Load<GameObject>(destruction.prefab));
                prefab.transform.SetParent(transform, false);
                prefab.SetActive(false);
                DestructionLevels.Add(prefab);
            }
        }
    }

    private void InitTrackers()
    {
        // Health if needed
        if (HealthBarWorldTracker == null && !Model.IsPlayer)
        {
            // Template
            var healthBarTemplate = ResourceCache.Load<SAUIWorldTracker>(IsBoss ? "UIPrefabs/HealthBarPrefabBoss" : "UIPrefabs/HealthBarPrefab");

            // Add to root UI
            HealthBarWorldTracker = App.Instance.RootUI.AddPrefabToUnderlay<SAUIWorldTracker>(healthBarTemplate);

            // Add to vehicle
            HealthBarWorldTracker.Track(transform, Vector2.zero, Vector3.zero);

            HealthProgress = HealthBarWorldTracker.GetComponentInChildren<ProgressBar>();
        }
        if (HealthBarWorldTracker != null)
        {
            HealthBarWorldTracker.gameObject.SetActive(false);
        }

        // The score popup is made only once the session has an active vehicle. It is then tracked
        // again on each Init and stays hidden until death.
        if (Model.GameSession.ActiveVehicle != null)
        {
            if (ScoreWorldTracker == null)
            {
                // Template
                var scoreWorldTrackerTemplate = ResourceCache.Load<WorldTrackingUI>("UIPrefabs/ScorePrefab");
                // Add to root UI
                ScoreWorldTracker = App.Instance.RootUI.AddPrefabToUnderlay<WorldTrackingUI>(scoreWorldTrackerTemplate);
                ScoreText = ScoreWorldTracker.GetComponentInChildren<Text>();
                ScoreFontSize = ScoreText.fontSize;
            }
            ScoreWorldTracker.Track(transform, Vector2.zero, Vector3.zero);
            ScoreWorldTracker.gameObject.SetActive(false);
        }
    }

    #region Callbacks

    private void OnDeath(string damageSource)
    {
        // The score is pointsValue times the active vehicle's score modifier, truncated. For
        // example, 150 × 1.5 gives 225.
        long scoreValue = (long)(Model.Template.pointsValue * Model.GameSession.ActiveVehicle.Buffs.ScoreModifier);
        if (ScoreText != null && scoreValue > 0)
        {
            ScoreWorldTracker.gameObject.SetActive(true);
            bool isCritical = Model.GameSession.ActiveVehicle.Buffs.Critical;
            // A critical kill shows the score in light blue at 1.35 times the base size, so a base
            // of 20 becomes 27.
            ScoreText.color = isCritical ? new Color32(76, 202, 255, 255) : new Color32(255, 255, 255, 255);
            ScoreText.fontSize = isCritical ? Mathf.RoundToInt(ScoreFontSize * 1.35f) : Mathf.RoundToInt(ScoreFontSize);
            ScoreText.text = String.Format("+{0}", ScoreTracker.GetCommaShortenedScore(scoreValue, false));
            ScoreWorldTracker.LoseTracking();
        }

        // Release all buff effects on the model (has most likely died in a collision)
        foreach (var kvp in BuffEffectsCache)
        {
            if (kvp.Value != null)
            {
                kvp.Value.Release();
            }
        }
        BuffEffectsCache.Clear();
    }

    private void OnHealthChanged(float newHealth, float change)
    {
        if (change > 0 && FlashOnHit)
        {
			Sprite.color = Color.white;
			// With From(), the sprite jumps to FlashColor and eases back to the white set just
			// above over 0.15 s.
			Sprite.DOColor(FlashColor, 0.15f).SetEase(Ease.InOutQuad).From();
        }

        // Show healthbar if damaged
        if (Model.Health.HealthPercentage < 1.0f && HealthBarWorldTracker != null)
        {
            HealthBarWorldTracker.gameObject.SetActive(true);
            HealthBarWorldTracker.UpdateTracking();
            HealthProgress.Value = Model.Health.HealthPercentage;
        }

		// Determine destruction if needed
		if( Model.Template.destruction != null )
		{
			for(int i = 0; i < Model.Template.destruction.destructionLevels.Length; i++ )
			{
				float health = Model.Health.HealthPercentage;
				DestructionItem destruction = Model.Template.destruction.destructionLevels[i];
				// A level is visible when health is above its minimum and at or below its maximum.
				// At 0.4, a band of (0.25, 0.5] is shown and the rest are hidden.
				bool isVisible = health > destruction.minHealthThreshold && health <= destruction.maxHealthThreshold;
				DestructionLevels[i].SetActive( isVisible );
			}
		}
    }

    private void BuffActivated(BuffTemplate buff)
    {
        // Only single use buffs may show their effect again while one is cached
        if (buff.lifeTimeType != BuffLifetimeType.SingleUse && BuffEffectsCache.ContainsKey(buff))
        {
            return;
        }

        if (!string.IsNullOrEmpty(buff.effect))
        {
            var prefab = ResourceCache.Load<GameObject>(buff.effect);
            if (prefab == null)
            {
                return;
            }

            var instance = Pool.TryGet(prefab, transform);
            if (instance == null)
            {
                return;
            }

            instance.transform.localScale = prefab.transform.localScale;
            instance.transform.localPosition = new Vector3(0, this.Model.Template.worldSize * 0.005f, 0);
			
			// The effect is cached only after it has loaded and been placed, so failed loads leave
			// no entry.
			BuffEffectsCache[buff] = instance;
        }
    }

    private void BuffDeactivated(BuffTemplate buff)
    {
        if (!BuffEffectsCache.ContainsKey(buff))
        {
            return;
        }

        // While more than one stack of the buff remains, its effect stays visible.
        if (Model.Buffs.GetStackCount(buff) > 1)
        {
            return;
        }

		var cached = BuffEffectsCache[buff];
		cached.Release();
        BuffEffectsCache.Remove(buff);
    }

    #endregion

    #region ITickable

    public void Tick(float deltaTime)
	{
        // Comparing this to null catches a destroyed Unity object, and the Model check skips views
        // the pool has already cleared.
        if (this == null || this.transform == null || Model == null || Model.Runner == null)
            return;

		// Runner.Position gives the x coordinate and Runner.Distance gives the y coordinate.
		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0f);

        if (ShowLateralMovement)
        {
			// Lateral speed is divided by 15, clamped to ±1 and multiplied by 5, giving at most ±5
			// degrees. A speed of 7.5 aims for 2.5°, reached with a 0.05 s smooth time.
			TargetLateralAngle = Mathf.SmoothDamp( TargetLateralAngle, Mathf.Clamp(Model.Runner.LateralSpeed / 15.0f, -1.0f, 1.0f) * 5f, ref LateralAngleBlend, 0.05f);
			transform.rotation = Quaternion.Euler(0, 0, TargetLateralAngle);
		}

		// Adjust collider size based on size buff modifier
		if (DamageCollider != null && Model.Buffs != null)
		{
			// Example: a base size of (1, 2) with a modifier of 0.5 gives a collider of (0.5, 1).
			DamageCollider.size = ColliderScale * Model.Buffs.CollisionScaleModifier;
		}
		
		// Tick weapons
        if (Weapons != null)
        {
            for (int i = 0; i < Weapons.Count; i++)
            {
                if (Weapons[i] == null)
                    continue;
                Weapons[i].Tick(deltaTime);
            }
        }
	}

	#endregion

    public void Explode()
    {
        if (string.IsNullOrEmpty(Model.Template.explosionPrefab))
        {
            return;
        }

        var explosionPrefab = ResourceCache.Load<GameObject>(Model.Template.explosionPrefab);
        if (explosionPrefab == null)
        {
            Debug.LogError("FAILED to load explosion " + Model.Template.explosionPrefab);
            return;
        }

        // The explosion has no parent and is placed once at the vehicle's position, so it stays
        // put if the vehicle moves.
        var instance = Pool.TryGet(explosionPrefab, null);
        instance.transform.position = transform.position;
        if (!string.IsNullOrEmpty(Model.Template.explosionSfx))
        {
            App.Instance.Sound.Play(Model.Template.explosionSfx);
        }
    }

    #region IPoolableGameObject

    public void OnPoolAwake()
	{
        if (PooledObject == null)
            PooledObject = GetComponent<PooledGameObject>();
	}

	public void OnPoolSleep()
	{
        // Weapon views are released back to the pool and the list is cleared, so the next MakeView
        // starts with no weapons.
        foreach (var weaponView in Weapons)
        {
            weaponView.PooledObject.Release();
        }

        Weapons.Clear();

        // The health bar is only hidden, not destroyed, because InitTrackers reuses it when this
        // view is pooled again.
        if (HealthBarWorldTracker != null)
        {
            HealthBarWorldTracker.gameObject.SetActive(false);
        }
		
        if (!string.IsNullOrEmpty(Model.Template.SFXLoop))
        {
            App.Instance.Sound.Stop(Model.Template.SFXLoop);
        }
        
        Model.Buffs.OnBuffActivatedEvent.RemoveListener(BuffActivated);
        Model.Buffs.OnBuffDeactivatedEvent.RemoveListener(BuffDeactivated);
        Model.Health.OnHealthChanged.RemoveListener(OnHealthChanged);
        Model.Health.OnDeath.RemoveListener(OnDeath);
		Model.Health.OnShieldActivated.RemoveListener(OnShieldActivated);
		Model.Health.OnShieldDepleted.RemoveListener(OnShieldDepleted);
        Model.GameSession.OnStateChanged.RemoveListener(OnStateChanged);
        Model.OnActiveChanged.RemoveListener(OnActiveChanged);

        if (ShieldInstance != null)
        {
            ShieldInstance.Release();
            ShieldInstance = null;
        }

        // Every step above reads Model, so clearing it has to come last.
        Model = null;
    }

	private void OnShieldDepleted()
	{
        if (ShieldInstance != null)
        {
            ShieldInstance.gameObject.SetActive(false);
        }
	}

	private void OnShieldActivated()
	{
        if (ShieldInstance != null)
        {
            ShieldInstance.gameObject.SetActive(true);
        }
	}

	#endregion
    #region IPoolableGameObject

    GameObject IPoolableGameObject.gameObject
    {
        get { return gameObject; }
    }

	#endregion
}
