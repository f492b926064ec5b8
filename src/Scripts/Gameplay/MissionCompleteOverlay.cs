/*
 * Announces a completed player mission. The handler stores the mission and shows the overlay, and
 * the ShowOverlay override then fills the name and icon from that stored mission's template.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCompleteOverlay : OverlayWidget
{
    public Image Picture;
    public Text Name;
    public PlayerMissions.MissionEntry Mission { get; private set; }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);
        GameSession.Player.Missions.OnMissionComplete.AddListener(OnMissionComplete);
    }

    protected void OnDestroy()
    {
        GameSession.Player.Missions.OnMissionComplete.RemoveListener(OnMissionComplete);
    }

    private void OnMissionComplete(PlayerMissions.MissionEntry mission)
    {
        // Must be set before ShowOverlay, because the override reads Mission.Template right after
        // activation.
        Mission = mission;
        ShowOverlay();
    }

    public override void ShowOverlay()
    {
        base.ShowOverlay();

        // The name label is optional in the prefab.
        if (Name != null)
            Name.text = Lang.Tran(Mission.Template.Name);

        ResourceCache.LoadSpriteIntoImage(Mission.Template.Icon, Picture);
    }
}
