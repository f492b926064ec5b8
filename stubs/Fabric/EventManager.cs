// Stands in for Fabric's EventManager: takes the game's audio events by name. Nothing is played: every event
// is accepted, and a sound that is stopped reports that it has finished, as Fabric does.
using UnityEngine;

namespace Fabric
{
    public class EventManager : MonoBehaviour
    {
        public static EventManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public bool PostEvent(string eventName)
        {
            return PostEvent(eventName, EventAction.PlaySound);
        }

        public bool PostEvent(string eventName, EventAction eventAction)
        {
            return PostEventNotify(eventName, eventAction, null);
        }

        public bool PostEventNotify(string eventName, OnEventNotify notifyEvent)
        {
            return PostEventNotify(eventName, EventAction.PlaySound, notifyEvent);
        }

        public bool PostEventNotify(string eventName, EventAction eventAction, OnEventNotify notifyEvent)
        {
            if (eventAction == EventAction.StopSound && notifyEvent != null)
            {
                notifyEvent(EventNotificationType.OnFinished, eventName, null, gameObject);
            }
            return true;
        }
    }
}
