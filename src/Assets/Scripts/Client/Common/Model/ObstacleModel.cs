/*
 * Holds the state of one enemy obstacle. Init puts it on the enemy team, gives it a fresh road
 * runner, and registers its runners, health, buffs and weapons as components of the base model.
 * Collisions go to its controller, and dodges are passed back to the other party.
 */
using com.torvinex.pangolin.config;
using UnityEngine;

public class ObstacleModel : BaseModel<ObstacleTemplate, IObstacleController>, ICollidable, IDodgeable, IRoadRunner, ITeamMember
{
    public GameSessionModel GameSession { get; private set; }
    public float FollowSpeed;

    public RoadRunner Runner { get; private set; }

    public readonly Buffable Buffs = new Buffable();
    public readonly Health Health = new Health();
    public readonly WeaponSystem Weapons = new WeaponSystem();
    public readonly RoadRunner ForeshadowRunner = new RoadRunner();

    public Teams Team { get; set; }
    public bool Flipped;

    public void Init (GameSessionModel gameSessionModel)
    {
        GameSession = gameSessionModel;
        Team = Teams.Enemy;
        Runner = new RoadRunner();

        // init models
        Weapons.Init(GameSession, this, Definition.weaponHardpoints, Runner);
        Health.Init();
        Buffs.Init(Health);

        Components.Add(Runner);
        Components.Add(ForeshadowRunner);
        Components.Add(Health);
        Components.Add(Buffs);
        Components.Add(Weapons);
    }

    public override void CleanUp ()
    {
        base.CleanUp();
    }

    public void OnCollision (ICollidable other)
    {
        Controller.HandleCollision(other);
    }

    /// <summary>
    /// Calls the other object's OnDodge with this obstacle as its argument, so the other party
    /// handles the dodge.
    /// </summary>
    public void OnDodge (IDodgeable other, Vector3 position)
    {
        other.OnDodge(this, position);
    }
}
