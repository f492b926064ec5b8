/*
 * Holds an object's lateral Position and its Distance along the road, plus a derived lane and
 * screen-normalised coordinates.
 */
using UnityEngine;

public class RoadRunner : IModelComponent
{
	public float Position;
	public float Distance;
	public float LateralSpeed;

	public int Lane { get { return Mathf.RoundToInt(Position / GameSessionModel.LaneWidth); } }
	public Vector2 Location { get { return new Vector2(Position, Distance); } }

	public Vector2 Normalised
	{
		get
		{
			float maxPosition = 467.5f;
			float bufferDistance = GameConstants.VirtualScreenHeight;
			// Position 0 maps to 0.5, while -467.5 and 467.5 map to 0 and 1.
			return new Vector2(Mathf.Clamp01((Position - -maxPosition) / (2f * maxPosition)), Mathf.Clamp01(Distance / bufferDistance));
		}
	}
}
