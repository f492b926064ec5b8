using System.Collections;
using UnityEngine;
using UnityEngine.Profiling;

/// <summary>
/// Starts a coroutine on a MonoBehaviour under a name: each of its steps is a profiler sample of that name.
/// </summary>
public static class ProfiledCoroutines
{
    public static Coroutine StartProfiledCoroutine(this MonoBehaviour behaviour, string name, IEnumerator enumerator)
    {
        return behaviour.StartCoroutine(Profiled(name, enumerator));
    }

    private static IEnumerator Profiled(string name, IEnumerator enumerator)
    {
        while (true)
        {
            Profiler.BeginSample(name);
            bool more;
            try
            {
                more = enumerator.MoveNext();
            }
            finally
            {
                Profiler.EndSample();
            }

            if (!more)
            {
                yield break;
            }
            yield return enumerator.Current;
        }
    }
}
