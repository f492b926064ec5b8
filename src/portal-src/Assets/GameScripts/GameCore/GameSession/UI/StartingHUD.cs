using com.torvinex.unityui;
using UnityEngine;

/// <summary>
/// Handles the intro hud while waiting for a start gesture.
/// </summary>
public class StartingHUD : BaseHUD
{
    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Starting;
    }

    public override void OnActivated()
    {
    }

    protected override void Update()
    {
        base.Update();

        // Clicks count only once the root UI transition reaches OUT, so a tap during the
        // transition does not start play.
        if (App.Instance.RootUI.Transitions.State != SAUITranstionState.OUT)
            return;

        //wait for player to hit anything before messing with the UI
        if (Input.GetMouseButtonDown(0))
        {
            GameSession.State = GameSessionModel.GameState.Playing;
        }
    }
}
