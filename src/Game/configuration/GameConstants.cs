public class GameConstants
{
    /** Number of lanes in the game */
    public const int NumLanes = 5;
    /** Width of each lane */
    public const int LaneWidth = 187;
    /// <summary>
    /// The int product is converted to float: 187 * 5 = 935.
    /// </summary>
    public const float RoadWidth = LaneWidth * NumLanes;
    /** Top left of road */
    public const float RoadStart = -(RoadWidth/2);

    public const float VerticalLaneWidth = 160.0f;
    public const float VerticalLaneStart = 400.0f;
    public const float VerticalLaneWindow = 0.5f;

    /** The virtual screen height the game works with */
    public const float VirtualScreenHeight = 1600.0f;

    /// How many seconds before the next zone appears
    public const float SecondsTillNextZone = 150f;

    public const float MinMovementPerInch = 400.0f;
    public const float MaxMovementPerInch = 500.0f;
    public const int PixelsPerUnit = 100;
}
