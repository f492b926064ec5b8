using UnityEngine;

/// <summary>
/// A MonoBehaviour whose Unity messages its subclasses override, calling on to the base.
/// </summary>
public class IMonoBehaviour : MonoBehaviour
{
    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
