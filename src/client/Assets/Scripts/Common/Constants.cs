using UnityEngine;

public static class Constants
{
    public const string TRACK_LAYER = "TRACK";
    public const string FAR_DISTANCE_LAYER = "Far";
	/// <summary>
	/// Each track section is evaluated at 50 steps.
	/// </summary>
	public const int BEZIER_INTERVALS = 50;   // track evaluation terms for each section

	public const int MAX_THROTTLE_INPUT = 100;
    public const int MAX_STEER_INPUT = 200;

    /// <summary>
    /// These are written as literals, so they must be changed together with MAX_STEER_INPUT and
    /// MAX_THROTTLE_INPUT.
    /// </summary>
    public const float ONE_OVER_MAX_STEER = 1.0f / 200.0f;
    public const float ONE_OVER_MAX_THROTTLE = 1.0f / 100.0f;

    //
    // Conversion constants
    //
    public static float VEL_TO_MPH = 2.23694f;

    //
    // Update interval for sending a KartSyncMessage when away from boundary
    //
    public static float KART_SYNC_INTERVAL = 0.2f;

    //
    // Spin animation names
    //
    public static string SPIN_ANIM_TRIGGER = "spin_around_code";

    //
    // Default update rate in seconds
    //
    public static float DEFAULT_UPDATE = 1.0f / 60.0f;
}
