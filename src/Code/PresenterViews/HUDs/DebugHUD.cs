/*
 * Writes a per-frame debug readout during play. It shows the seconds since the race started, the
 * active vehicle's DPS, and whether that DPS is below or above an hp/s estimate. The estimate
 * comes from the first NPC vehicle's health, the vehicle power and the enemy multiplier, scaled by
 * the mid spawn interval over move speed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugHUD : BaseHUD
{
    public Text DebugHpDpsText;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Playing;
    }

    public override void OnActivated()
    {
    }

    protected override void Update()
    {
        base.Update();

        float dps = GameSession.ActiveVehicle.DPS;
        float damageSeconds = GameConfigHandler.Instance.Data.NpcVehicleDatabase[0].health *
                              GameSession.ActiveVehicle.Power *
                              GameSession.EnemyPowerMultiplier;

        // Lerp at 0.5 gives the midpoint, so intervals of 2 and 4 give 3.
        float normalSpawnTime = Mathf.Lerp(
            (float)GameSession.ActiveZoneFauna.MinVehicleSpawnInterval,
            (float)GameSession.ActiveZoneFauna.MaxVehicleSpawnInterval,
            0.5f);

        float hpSeconds = normalSpawnTime / GameSession.ActiveVehicle.FinalMoveSpeed * damageSeconds;

        DebugHpDpsText.text = string.Format("{0:0.0}secs\n{1:0.0}dp/s {2} {3:0.0}hp/s",
            Time.time - GameSession.StartTime,
            dps,
            dps < hpSeconds ? "<" : ">",
            hpSeconds);
    }
}
