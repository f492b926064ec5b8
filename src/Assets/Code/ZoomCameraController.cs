/*
 * Starts a one-shot camera zoom toward the active vehicle when it is built. The constructor tweens
 * the main camera's position, rotation and orthographic size with the same duration, delay and
 * ease, so all three move together. After that, LateTick does nothing and leaves the camera where
 * the tweens put it.
 */
using DG.Tweening;
using com.torvinex.pangolin.config;
using UnityEngine;

/// <summary>
/// Zooms and tilts the camera towards the active vehicle
/// </summary>
class ZoomCameraController : ICameraController, ILateTickable
{
    GameSessionModel GameSession;
    Camera Camera;

    public ZoomCameraController(GameSessionModel gameSession, Camera main, float duration, float delay)
    {
        GameSession = gameSession;
        Camera = main;

        // The target follows the vehicle: x is its Runner Position plus 60, y its Runner Distance
        // plus 50, and z stays at -60.
        Camera.transform.DOMove(new Vector3(
                GameSession.ActiveVehicle.Runner.Position + 60.0f,
                GameSession.ActiveVehicle.Runner.Distance + 50.0f,
                -60), duration, false)
            .SetEase(Ease.InOutQuad)
            .SetDelay(delay);

        Camera.transform.DORotate(new Vector3(0, 0, -25), duration).SetEase(Ease.InOutQuad)
        .SetDelay(delay);

        // Shrinking the orthographic size zooms in; for example, a size of 10 becomes 7.5.
        Camera.DOOrthoSize(Camera.orthographicSize * 0.75f, duration)
            .SetEase(Ease.InOutQuad)
            .SetDelay(delay);
    }
    #region ICameraController

    public void LateTick(float deltaTime)
    {

    }
    #endregion
}
