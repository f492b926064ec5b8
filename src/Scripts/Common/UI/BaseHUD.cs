/*
 * Base class for HUD panels that show only in game states the subclass accepts. Init stores the
 * session and subscribes to its state changes. Each change toggles the GameObject and calls
 * OnActivated or OnDeactivated, and OnDestroy unsubscribes.
 */
using UnityEngine;

public abstract class BaseHUD : BaseDialog
{
    public GameSessionModel GameSession { get; protected set; }

    public virtual void Init(GameSessionModel gameSession)
    {
        this.GameSession = gameSession;
        this.GameSession.OnStateChanged.AddListener(this.OnStateChange);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // GameSession stays null if Init was never called, so there is nothing to unsubscribe.
        if (this.GameSession != null)
        {
            this.GameSession.OnStateChanged.RemoveListener(this.OnStateChange);
        }
    }

    protected virtual void OnStateChange(GameSessionModel.GameState newState)
    {
        bool show = this.IsRequiredState(newState);
        this.gameObject.SetActive(show);

        if (show)
        {
            this.OnActivated();
        }
        else
        {
            this.OnDeactivated();
        }
    }

    public abstract bool IsRequiredState(GameSessionModel.GameState state);

    public abstract void OnActivated();

    public virtual void OnDeactivated()
    {

    }
}
