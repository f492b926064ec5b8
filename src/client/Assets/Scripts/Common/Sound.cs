/*
 * Wraps the Fabric audio manager behind one persistent component. EnsureInitialized creates the
 * Audio prefab when no FabricManager exists and caches the manager and its EventManager in
 * statics, which every later call relies on. One-shot effects go through Play, which honours the
 * sound-enabled setting. A single music event is tracked in currentMusicEvent and MusicState.
 * PlayMusic, pause, stop and the Fabric notification callback move MusicState between Stop, Play,
 * Pause and Finished, and Radio polls for Finished to advance tracks.
 */
using UnityEngine;
using Fabric;
using com.torvinex.logger;

public class Sound : MonoBehaviour
{
    private const string DEBUG_LOGS_KEY = "SoundDebugLogs";

    public static FabricManager FabricRoot { get; private set; }
    /// <summary>
    /// Set only by EnsureInitialized, and every posting method dereferences it, so
    /// EnsureInitialized must have succeeded before any sound is played.
    /// </summary>
    private static EventManager eventManager;
    private static bool debugLogs = false;
    private string currentMusicEvent = string.Empty;

    public enum MusicStates
    {
        Stop = 0,
        Play,
        Pause,
        Finished
    }
    public MusicStates MusicState { get; private set; }

    /// <summary>
    /// Returns null if the engine could not be created or the Fabric object has no Sound component.
    /// Exceptions are logged as warnings and not rethrown.
    /// </summary>
    public static Sound EnsureInitialized()
    {
        Sound sound = null;
        try
        {
            if (FabricRoot == null)
            {
                if (FabricManager.Instance == null)
                {
                    GameObject soundPrefab = GetAudioPrefab();
                    Instantiate(soundPrefab);
                }
                FabricRoot = FabricManager.Instance;

                if (FabricRoot)
                {
                    eventManager = EventManager.Instance;
                    Logger.InfoCh("load", "Sound Loaded");
                }
            }

            if (FabricRoot)
            {
                sound = FabricRoot.GetComponent<Sound>();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Error initialising sound engine: " + ex);
        }
        return sound;
    }

    internal void StopMusic()
    {
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            eventManager.PostEventNotify(currentMusicEvent, EventAction.StopSound, this.MusicNotificationHandler);
            MusicState = MusicStates.Stop;
        }
    }

    void Awake()
    {
        // Any stored value other than 1 leaves debug logging off.
        debugLogs = PlayerPrefs.GetInt(DEBUG_LOGS_KEY, 0) == 1;

        // Keeps the audio object alive across scene loads, so the cached statics keep pointing at
        // a live object.
        DontDestroyOnLoad(gameObject);
    }

    public static GameObject GetAudioPrefab()
    {
        return Resources.Load("Audio") as GameObject;
    }

    public bool Play(string eventName)
    {
        return Play(eventName, null);
    }

    public void Stop(string eventName)
    {
        eventManager.PostEvent(eventName, EventAction.StopSound);
    }

    internal void SetMusicPaused(bool pause)
    {
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            // Only Play to Pause and Pause to Play post events; from Stop or Finished nothing
            // changes.
            if (pause && MusicState == MusicStates.Play)
            {
                eventManager.PostEventNotify(currentMusicEvent, EventAction.PauseSound, this.MusicNotificationHandler);
                MusicState = MusicStates.Pause;
            }
            else if (!pause && MusicState == MusicStates.Pause)
            {
                eventManager.PostEventNotify(currentMusicEvent, EventAction.UnpauseSound, this.MusicNotificationHandler);
                MusicState = MusicStates.Play;
            }
        }
    }

    internal void ToggleMusicPaused()
    {
        // Example: in Finished state this asks for pause=true, but SetMusicPaused ignores it
        // because the state is not Play.
        SetMusicPaused(MusicState != MusicStates.Pause);
    }

    public bool Play(string eventName, OnEventNotify notifyEvent, bool isMusic = false)
    {
        // Music bypasses the sound-effects setting; Radio gates music on its own music-enabled
        // flag instead.
        if (!isMusic && !PlayerPrefKeys.SoundEnabledValueCached)
        {
            return false;
        }

        if (string.IsNullOrEmpty(eventName))
        {
            return false;
        }

        bool result;
        if (notifyEvent == null)
        {
            result = eventManager.PostEvent(eventName);
        }
        else
        {
            result = eventManager.PostEventNotify(eventName, notifyEvent);
        }
        if (!result)
        {
            Debug.LogWarning("Sound FAILED: " + eventName);
        }
        else if (debugLogs)
        {
            Debug.Log("Sound: " + eventName);
        }
        return result;
    }

    public bool PlayMusic(string eventName)
    {
        // The old event is stopped and forgotten before the new one starts, so its later
        // OnFinished notification no longer matches currentMusicEvent.
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            eventManager.PostEventNotify(currentMusicEvent, EventAction.StopSound, this.MusicNotificationHandler);
            currentMusicEvent = string.Empty;
        }

        if (!string.IsNullOrEmpty(eventName))
        {
            // A failed post leaves the state at Stop and currentMusicEvent empty, so later pause
            // and stop calls do nothing.
            MusicState = (this.Play(eventName, this.MusicNotificationHandler, true) ? MusicStates.Play : MusicStates.Stop);
            if (MusicState == MusicStates.Play)
            {
                this.currentMusicEvent = eventName;
            }
        }

        return MusicState == MusicStates.Play;
    }

    public void MusicNotificationHandler(EventNotificationType type, string eventName, object info, GameObject gameObject)
    {
        // Only OnFinished for the current event changes state; all other notification types are
        // ignored.
        if (eventName == currentMusicEvent)
        {
            if (type == EventNotificationType.OnFinished)
            {
                MusicState = MusicStates.Finished;
            }
        }
    }

    public bool DebugLogs
    {
        get
        {
            return debugLogs;
        }
        set
        {
            debugLogs = value;
			PlayerPrefs.SetInt(DEBUG_LOGS_KEY, value ? 1 : 0);
        }
    }
}
