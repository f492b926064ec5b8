/*
 * Asks the player during onboarding whether they enjoy the game. It then closes and opens a
 * RateGameDialog from the Resources prefab, activated with true on yes and false on no, which
 * selects the rating or the feedback path.
 */
using com.torvinex.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial phase handler for the feedback tutorial.
/// </summary>
public class RateGameTutorialPhase : TutorialPhaseDialog
{
    public Text Bubble;

    public override void Init(OnboardingFlowTemplate flow, TutorialPhaseTemplate phase, bool save)
    {
        base.Init(flow, phase, save);

        // Puts the profile name in place of the [PlayerName] token in the translated greeting.
        Bubble.text = Lang.Tran("rate-game-1", "PlayerName", App.Instance.Profile.Name, "Hey [PlayerName], are you enjoying playing Fastlane?");
    }

    public void OnYes()
    {
        Close();
        RateGameDialog dialog = RootUI.AddDialogPrefab(Resources.Load<RateGameDialog>("UIPrefabs/RateGameDialog"));
        dialog.Activate(true);
    }

    public void OnNo()
    {
        Close();
        RateGameDialog dialog = RootUI.AddDialogPrefab(Resources.Load<RateGameDialog>("UIPrefabs/RateGameDialog"));
        dialog.Activate(false);
    }
}
