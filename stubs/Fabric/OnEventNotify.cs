// Stands in for Fabric's OnEventNotify: the callback through which an audio event reports back.
using UnityEngine;

namespace Fabric
{
    public delegate void OnEventNotify(EventNotificationType type, string eventName, object info, GameObject gameObject);
}
