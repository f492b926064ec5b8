/*
 * Builds a drone tied to an owning vehicle and shares that vehicle's team. Init records the owner,
 * registers the drone with it in a slot, takes its lifetime from the template, and adds a road
 * runner plus weapon and charge components only when the template defines them. The template is
 * looked up from game config by Definition.Template on first use and cached. CleanUp undoes the
 * owner registration.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using UpgradeItem = com.torvinex.pangolin.config.UpgradeItem;
public class DroneModel : BaseModel<DroneProfileTO, BaseDroneController>, IRoadRunner, ITeamMember
{
    public GameSessionModel GameSession { get; private set; }

    private DroneTemplate _droneTemplate;

    public RoadRunner Runner { get; private set; }
    public readonly ChargeSystem Charger = new ChargeSystem();
    public readonly WeaponSystem Weapons = new WeaponSystem();

    public readonly Command<bool> OnActiveChanged = new Command<bool>();
    public readonly Command OnDestroyed = new Command();

    private bool _IsActive = true;
    public bool IsActive
    {
        get
        {
            return _IsActive;
        }
        set
        {
            // OnActiveChanged fires only on a real change, so setting the same value twice
            // notifies once.
            if (_IsActive != value) {
                _IsActive = value;
                OnActiveChanged.Fire(value);
            }
        }
    }

    /// <summary>
    /// Valid only after Init has set OwnerTeam.
    /// </summary>
    public Teams Team { get { return OwnerTeam.Team; } }

    public VehicleModel Owner { get; private set; }
    public RoadRunner OwnerRunner { get; private set; }
    public ITeamMember OwnerTeam { get; private set; }
    public float WantedOffset { get; private set; }
    public int DroneSlot { get; private set; }
    public float Duration { get; set; }

    public DroneTemplate Template
    {
        get
        {
            // A lookup that returns null is not cached and is retried on the next read.
            if (_droneTemplate == null)
            {
                _droneTemplate = GameConfigHandler.Instance.Data.GetDroneDatabaseById(Definition.Template);
            }

            return _droneTemplate;
        }
    }

    public void Init(GameSessionModel gameSession, VehicleModel owner, int slot)
    {
        GameSession = gameSession;
        Runner = new RoadRunner();
        Owner = owner;
        OwnerRunner = owner.Runner;
        OwnerTeam = owner;

        Owner.AddDrone(this, slot);

        Duration = Template.duration;

        Components.Add(Runner);

        if (Template.weaponHardpoints != null)
        {
            Weapons.Init(GameSession, OwnerTeam, Template.weaponHardpoints, Runner);
            Components.Add(Weapons);
        }

        if (Template.droneChargeSystem != null)
        {

            // Receives -1 when the profile has no upgrade of this type.
            int damageLevel = GetUpgradeLevel(Template.droneChargeSystem.upgradeType);
            Charger.Init(GameSession, damageLevel, Template.droneChargeSystem, Owner);
            Components.Add(Charger);
        }

        DroneSlot = slot;
    }

    public override void CleanUp()
    {
        // Base cleanup runs first, then the drone is unregistered from its owner.
        base.CleanUp();

        Owner.RemoveDrone(this);
    }

    /// <summary>
    /// Returns the level of the first entry in Definition.Upgrades with a matching type, or -1 when
    /// Definition is null or nothing matches.
    /// </summary>
    public int GetUpgradeLevel(UpgradeType type)
    {
        if (Definition == null)
        {
            return -1;
        }

        for (int iter = 0; iter < Definition.Upgrades.Length; iter++)
        {
            if (Definition.Upgrades[iter].upgradeType == type)
            {
                return Definition.Upgrades[iter].level;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns maxLevel of the first matching template upgrade option, or 0 when the template or
    /// the option is missing.
    /// </summary>
    public int GetUpgradeMaxLevel(UpgradeType type)
    {
        int level = 0;
        if(Template == null)
        {
            return level;
        }

        UpgradeItem lookUp = ArrayUtils.Find(Template.upgradeOptions, s => s.upgradeType == type);

        if(lookUp == null)
        {
            return level;
        }

        UpgradeItem options = ArrayUtils.Find(Template.upgradeOptions, s => s.upgradeType == type);
        if(options == null)
        {
            return level;
        }

        level = lookUp.maxLevel;
        return level;
    }
}
