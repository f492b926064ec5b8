/*
 * The buttons are wired once in Awake and forward each press to the current BelriBex.Instance. The
 * panel registers with the stereo in OnEnable and deregisters in OnDisable, skipping both when
 * there is no instance. While it is registered, the stereo drives it through the iStereoUI calls,
 * which set the display text and image, the playing indicator and which buttons can be pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelvaRa
{
    /// <summary>
    /// The stereo's panel: shows what the stereo plays and passes its buttons on to it. It shows the stereo while
    /// it is enabled.
    /// </summary>
    public class BelriBexUI : MonoBehaviour, iStereoUI
    {
        [SerializeField] private Text displayText;
        [SerializeField] private Image displayImage;
        [SerializeField] private Button playPauseButton;
        [SerializeField] private Button skipBackButton;
        [SerializeField] private Button skipNextButton;
        [SerializeField] private Button inputButton;
        [SerializeField] private Button displayButton;
        [SerializeField] private GameObject playingIndicator;

        private void Awake()
        {
            // Each listener reads BelriBex.Instance when the button is pressed, so it reaches
            // whichever stereo exists at that moment.
            playPauseButton.onClick.AddListener(() => BelriBex.Instance.PlayPauseButtonPressed());
            skipBackButton.onClick.AddListener(() => BelriBex.Instance.SkipBackButtonPressed());
            skipNextButton.onClick.AddListener(() => BelriBex.Instance.SkipNextButtonPressed());
            inputButton.onClick.AddListener(() => BelriBex.Instance.InputButtonPressed());
            displayButton.onClick.AddListener(() => BelriBex.Instance.DisplayButtonPressed());
        }

        private void OnEnable()
        {
            // If no stereo exists yet, the panel stays unregistered until it is disabled and
            // enabled again.
            if (BelriBex.Instance != null)
            {
                BelriBex.Instance.RegisterUI(this);
            }
        }

        private void OnDisable()
        {
            if (BelriBex.Instance != null)
            {
                BelriBex.Instance.DeregisterUI(this);
            }
        }

        public void SetInputs(List<string> inputNameIds)
        {
            // The input button works only when there are at least two inputs to switch between.
            inputButton.interactable = inputNameIds.Count > 1;
        }

        public void UpdateDisplay(BelriBexDisplayUpdateEventBase updateEvent)
        {
            // Update events of any other type change nothing.
            var nowPlaying = updateEvent as BelriBexDisplayUpdateEventNowPlaying;
            if (nowPlaying != null)
            {
                displayText.text = nowPlaying.artist + " - " + nowPlaying.trackName;
                displayImage.sprite = nowPlaying.sprite;
                // The image is hidden when the station has no icon.
                displayImage.enabled = nowPlaying.sprite != null;
                return;
            }

            var textMessage = updateEvent as BelriBexDisplayUpdateEventTextMessage;
            if (textMessage != null)
            {
                displayText.text = Lang.Tran(textMessage.textId);
                // A text message has no image, so any icon shown before it is hidden.
                displayImage.enabled = false;
            }
        }

        public void SetControls(bool enableControls)
        {
            // This flag covers only the transport buttons; SetInputs and SetCurrentInput set the
            // input and display buttons.
            playPauseButton.interactable = enableControls;
            skipBackButton.interactable = enableControls;
            skipNextButton.interactable = enableControls;
        }

        public void SetCurrentInput(iBelriBexInput input)
        {
            displayButton.interactable = input != null;
        }

        public void UpdatePlayingState(bool isPlaying)
        {
            playingIndicator.SetActive(isPlaying);
        }
    }
}
