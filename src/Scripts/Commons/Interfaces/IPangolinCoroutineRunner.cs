using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on behalf of non-MonoBehaviour code.
/// </summary>
public interface IPangolinCoroutineRunner
{
	/// <summary>
	/// The name labels the coroutine. The returned Coroutine can be handed to Unity's
	/// StopCoroutine.
	/// </summary>
	Coroutine StartProfiledCoroutine(string name, IEnumerator enumerator);
	void StopAllCoroutines();

	/// <summary>
	/// Lower-case name matching MonoBehaviour.gameObject, so a MonoBehaviour satisfies this member
	/// without extra code.
	/// </summary>
	GameObject gameObject { get; }
}
