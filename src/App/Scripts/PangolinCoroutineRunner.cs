using System.Collections;
using UnityEngine;

/// <summary>
/// The object that runs coroutines for code that is not a MonoBehaviour.
/// </summary>
public class PangolinCoroutineRunner : MonoBehaviour, IPangolinCoroutineRunner
{
    public Coroutine StartProfiledCoroutine(string name, IEnumerator enumerator)
    {
        return ProfiledCoroutines.StartProfiledCoroutine(this, name, enumerator);
    }
}
