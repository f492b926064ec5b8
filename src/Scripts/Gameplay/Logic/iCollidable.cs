using UnityEngine;

/// <summary>
/// Something that is capable of being hit implements this interface.
/// </summary>
public interface ICollidable
{
	/// <summary>
	/// The other party is typed as ICollidable, so any collidable kind can be on the other side.
	/// </summary>
	void OnCollision(ICollidable other);
}
