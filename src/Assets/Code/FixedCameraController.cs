using UnityEngine;

/// <summary>
/// Holds the camera still over the road while the race runs: the road's full width across the screen, from the
/// player's place at the bottom to the distance ahead that the race shows
/// </summary>
class FixedCameraController : ICameraController, ILateTickable
{
    Camera Camera;

    public FixedCameraController(GameSessionModel gameSession, Camera main)
    {
        Camera = main;
    }

    #region ICameraController

    public void LateTick(float deltaTime)
    {
        Camera.orthographicSize = GameConstants.RoadWidth * 0.5f * Screen.height / Screen.width;
        Camera.transform.rotation = Quaternion.identity;
        Camera.transform.position = new Vector3(0f, GameConstants.VirtualScreenHeight * 0.5f, -60f);
    }
    #endregion
}
