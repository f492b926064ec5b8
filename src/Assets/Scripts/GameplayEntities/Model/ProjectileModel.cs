/*
 * Carries a fired projectile's state. Init records the firing weapon system, weapon template,
 * buffs, random roll and target type, then creates a road runner and registers it as a component.
 * Collisions go straight to the controller.
 */
using com.torvinex.pangolin.config;
using UnityEngine;

public class ProjectileModel : BaseModel<ProjectileTemplate, IProjectileController>, ICollidable, IRoadRunner, ITeamMember
{
    public Vector2  Direction;
    public float    Angle;
    public float    Radius;
    public float    RandomNumber;
    public TargetType TargetType;
    public float    Duration;
    public float    HitsRegistered;

    public RoadRunner       Runner      { get; private set; }
    public WeaponTemplate   Weapon      { get; private set; }
    public Buffable         Buffs       { get; private set; }
    public WeaponSystem     Source      { get; private set; }

    /// <summary>
    /// Team is read through Source, so it is usable only after Init has set it.
    /// </summary>
    public Teams Team => Source.Team;

    public void Init(WeaponSystem source, WeaponTemplate weapon, Buffable buffs, float randomNumber, TargetType targetType)
    {
        Runner = new RoadRunner();
        Source = source;
        Weapon = weapon;
        Buffs = buffs;
        RandomNumber = randomNumber;
        TargetType = targetType;

        Components.Add( Runner  );
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

    public void OnCollision(ICollidable other)
    {
        Controller.OnCollision(other);
    }
}
