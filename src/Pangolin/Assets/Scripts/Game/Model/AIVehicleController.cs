using com.torvinex.pangolin.config;
using UnityEngine;

/// <summary>
/// Drives a vehicle of the zone's traffic, a rival or a boss: it moves along its lanes as the zone's spawn mode sends
/// it, at its speed scaled by the race's difficulty, fires its weapons while it is on the road ahead, and is taken
/// off the road when destroyed
/// </summary>
public class AIVehicleController : BaseVehicleController
{
    public override void Tick(float deltaTime)
    {
        if (!Health.IsAlive)
        {
            GameSession.DestroyVehicleModel(Model);
            return;
        }

        base.Tick(deltaTime);

        if (!Model.IsActive)
        {
            return;
        }

        var travel = FinalMoveSpeed * GameSession.FinalDifficultyModifier * deltaTime;
        switch (GameSession.ActiveZoneFauna.SpawnMode)
        {
            case AISpawnMode.OutsideLanes:
                Model.Runner.Distance -= travel;
                break;
            case AISpawnMode.BottomLanes:
                Model.Runner.Distance += travel;
                break;
            case AISpawnMode.RightSideLanes:
                Model.Runner.Position -= travel;
                break;
            case AISpawnMode.LeftSideLanes:
                Model.Runner.Position += travel;
                break;
        }

        if (Model.Template.weaponSystem != null && Model.Runner.Distance <= GameConstants.VirtualScreenHeight && GameSession.State == GameSessionModel.GameState.Playing)
        {
            for (int i = 0; i < Model.Template.weaponSystem.weaponHardpoints.Length; i++)
            {
                var hardPoint = Model.Template.weaponSystem.weaponHardpoints[i];
                var buffable = hardPoint.affectedByBuffs ? Model.Buffs : null;
                Model.Weapons.TryShoot(GameSession, hardPoint, Model.Weapons.GetWeapon(i, 0), buffable, Model.Runner.Distance, Model.Runner.Position);
            }
        }
    }
}
