/*
 * Runtime state of a vehicle on the road, built from a profile definition and a vehicle template
 * that is fetched lazily. Init must run first: it creates the road runner, initialises weapons,
 * health and buffs, registers them as components, sizes the drone slot array and applies template
 * buffs. Upgrade levels come from the definition and decide which weapon each hardpoint uses,
 * which feeds the Power and DPS ratings. Toggling IsActive reaches every attached drone through
 * the OnActiveChanged listener, which CleanUp removes.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UnityEngine;

public class VehicleModel : BaseModel<VehicleProfileTO, IVehicleController>, ICollidable, IDodgeable, IRoadRunner, ITeamMember
{
    private VehicleTemplate _vehicleTemplate;

    public readonly Buffable                Buffs       = new Buffable();
    public readonly Health                  Health      = new Health();
    public readonly WeaponSystem            Weapons     = new WeaponSystem();
    public readonly Command<bool>           OnActiveChanged = new Command<bool>();

    public readonly Command<VehicleModel>   OnDestroyed     = new Command<VehicleModel>();

    private bool _IsActive = true;

    public GameSessionModel     GameSession     { get; private set; }
    public RoadRunner           Runner          { get; private set; }

    public int SpawnedLane = -1;

    public bool IsActive
    {
        get { return _IsActive; }
        set
        {
            // OnActiveChanged fires only when the value actually changes, so assigning the current
            // value does nothing.
            if (_IsActive != value)
            {
                _IsActive = value;
                OnActiveChanged.Fire(value);
            }
        }
    }

    /// <summary>
    /// The bonus is added before the multiplier: speed 10, bonus 2 and modifier 1.5 give (10 + 2) *
    /// 1.5 = 18.
    /// </summary>
    public float FinalMoveSpeed => (Template.speed + Buffs.SpeedBonus) * Buffs.SpeedModifier;

    /// <summary>
    /// Fixed-size slot array created in Init from the template's drone count; a null entry is an
    /// empty slot.
    /// </summary>
    public DroneModel[]     Drones          { get; private set; }

    public bool             IsPlayer        { get; private set; }
    public bool             IsTransformation { get; private set; }

    public Teams    Team    { get; set; }
    public ZoneTemplate HomeZoneTemplate { get; set; }
    public float    Duration    { get; set; }

    public VehicleTemplate Template
    {
        get
        {
            // Looked up once from the game config by the definition's template id, then cached for
            // the model's lifetime.
            if (_vehicleTemplate == null)
            {
                _vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(Definition.Template);
            }
            return _vehicleTemplate;
        }
    }

    /// <summary>
    /// Power rating is 1 plus the levelModifier of every weapon in use; for example, two weapons
    /// with modifiers 0.2 and 0.3 give 1.5.
    /// </summary>
    public float Power
    {
        get
        {
            var power = 1f;
            if (Template.weaponSystem != null)
            {
                for (var i = 0; i < Template.weaponSystem.weaponHardpoints.Length; i++)
                {
                    // Hardpoints whose upgrade is absent from the definition are skipped;
                    // otherwise the upgrade level picks the weapon for that hardpoint index.
                    if (!IsUpgradeUnlocked(Template.weaponSystem.weaponHardpoints[i].upgradeRef))
                    {
                        continue;
                    }
                    var level = GetUpgradeLevel(Template.weaponSystem.weaponHardpoints[i].upgradeRef);
                    var weapon = Weapons.GetWeapon(i, level);
                    if (weapon != null)
                    {
                        power += weapon.levelModifier;
                    }
                }
            }
            for (var n = 0; n < Drones.Length; n++)
            {
                var drone = Drones[n];
                if (drone == null)
                {
                    continue;
                }
                // Drone hardpoints are not checked for unlock; the drone's own upgrade level,
                // possibly -1, is passed straight to GetWeapon.
                for (var i = 0; i < drone.Template.weaponHardpoints.Length; i++)
                {
                    var level = drone.GetUpgradeLevel(drone.Template.weaponHardpoints[i].upgradeRef);
                    var weapon = drone.Weapons.GetWeapon(i, level);
                    if (weapon != null)
                    {
                        power += weapon.levelModifier;
                    }
                }
            }
            return power;
        }
    }

    /// <summary>
    /// Counts occupied slots, not the array length.
    /// </summary>
    public int GetDroneCount()
    {
        var count = 0;
        for (var n = 0; n < Drones.Length; n++)
        {
            if (Drones[n] != null)
            {
                ++count;
            }
        }
        return count;
    }

    public bool CanAddDrone()
    {
        for (var n = 0; n < Drones.Length; n++)
        {
            if (Drones[n] == null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears every slot that holds this exact instance; nothing happens if it is absent.
    /// </summary>
    internal void RemoveDrone(DroneModel droneModel)
    {
        for (var n = 0; n < Drones.Length; n++)
        {
            if (Drones[n] == droneModel)
            {
                Drones[n] = null;
            }
        }
    }

    /// <summary>
    /// Returns the slot on success or -1 if it is occupied; a slot outside the array length throws.
    /// </summary>
    internal int AddDrone(DroneModel droneModel, int slot)
    {
        if (Drones[slot] == null)
        {
            Drones[slot] = droneModel;
            return slot;
        }
        return -1;
    }

    /// <summary>
    /// Each weapon adds (baseDamage + projectile damage) * numShots * rateOfFire, for example (10 +
    /// 5) * 2 * 1.5 = 45.
    /// </summary>
    public float DPS
    {
        get
        {
            var dps = 0.0f;
            if (Template.weaponSystem != null)
            {
                for (var i = 0; i < Template.weaponSystem.weaponHardpoints.Length; i++)
                {
                    if (!IsUpgradeUnlocked(Template.weaponSystem.weaponHardpoints[i].upgradeRef))
                    {
                        continue;
                    }
                    var level = GetUpgradeLevel(Template.weaponSystem.weaponHardpoints[i].upgradeRef);
                    var weapon = Weapons.GetWeapon(i, level);
                    // Vehicle weapons without a projectile add nothing here.
                    if (weapon != null && weapon.projectile != null)
                    {
                        dps += (weapon.baseDamage + (weapon.projectile != null ? weapon.projectile.damage : 0))*weapon.numShots*weapon.rateOfFire;
                    }
                }
            }
            for (var n = 0; n < Drones.Length; n++)
            {
                var drone = Drones[n];
                if (drone == null)
                {
                    continue;
                }
                for (var i = 0; i < drone.Template.weaponHardpoints.Length; i++)
                {
                    var level = drone.GetUpgradeLevel(drone.Template.weaponHardpoints[i].upgradeRef);
                    var weapon = drone.Weapons.GetWeapon(i, level);
                    // Drone weapons count even without a projectile, with 0 projectile damage.
                    if (weapon != null)
                    {
                        dps += (weapon.baseDamage + (weapon.projectile != null ? weapon.projectile.damage : 0))*weapon.numShots*weapon.rateOfFire;
                    }
                }
            }
            return dps;
        }
    }

    public bool IsUpgradeUnlocked(UpgradeType type)
    {
        return GetUpgradeLevel(type) >= 0;
    }

    /// <summary>
    /// Returns the level of the first matching upgrade in the definition, or -1 when there is no
    /// definition or no match; IsUpgradeUnlocked treats -1 as locked.
    /// </summary>
    public int GetUpgradeLevel(UpgradeType type)
    {
        if (Definition == null )
        {
            return -1;
        }
        for (var i = 0; i < Definition.Upgrades.Length; i++)
        {
            if (Definition.Upgrades[i].upgradeType == type)
            {
                return Definition.Upgrades[i].level;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the maxLevel of the first template upgrade option of this type, or 0 when the
    /// template or a matching option is missing.
    /// </summary>
    public int GetUpgradeMaxLevel(UpgradeType type)
    {
        var level = 0;
        if (Template == null)
        {
            return level;
        }
        var upgradeItem = ArrayUtils.Find(Template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeItem == null)
        {
            return level;
        }
        var upgradeOption = ArrayUtils.Find(Template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeOption == null)
        {
            return level;
        }
        level = upgradeItem.maxLevel;
        return level;
    }

    public void OnCollision(ICollidable other)
    {
        Controller.HandleCollision(other);
    }

    public void OnDodge(IDodgeable other, Vector3 position)
    {
        Controller.HandleDodge(other, position);
    }

    public void Init(GameSessionModel gameSession, bool isPlayer, bool isTransformation)
    {
        GameSession = gameSession;
        IsPlayer = isPlayer;
        IsTransformation = isTransformation;

        Duration = Template.duration;

        // Runner is created before Weapons.Init because it is passed in, and Health is initialised
        // before being handed to Buffs.Init.
        Runner = new RoadRunner();
        Weapons.Init(GameSession,this, Template.weaponSystem != null ? Template.weaponSystem.weaponHardpoints : null, Runner);
        Health.Init();
        Buffs.Init(Health);

        Components.Add( Runner  );
        Components.Add( Health  );
        Components.Add( Buffs   );
        Components.Add( Weapons );

        // Drones, and so Power, DPS and the drone helpers, are usable only after this line.
        Drones = new DroneModel[Template.droneCount];

        OnActiveChanged.AddListener(ActiveChanged);

        if (Template.activeBuff != null)
        {
            Buffs.AddBuff(Template.activeBuff);    
        }

        // The upgrade level picks a buff level, clamped to the last entry: with three levels and
        // upgrade level 5 the index is 2; a locked upgrade (-1) adds no level buff.
        if (Template.levelSystem != null && Template.levelSystem.buffLevels != null && Template.levelSystem.buffLevels.Length > 0)
        {
            var level = Mathf.Min(GetUpgradeLevel(Template.levelSystem.buffUpgrade), Template.levelSystem.buffLevels.Length-1);
            if (level >= 0)
            {
                Buffs.AddBuff( Template.levelSystem.buffLevels[level] );
            }
        }
    }

    public override void CleanUp()
    {
        base.CleanUp();
        OnActiveChanged.RemoveListener(ActiveChanged);
    }

    /// <summary>
    /// Pushes the new active state onto every occupied drone slot.
    /// </summary>
    private void ActiveChanged(bool active)
    {
        for(var n=0;n<Drones.Length;n++)
        {
            if (Drones[n] == null)
            {
                continue;
            }
            Drones[n].IsActive = active;
        }
    }
}
