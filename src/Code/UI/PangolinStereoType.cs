/*
 * Loads the stereo station data from a Resources asset, dropping tracks whose expiry date has
 * passed, and runs the stereo controller that owns the audio inputs and the UIs that show them.
 * Start runs a coroutine that ensures the app-music input exists, activates the last used or first
 * input, then marks the controller ready and sends the input names to the UIs. Every input switch
 * goes through DoInputChange, which prepares the incoming input, shows its name, waits, then
 * deactivates the old input and activates the new one. changeInputCoroutine and upcomingInput
 * track a switch in progress so that a later switch or power-off can cancel it. Button presses and
 * per-frame ticks are forwarded to the current input, and the last display event is cached so that
 * UIs registering later catch up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenviDex;
using UnityEngine;
using com.torvinex.logger;

namespace MelvaRa
{
    public class AppMusicScriptableObject : ScriptableObject
    {
        public Station[] Stations;
        public Radio Radio;

        public static AppMusicScriptableObject LoadAppMusic()
        {
            AppMusicScriptableObject data = Resources.Load<AppMusicScriptableObject>("RadioTracks/StereoStations");

            // Filtering replaces each station's Tracks array on the loaded asset object itself.
            data.FilterStations();

            return data;
        }

        private void FilterStations()
        {
            // The later of server time and device UTC time is used, so a track counts as expired
            // as soon as either clock has passed its expiry.
            DateTime latestNow = ServerTime.Instance.GetCurrentTime();
            DateTime utcNow = DateTime.UtcNow;
            if (utcNow > latestNow)
            {
                latestNow = utcNow;
            }

            foreach (var station in Stations)
            {
                station.Tracks = Array.FindAll(station.Tracks, track =>
                {
                    bool valid = true;
                    // An ExpiryYear of 0 or less means the track never expires. Otherwise the
                    // expiry is midnight at the start of the given day, so the track is already
                    // dropped on that day. A month or day out of range makes the DateTime
                    // constructor throw.
                    if (track.ExpiryYear > 0)
                    {
                        DateTime expiry = new DateTime(track.ExpiryYear, track.ExpiryMonth, track.ExpiryDay);
                        valid = latestNow < expiry;
                        Logger.LogCh("Audio", "Music expiry check", track.Name, expiry, "valid=", valid);
                    }
                    return valid;
                });
            }
        }
    }

    [Serializable]
    public class Station
    {
        public string Name;
        public Sprite Icon;
        public Track[] Tracks;
    }

    [Serializable]
    public class Track
    {
        public string Name;
        public string Artist;
        public string Event;
        public int ExpiryYear;
        public int ExpiryMonth;
        public int ExpiryDay;
    }

    // This class controls the Audio - It should be the only thing touching it, and should provide an interface to its main properties
    public class BelriBex : MonoBehaviour
    {
        public const string LogCh = "BelriBex";

        /// <summary>
        /// Seconds that DoInputChange waits by default between showing the new input's name and
        /// swapping inputs.
        /// </summary>
        private const float TIME_TO_CHANGE_INPUT = 2f;

        private static BelriBex instance = null;
        /// <summary>
        /// Set in Awake, so it holds the most recently awakened component.
        /// </summary>
        public static BelriBex Instance
        {
            get
            {
                return instance;
            }
        }

        //
        // Display
        //
        private List<iStereoUI> stereoUIs = new List<iStereoUI>();

        //
        // Inputs
        //
        private List<iBelriBexInput> availableInputs = new List<iBelriBexInput>();
        private iBelriBexInput currentInput = null;

        /// <summary>
        /// Only READY lets GetInputNameIds report any inputs.
        /// </summary>
        private eState state = eState.UNINITIALISED;

        private Coroutine changeInputCoroutine = null;
        /// <summary>
        /// Input being switched to while a DoInputChange is waiting. It is still set if that
        /// coroutine is stopped, which lets the next change or a power-off deactivate it.
        /// </summary>
        private iBelriBexInput upcomingInput = null;
        private BelriBexDisplayUpdateEventBase lastDisplayUpdate = null;

        /// <summary>
        /// Remembered so that turning the stereo back on restores it. SetOn(false) clears it.
        /// </summary>
        private iBelriBexInput lastUsedInput = null;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            state = eState.INITIALISING;
            StartCoroutine(Create());
        }

        /// <summary>
        /// AddComponent runs Awake at once, so Instance points at the new component when this
        /// returns.
        /// </summary>
        public static BelriBex CreateInstance()
        {
            GameObject o = new GameObject("STEREO");
            BelriBex s = o.AddComponent<BelriBex>();
            return s;
        }

        private IEnumerator Create()
        {
            // Yielding an IEnumerator runs it as a nested coroutine, so the input is fully set up
            // before activation starts.
            yield return EnsureInput<BelriBexInputAppMusic>();

            yield return ActivateAnyInput();

            state = eState.READY;

            // This runs after READY is set because GetInputNameIds returns an empty list before
            // that.
            UpdateInputsForUI();
        }

        public bool IsPlaying()
        {
            return currentInput != null && currentInput.IsPlaying();
        }

        /// <summary>
        /// Switches with zero delay. If no inputs exist, nothing is activated.
        /// </summary>
        private IEnumerator ActivateAnyInput()
        {
            if (availableInputs.Count > 0)
            {
                if (lastUsedInput != null)
                {
                    yield return DoInputChange(lastUsedInput, 0);
                }
                else
                {
                    yield return DoInputChange(availableInputs[0], 0);
                }
            }
        }

        private void ShowOff()
        {
            UpdateUIDisplays(
                new BelriBexDisplayUpdateEventTextMessage
                {
                    textId = "belribex-poweroff"
                }
            );
        }

        /// <summary>
        /// Turning on only acts when no input is active. Turning off deactivates the current input,
        /// cancels any pending switch and deactivates its upcoming input, then shows the power-off
        /// message. Clearing lastUsedInput means the next power-on falls back to the first input.
        /// </summary>
        public void SetOn(bool on)
        {
            if (on)
            {
                if (currentInput == null)
                {
                    StartCoroutine(ActivateAnyInput());
                }
            }
            else
            {
                if (currentInput != null)
                {
                    if (currentInput.RemoveAfterChange())
                    {
                        availableInputs.Remove(currentInput);
                    }

                    currentInput.PrepareToDeactivate();
                    currentInput.Deactivate();
                    SetCurrentInput(null);
                    lastUsedInput = null;
                }

                if (changeInputCoroutine != null)
                {
                    StopCoroutine(changeInputCoroutine);
                    changeInputCoroutine = null;
                }

                if (upcomingInput != null)
                {
                    upcomingInput.PrepareToDeactivate();
                    upcomingInput.Deactivate();
                    upcomingInput = null;
                }

                ShowOff();
            }
        }

        private void UpdateInputsForUI()
        {
            List<string> inputs = GetInputNameIds();

            for (int i = 0; i < stereoUIs.Count; ++i)
            {
                stereoUIs[i].SetInputs(inputs);
            }
        }

        private List<string> GetInputNameIds()
        {
            List<string> inputs = new List<string>();
            if (state == eState.READY)
            {
                for (int i = 0; i < availableInputs.Count; ++i)
                {
                    inputs.Add(availableInputs[i].InputNameId());
                }
            }
            return inputs;
        }

        /// <summary>
        /// Brings a newly added UI up to date with the input names, controls, the cached display
        /// event, the current input and the playing state. Registering the same UI twice does
        /// nothing.
        /// </summary>
        public void RegisterUI(BelriBexUI stereoUI)
        {
            if (!stereoUIs.Contains(stereoUI))
            {
                stereoUIs.Add(stereoUI);

                List<string> inputs = GetInputNameIds();

                stereoUI.SetInputs(inputs);
                stereoUI.SetControls(currentInput != null && currentInput.SupportsControls());
                if (lastDisplayUpdate != null)
                {
                    stereoUI.UpdateDisplay(lastDisplayUpdate);
                }

                stereoUI.SetCurrentInput(currentInput);

                stereoUI.UpdatePlayingState(currentInput != null && currentInput.IsPlaying());
            }
        }

        public void DeregisterUI(BelriBexUI stereoUI)
        {
            if (stereoUIs.Contains(stereoUI))
            {
                stereoUIs.Remove(stereoUI);
            }
        }

        /// <summary>
        /// Null events are ignored and do not replace the cached last event.
        /// </summary>
        public void UpdateUIDisplays(BelriBexDisplayUpdateEventBase displayUpdateEvent)
        {
            if (displayUpdateEvent != null)
            {
                lastDisplayUpdate = displayUpdateEvent;

                for (int i = 0; i < stereoUIs.Count; ++i)
                {
                    stereoUIs[i].UpdateDisplay(displayUpdateEvent);
                }
            }
        }

        /// <summary>
        /// Returns null without switching when the current input already matches. Otherwise it
        /// switches to the first available input that matches.
        /// </summary>
        private Coroutine ChangeInput(Predicate<iBelriBexInput> check)
        {
            Coroutine result = null;
            if (currentInput == null || !check(currentInput))
            {
                result = ChangeInput(availableInputs.Find(check));
            }
            return result;
        }

        private Coroutine ChangeInput(iBelriBexInput input)
        {
            // Only one switch runs at a time. Stopping the old coroutine leaves its upcomingInput
            // set, and the new DoInputChange deactivates it first.
            if (changeInputCoroutine != null)
            {
                StopCoroutine(changeInputCoroutine);
                changeInputCoroutine = null;
            }

            if (currentInput == null)
            {
                // Choosing an input from the powered-off state turns the music-enabled preference
                // back on.
                PlayerPrefKeys.MusicEnabledValue = true;
            }

            changeInputCoroutine = StartCoroutine(DoInputChange(input));
            return changeInputCoroutine;
        }

        private IEnumerator DoInputChange(iBelriBexInput input, float time = TIME_TO_CHANGE_INPUT)
        {
            Logger.LogCh(LogCh, "Starting input change ", input, "over time=", time);
            if (upcomingInput != null)
            {
                upcomingInput.PrepareToDeactivate();
                upcomingInput.Deactivate();
                upcomingInput = null;
            }

            upcomingInput = input;
            // The incoming input is prepared and the outgoing one told to get ready before the
            // wait, so both overlap during the name display.
            upcomingInput.Prepare();

            if (currentInput != null)
            {
                currentInput.PrepareToDeactivate();
            }

            BelriBexDisplayUpdateEventBase displayEvent = new BelriBexDisplayUpdateEventTextMessage
            {
                textId = input.InputNameId()
            };

            UpdateUIDisplays(displayEvent);

            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            }

            // Inputs flagged to be removed after a switch are dropped from the list, unless the
            // switch reselects the same input.
            if (currentInput != null && currentInput != upcomingInput)
            {
                if (currentInput.RemoveAfterChange())
                {
                    availableInputs.Remove(currentInput);
                }
            }

            if (currentInput != null)
            {
                currentInput.Deactivate();
            }

            // The current input is swapped and the UIs updated before Activate runs.
            SetCurrentInput(upcomingInput);

            if (currentInput != null)
            {
                currentInput.Activate();

                lastUsedInput = currentInput;
            }

            upcomingInput = null;
        }

        private void SetCurrentInput(iBelriBexInput newInput)
        {
            if (currentInput != null)
            {
                // Unsubscribes the outgoing input so that its playback events no longer reach the
                // UIs.
                currentInput.OnPlaybackStateChanged -= HandleIsPlayingChanged;
            }

            currentInput = newInput;

            if (currentInput != null)
            {
                // Removing before adding keeps exactly one subscription even when the same input
                // is set again.
                currentInput.OnPlaybackStateChanged -= HandleIsPlayingChanged;
                currentInput.OnPlaybackStateChanged += HandleIsPlayingChanged;
            }

            foreach (iStereoUI ui in stereoUIs)
            {
                ui.SetControls(newInput != null &&
                               newInput.SupportsControls());
                ui.SetCurrentInput(newInput);

                ui.UpdatePlayingState(newInput != null && newInput.IsPlaying());
            }
        }

        private void HandleIsPlayingChanged(bool isPlaying)
        {
            foreach (iStereoUI ui in stereoUIs)
            {
                ui.UpdatePlayingState(isPlaying);
            }
        }

        public void PlayPauseButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.PlayPauseButtonPressed();
            }
        }

        public void SkipBackButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.SkipBackButtonPressed();
            }
        }

        public void SkipNextButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.SkipNextButtonPressed();
            }
        }

        public void DisplayButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.DisplayButtonPressed();
            }
        }

        void Update()
        {
            if (currentInput != null)
            {
                currentInput.Tick(Time.deltaTime);
            }
        }

        /// <summary>
        /// Cycles to the next available input. An input still being switched to counts as the
        /// current one, so repeated presses keep stepping forward. For example, with 3 inputs and
        /// index 2, the next index is (2 + 1) % 3 = 0. With a single input, the next index equals
        /// the current one and nothing changes. An input not found in the list falls back to the
        /// first input.
        /// </summary>
        public void InputButtonPressed()
        {
            if (availableInputs.Count > 0)
            {
                if (currentInput == null)
                {
                    ChangeInput(availableInputs[0]);
                }
                else
                {
                    int currentIndex = -1;

                    iBelriBexInput comparedToInput = upcomingInput ?? currentInput;

                    if (comparedToInput != null)
                    {
                        currentIndex = availableInputs.IndexOf(comparedToInput);
                    }

                    if (currentIndex != -1)
                    {
                        int nextIndex = (currentIndex + 1) % availableInputs.Count;
                        if (nextIndex != currentIndex)
                        {
                            ChangeInput(availableInputs[nextIndex]);
                        }
                    }
                    else if (availableInputs.Count > 0)
                    {
                        Logger.WarnCh(LogCh, "Change audio but something must have gone wrong - selecting first input");
                        ChangeInput(availableInputs[0]);
                    }
                }
            }
        }

        private void RemoveThirdPartyInput()
        {
            // If the current input was one of those removed, it is cleared so that no dropped
            // input stays active.
            availableInputs.RemoveAll(input => input is BelriBexInputDeviceThirdParty);
            if (!availableInputs.Contains(currentInput))
            {
                SetCurrentInput(null);
            }
        }

        #region Setup

        /// <summary>
        /// Setup finishes before the input is added, so the list only ever holds inputs that are
        /// set up. An existing input of type T is left as is.
        /// </summary>
        private IEnumerator EnsureInput<T>() where T : iBelriBexInput, new()
        {
            if (!availableInputs.Exists(i => i is T))
            {
                T input = new T();
                yield return input.Setup(this);
                availableInputs.Add(input);
            }
        }

        /// <summary>
        /// Switches immediately, with no delay, either to the existing input of type T or to a
        /// newly set-up one. The object casts compare references.
        /// </summary>
        private IEnumerator EnsureAndChangeToInput<T>() where T : iBelriBexInput, new()
        {
            T input = (T)availableInputs.Find(i => i is T);
            if (input != null)
            {
                if ((object)input != (object)currentInput)
                {
                    yield return DoInputChange(input, 0);
                }
            }
            else
            {
                input = new T();
                yield return input.Setup(this);
                availableInputs.Add(input);
                yield return DoInputChange(input, 0);
            }
        }

        #endregion Setup

        #region Stereo Control

        private IEnumerator HandleResume()
        {
            // If no input, then select a default
            yield return EnsureInput<BelriBexInputAppMusic>();

            yield return null;
        }

        /// <summary>
        /// Unity calls this on pause and on resume. Every input is notified. On resume the default
        /// input is also ensured again.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                for (int i = 0; i < availableInputs.Count; ++i)
                {
                    availableInputs[i].ApplicationPaused();
                }
            }
            else
            {
                StartCoroutine(HandleResume());

                for (int i = 0; i < availableInputs.Count; ++i)
                {
                    availableInputs[i].ApplicationResumed();
                }
            }
        }

        #endregion Stereo Control

        /// <summary>
        /// Lifecycle of the controller. It moves from INITIALISING in Start to READY at the end of
        /// Create.
        /// </summary>
        enum eState
        {
            UNINITIALISED,
            INITIALISING,
            READY
        }
    }
}
