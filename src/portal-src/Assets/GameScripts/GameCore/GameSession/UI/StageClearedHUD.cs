/*
 * Shows the defeated boss's portrait, name and stage-complete text when the session is in
 * StageComplete, and swaps the car loop sound for the death sound. The session moves to Finished
 * after the animation stops and Duration more seconds pass, or on a click once the animation has
 * stopped.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.util;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the defeated the Rival text on the rival/boss screen
///
/// Sequences:
/// 1. Shows the characters and the defeat text.
///
/// Depends on:
/// GameSession.LeagueRoom for retrieving the appropriate boss sprites and names.
/// </summary>
public class StageClearedHUD : BaseHUD
{
    public UIAnimSequence Sequence;

    public Image Character;
    public Image CharacterGrey;

    public Text DefeatText;
    public Text BossName;

    public float Duration = 2.5f;

    private float Timer;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.StageComplete;
    }

    public override void OnActivated()
    {
        var leagueRoom = GameSession.LeagueRoom;

        ResourceCache.LoadSpriteIntoImage(leagueRoom.BossPortrait, Character);
        ResourceCache.LoadSpriteIntoImage(leagueRoom.BossPortrait, CharacterGrey);
        DefeatText.text = Lang.Tran(leagueRoom.Complete);
        BossName.text = Lang.Tran(leagueRoom.BossName);

        App.Instance.Sound.Stop("car_loop_01");
        App.Instance.Sound.Play("player_death");

        Sequence.OnTriggerSequence();
    }

    protected override void Update()
    {
        base.Update();

        // Timer advances only while the animation is not playing, so Duration is counted from the
        // animation's end.
        if (!Sequence.IsPlaying() && Timer < Duration)
        {
            Timer += Time.deltaTime;
        }
        else if (Timer >= Duration)
        {
            NextState();
        }

        if (!Sequence.IsPlaying() && Input.GetMouseButtonDown(0))
        {
            NextState();
        }
    }

    private void NextState()
    {
        // The state check lets this run every frame after the timer expires while changing the
        // state only once.
        if (GameSession.State == GameSessionModel.GameState.StageComplete)
        {
            GameSession.State = GameSessionModel.GameState.Finished;
        }
    }
}
