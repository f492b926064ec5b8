/*
 * Fills in the active event mission's name, its progress since the mission started as a
 * "done/target" text, and a progress bar. This runs after the base results screen activates, and
 * then the screen is marked complete.
 */
using pangolin.Utility;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows, after a race, how far the player has come with the live event's mission.
/// </summary>
public class EventResults : BaseResults
{
    public Text MissionName;
    public Text MissionProgress;
    public Image MissionProgressFiller;

    public override void Activate(bool playOut = true)
    {
        base.Activate(playOut);

        PlayerMissions.MissionEntry mission = GameSession.Player.Events.ActiveMission;
        if (mission != null && mission.Template != null)
        {
            long progress = mission.Entry.Current - mission.Entry.Start;
            MissionName.text = Lang.Tran(mission.Template.Name);
            MissionProgress.text = string.Format("{0}/{1}", mission.Template.GetAmountAsText(progress), mission.Template.GetAmountAsText());
            // Progress counts from the mission's start value. For example, Start 40, Current 70
            // and Amount 100 give progress 30 and a fill of 0.3, and the clamp keeps the bar
            // within 0..1.
            MissionProgressFiller.fillAmount = Mathf.Clamp01((float)progress / mission.Template.Amount);
        }

        // The screen completes whether or not there is an active mission.
        Complete();
    }
}
