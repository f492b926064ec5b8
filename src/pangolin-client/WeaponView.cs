/*
 * Shows one weapon mounted on a vehicle hardpoint and animates it from WeaponSystem events.
 * MakeView loads the weapon prefab, takes an instance from the pool, places and scales it under
 * the parent, then calls Init, which records the rest position and subscribes to hardpoint-fired
 * events and, for lasers, laser-beam events. Awake must run first because Init reads the Sprite
 * and StartFlip it caches. Each Tick turns the sprite or the parent toward the hardpoint's aim
 * direction, and firing triggers sound, recoil and timed fades. OnPoolSleep removes the listeners
 * when the object goes back to the pool.
 */
using com.torvinex.utils;
using DG.Tweening;
using UnityEngine;

public class WeaponView : MonoBehaviour, ITickable, IPoolableGameObject
{
    /// <summary>
    /// Resource path loaded in SpawnImpact for the effect shown where a laser beam hits.
    /// </summary>
    public const string BulletImpactPrefab = "Sprites/Impacts/LaserImpact";

    /// <summary>
    /// Charge and muzzle-flash renderers are made invisible in Init and faded on each shot; their
    /// starting offsets are kept in Charge and MuzzleFlash.
    /// </summary>
    public SpriteRenderer[] Charges;

    public SpriteRenderer[] MuzzleFlashes;
    public GameObject Reticle;


    public SpriteRenderer LaserBeam;

    /// <summary>
    /// When false, Tick leaves the sprite's rotation alone, though flipping and parent rotation
    /// still apply.
    /// </summary>
    public bool AllowRotation = true;
    public bool FlipSpriteForRotation = false;
    /// <summary>
    /// The prefab's original flipX, cached in Awake; every later flip is applied relative to it.
    /// </summary>
    private bool StartFlip;

    /// <summary>
    /// Distance the weapon is pushed back along its up axis on each shot before tweening home.
    /// </summary>
    public float RecoilAmount = 5f;

    /// <summary>
    /// Local position captured in Init, after MakeView has placed the object; recoil resets to it.
    /// </summary>
    private Vector3 StartPosition;

    public PositionRotations MuzzleFlash = new PositionRotations();
    public PositionRotations Charge = new PositionRotations();

    public WeaponSystem Weapons { get; private set; }

    public GameObjectPool Pool { get; private set; }

    public PooledGameObject PooledObject { get; private set; }

    public com.torvinex.pangolin.config.WeaponHardpointItem HardPoint { get; private set; }

    public com.torvinex.pangolin.config.WeaponTemplate WeaponTemplate { get; private set; }

    public SpriteRenderer Sprite { get; private set; }

    public GameObject Parent { get; private set; }

    /// <summary>
    /// Returns null without touching the pool when the template has no prefab. The instance is
    /// placed at the parent's world position plus (positionOffset, distanceOffset), and each axis
    /// of its scale is the prefab's scale times 100 divided by the parent's, e.g. prefab 1 and
    /// parent 50 give 2. Parent is assigned before Init runs.
    /// </summary>
    public static WeaponView MakeView(WeaponSystem weapons, com.torvinex.pangolin.config.WeaponHardpointItem hardPoint, com.torvinex.pangolin.config.WeaponTemplate weaponTemplate, GameObject parent, GameObjectPool pool)
    {
        WeaponView weaponView = null;
        if (!string.IsNullOrEmpty(weaponTemplate.prefab))
        {
            GameObject gameObject = ResourceCache.Load<GameObject>(weaponTemplate.prefab);
            PooledGameObject pooledGameObject = pool.TryGet(gameObject);
            pooledGameObject.transform.SetParent(parent.transform,false);
            pooledGameObject.transform.position = parent.transform.position + new Vector3(hardPoint.positionOffset, hardPoint.distanceOffset);
            pooledGameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * 100f / parent.transform.localScale.x, gameObject.transform.localScale.y * 100f / parent.transform.localScale.y, gameObject.transform.localScale.z * 100f / parent.transform.localScale.z);
            weaponView = pooledGameObject.gameObject.GetComponent <WeaponView>();
            weaponView.Parent = parent;
            weaponView.Init(weapons, hardPoint, weaponTemplate, pool);
        }
        return weaponView;
    }

    protected void Awake()
    {
        if (PooledObject == null)
        {
            PooledObject = GetComponent<PooledGameObject>();
        }
        Sprite = GetComponent<SpriteRenderer>();
        StartFlip = Sprite.flipX;
    }

    public void Init(WeaponSystem weapons, com.torvinex.pangolin.config.WeaponHardpointItem hardPoint, com.torvinex.pangolin.config.WeaponTemplate weaponTemplate, GameObjectPool pool)
    {
        Weapons = weapons;
        HardPoint = hardPoint;
        WeaponTemplate = weaponTemplate;
        Pool = pool;
        if (WeaponTemplate.Colors != null)
            VehicleSpriteUtil.SetupColours(Sprite, WeaponTemplate.Colors);
        StartPosition = transform.localPosition;
        Weapons.OnHardpointFired.AddListener(OnHardpointFired);
        InitPositionRotations(Charges, ref Charge);
        InitPositionRotations(MuzzleFlashes, ref MuzzleFlash);
        Sprite = GetComponent<SpriteRenderer>();
        if (Sprite && FlipSpriteForRotation)
        {
            // A positive aim angle mirrors the sprite relative to StartFlip; zero or a negative
            // angle keeps the prefab's flip.
            Sprite.flipX = HardPoint.aimAngle > 0 ? !StartFlip : StartFlip;
        }
        // Only laser weapons listen for beam shots; the raycast and damage for them happen in
        // OnLaserBeamFired.
        if (WeaponTemplate.type == com.torvinex.pangolin.config.WeaponType.Laser)
            Weapons.OnLaserBeamFired.AddListener(OnLaserBeamFired);
    }

    /// <summary>
    /// Every view of the same WeaponSystem receives each beam, so a beam is ignored unless it came
    /// from this view's hardpoint. The ray runs up to targetOffset on DamageLayer. The first hit in
    /// the returned array that belongs to a vehicle other than the parent, and not the player's,
    /// shortens the beam to the hit point, is sent to that vehicle's controller and gets an impact
    /// effect. With no such hit the beam keeps its full length.
    /// </summary>
    void OnLaserBeamFired(WeaponSystem.LaserBeamShot laser)
    {
        if (laser.WeaponHardPoint == HardPoint)
        {
            bool hitVehicle = false;
            float distance = laser.WeaponHardPoint.targetOffset;
            var hits = Physics2D.RaycastAll(laser.LaunchPosition, laser.LaunchVector, distance, 1 << LayerMask.NameToLayer("DamageLayer"));
            foreach (var hit in hits)
            {
                if (hit.transform == null)
                    continue;
                var ve = hit.collider.GetComponent<VehicleCollisionEvent>();
                if (ve == null)
                    continue;
                if (ve.ParentVehicle == null)
                    continue;
                if (ve.ParentVehicle.gameObject == Parent)
                    continue;
                if (ve.ParentVehicle != null && ve.ParentVehicle.Model.IsPlayer)
                    continue;
                distance = Vector3.Distance(hit.point, laser.LaunchPosition);
                ve.ParentVehicle.Model.Controller.HandleCollision(laser);
                SpawnImpact(ve.ParentVehicle, hit.point);
                hitVehicle = true;
                break;
            }

            if (LaserBeam != null)
            {
                var localScale = LaserBeam.transform.localScale;
                // Beam length measured in sprite heights: a distance of 500 over a sprite 2.5
                // units tall gives 500 / 250 = 2.
                localScale.y = distance / (LaserBeam.sprite.bounds.size.y * 100f);
                LaserBeam.transform.localScale = localScale;
            }
        }
    }

    /// <summary>
    /// Hides each renderer by zeroing its alpha and stores its local position, local z rotation and
    /// child SpriteAnimation at the same index, so later loops can pair renderer i with entry i.
    /// With no renderers it returns early and the arrays stay null.
    /// </summary>
    void InitPositionRotations(SpriteRenderer[] renderers, ref PositionRotations positionRotations)
    {
        if (renderers == null || renderers.Length == 0)
            return;
        positionRotations.Positions = new Vector3[renderers.Length];
        positionRotations.Rotations = new float[renderers.Length];
        positionRotations.Animations = new SpriteAnimation[renderers.Length];
        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var c = renderers[i].color;
                c.a = 0;
                renderers[i].color = c;
                positionRotations.Animations[i] = renderers[i].GetComponentInChildren<SpriteAnimation>();
                positionRotations.Positions[i] = renderers[i].transform.localPosition;
                positionRotations.Rotations[i] = renderers[i].transform.localRotation.eulerAngles.z;
            }
        }
    }

    /// <summary>
    /// Every view hears every hardpoint firing and ignores all but its own. The time until the next
    /// shot, kept as delay, sets the length of the recoil tween and of the flash and charge
    /// animations.
    /// </summary>
    void OnHardpointFired(com.torvinex.pangolin.config.WeaponHardpointItem hardPoint)
    {
        if (hardPoint != HardPoint)
            return;

        App.Instance.Sound.Play(WeaponTemplate.SFXEvent);
        var delay = Weapons.WeaponStateMap[hardPoint].NextShootTime;
        // Snapping back to StartPosition first keeps recoils from stacking when a shot lands
        // before the previous tween has finished; the weapon is then pushed RecoilAmount along -up
        // and tweened home over delay.
        transform.localPosition = StartPosition;
        transform.position -= transform.up * RecoilAmount;
        transform.DOLocalMove(StartPosition, delay);

        var lazer = WeaponTemplate.type == com.torvinex.pangolin.config.WeaponType.Laser ? true : false;
        if (MuzzleFlashes != null && MuzzleFlashes.Length > 0)
        {
            for (int i = 0; i < MuzzleFlashes.Length; i++)
            {
                var renderer = MuzzleFlashes[i];
                var positionRot = MuzzleFlash.Animations[i];
                if (positionRot != null)
                {
                   if (!positionRot.LoopsInfinitely)
                        positionRot.SetFPS(delay / positionRot.GetFrameCount());
                    positionRot.Reset();
                }
                // Laser muzzle flashes only restart their animation; other weapons show the flash
                // at full alpha and fade it out over delay, with DOKill first stopping any earlier
                // fade.
                if (!lazer)
                {
                    renderer.DOKill();
                    var c = renderer.color;
                    c.a = 1f;
                    renderer.color = c;
                    renderer.DOFade(0f, delay);
                }
            }
        }

        if (Charges != null && Charges.Length > 0)
        {
            for (int i = 0; i < Charges.Length; i++)
            {
                var renderer = Charges[i];
                var positionRot = Charge.Animations[i];
                if (positionRot != null)
                {
                    // The charge animation is paced to finish within delay: 12 frames over 0.5 s
                    // gives 24 fps.
                    positionRot.SetFPS(positionRot.GetFrameCount() / delay);
                    positionRot.Reset();
                }
                renderer.DOKill();
                renderer.color = Color.white;
                // The charge stays white for 85% of delay and fades over the last 15%, e.g. 0.85 s
                // then 0.15 s when delay is 1 s.
                renderer.DOFade(0f, delay * 0.15f).SetDelay(delay * 0.85f);
            }
        }
    }

    /// <summary>
    /// Impacts appear only on vehicles of another team, at the hit point and with this weapon's
    /// rotation.
    /// </summary>
    void SpawnImpact(VehicleView otherVehicle, Vector3 point)
    {
        if (otherVehicle.Model.Team != Weapons.Team)
        {
            var impactSrc = ResourceCache.Load<GameObject>(BulletImpactPrefab);
            if (impactSrc != null)
            {
                var impactEffect = Pool.TryGet(impactSrc.gameObject);
                impactEffect.transform.position = point;
                impactEffect.transform.rotation = transform.rotation;
            }
        }
    }


    /// <summary>
    /// Does nothing without a sprite, outside the Playing state, or before the hardpoint has an
    /// entry in WeaponStateMap.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (Sprite == null)
            return;
        if (Weapons.GameSession.State != GameSessionModel.GameState.Playing)
            return;
        
        if (Weapons.WeaponStateMap.ContainsKey(HardPoint))
        {
            var state = Weapons.WeaponStateMap[HardPoint];
            // Angle in degrees measured from the up axis: an aim of (0,1) gives 0 and an aim of
            // (1,0) gives -90.
            var angle = Mathf.Atan2(-state.AimDirection.x, state.AimDirection.y) * Mathf.Rad2Deg;
            if (HardPoint.rotateParent)
            {
                Parent.transform.rotation = Quaternion.Euler(0, 0, angle);
            }
            else
            {
                if (AllowRotation)
                {
                    Sprite.transform.rotation = Quaternion.Euler(0, 0, angle);
                }
                if (FlipSpriteForRotation)
                {
                    // Negative angles flip the sprite against StartFlip, and the flash and charge
                    // sprites are then mirrored so they stay on the matching side.
                    Sprite.flipX = angle < 0 ? !StartFlip : StartFlip;
                    UpdateSprites(MuzzleFlashes, MuzzleFlash);
                    UpdateSprites(Charges, Charge);
                }
            }

            if (Reticle != null)
            {
                if (HardPoint.targetType == com.torvinex.pangolin.config.TargetType.Input || HardPoint.launchType == com.torvinex.pangolin.config.LaunchType.Input)
                {
                    // Only for hardpoints aimed or launched by input: the reticle follows the
                    // runner's location, moved 1300 units up.
                    Reticle.transform.position = Weapons.GameSession.InputController.Runner.Location + Vector2.up * 1300f;
                }
            }
        }
    }

    /// <summary>
    /// When the sprite is flipped relative to StartFlip, each stored x offset and z rotation is
    /// negated, e.g. (10, 5, 0) at 30 degrees becomes (-10, 5, 0) at -30; otherwise the stored
    /// values are restored.
    /// </summary>
    private void UpdateSprites(SpriteRenderer[] renderers, PositionRotations positionRotations)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].transform.localPosition = new Vector3(StartFlip == Sprite.flipX ? positionRotations.Positions[i].x : -positionRotations.Positions[i].x, positionRotations.Positions[i].y, positionRotations.Positions[i].z);
            renderers[i].transform.localRotation = Quaternion.Euler(0f, 0f, StartFlip == Sprite.flipX ? positionRotations.Rotations[i] : -positionRotations.Rotations[i]);
        }
    }


    /// <summary>
    /// Lets the pool reach this component's GameObject through the interface.
    /// </summary>
    GameObject IPoolableGameObject.gameObject
    {
        get { return base.gameObject; }
    }

    public void OnPoolAwake()
    {
        if (PooledObject == null)
        {
            PooledObject = GetComponent<PooledGameObject>();
        }
    }

    /// <summary>
    /// Unsubscribes from both events so a view asleep in the pool no longer reacts to shots; Init
    /// subscribes again when it is reused.
    /// </summary>
    public void OnPoolSleep()
    {
        Weapons.OnHardpointFired.RemoveListener(OnHardpointFired);
        Weapons.OnLaserBeamFired.RemoveListener(OnLaserBeamFired);
    }

    /// <summary>
    /// Parallel arrays filled by InitPositionRotations, indexed like the matching renderer array.
    /// </summary>
    public class PositionRotations
    {
        public Vector3[] Positions;
        public float[] Rotations;
        public SpriteAnimation[] Animations;
    }
}
