/*
 * Turns a mouse or touch drag into a clamped lateral road position and a drive distance, and eases
 * Time.timeScale between normal speed and slow motion. Pressing tweens the time scale to 1 over
 * 0.2 s; releasing after any earlier hold tweens it to 0.05. Leaving the Playing state kills the
 * tween and restores a time scale of 1.
 */
using UnityEngine;
using DG.Tweening;
using com.torvinex.pangolin.config;

public class PlayerInputController : IInputController, ITickable {
    public enum InputStates {
        None,
        Down,
        Up,
        Held,
    }

    private const float kFallbackDPI = 326f;

    public readonly RoadRunner runner = new RoadRunner();
    public GameSessionModel GameSession { get; private set; }
    public RoadRunner Runner {
        get { return runner; }
    }
    public Tweener TimescaleTween { get; private set; }
    public float ScreenDPI {
        get {
            // When the screen reports a DPI of zero or less, 326 is used instead of App.DPI.
            return Screen.dpi > 0 ? App.DPI : kFallbackDPI;
        }
    }

    private float MovementPerInch;
    private float StartScreenX;
    private float StartModelPosition;
    private bool HasTouched;
    public InputStates InputState { get; private set; }

    public void Init(GameSessionModel gameSession) {
        GameSession = gameSession;
        // The sensitivity preference interpolates between the min and max movement per inch, and
        // the result is then scaled by 1.25.
        MovementPerInch = Mathf.Lerp(GameConstants.MinMovementPerInch, GameConstants.MaxMovementPerInch, PlayerPrefKeys.ControlSensitivityValueCached) * 1.25f;
    }

    public void Tick(float deltaTime) {
        if (GameSession.State != GameSessionModel.GameState.Playing) {
            CleanTimescale();
            return;
        }

        InputState = InputStates.None;
        if (Input.GetMouseButtonDown(0)) {
            InputState = InputStates.Down;

            StartScreenX = Input.mousePosition.x;
            // The drag is measured from the press point, so the position is relative to where the
            // touch began rather than absolute.
            StartModelPosition = runner.Position;
			if (TimescaleTween != null)
				TimescaleTween.Kill(false);
			TimescaleTween = DOTween.To(() => Time.timeScale, (float dt) => Time.timeScale = dt, 1.0f, 0.2f);
			TimescaleTween.timeScale = 1;
		}
		else if (Input.GetMouseButtonUp(0)) {
            InputState = InputStates.Up;
            if (HasTouched) {
				if (TimescaleTween != null)
					TimescaleTween.Kill(false);
				TimescaleTween = DOTween.To(() => Time.timeScale, (float dt) => Time.timeScale = dt, 0.05f, 0.2f);
				TimescaleTween.timeScale = 1;
			}
        }

        if(Input.GetMouseButton(0)) {
            InputState = InputStates.Held;

            HasTouched = true;
            var screenX = Input.mousePosition.x;
            // Drag in inches times MovementPerInch: 163 pixels at 326 DPI is 0.5 in. LateralSpeed
            // is old minus new position, so a move to the right gives a negative value.
            var distance = (screenX - StartScreenX) / ScreenDPI * MovementPerInch;

            var boardWidth = GameConstants.LaneWidth * GameConstants.NumLanes;
            var oldPosition = runner.Position;
            runner.Position = Mathf.Clamp(StartModelPosition + distance, -boardWidth / 2, boardWidth / 2);
            runner.LateralSpeed = oldPosition - runner.Position;
        }

        // The distance is 0 on frames with no button activity, and otherwise the active vehicle's
        // playerDriveDistance.
        runner.Distance = InputState == InputStates.None ? 0f : GameSession.ActiveVehicle.Template.playerDriveDistance;
    }

    public void CleanTimescale() {
		if (TimescaleTween != null)
		{
			TimescaleTween.Kill(false);
			TimescaleTween = null;
			Time.timeScale = 1;
		}
    }
}
