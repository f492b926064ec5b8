using UnityEngine;

/// <summary>
/// A vehicle that has a base dodge ability should implement this interface.
/// </summary>
public interface IDodgeable
{
	/// <summary>
	/// Both parties are IDodgeable. The position is the Vector3 passed along with the dodge.
	/// </summary>
	void OnDodge(IDodgeable other, Vector3 position);
}
