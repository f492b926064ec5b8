/*
 * Shows the get-ready overlay when the world builder reports a zone change with the GetReady
 * notification; the zone template and the other notification types are ignored.
 */
using com.torvinex.pangolin.config;
using UnityEngine;

public class NextZoneOverlay : OverlayWidget
{
    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);
        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(OnPortalActivated);
    }

    protected void OnDestroy()
    {
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(OnPortalActivated);
    }

    private void OnPortalActivated(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify)
    {
        if (notify == WorldBuilderStrategy.ZoneNotifyTypes.GetReady)
        {
            ShowOverlay();
        }
    }
}
