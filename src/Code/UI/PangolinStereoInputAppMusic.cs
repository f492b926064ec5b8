/*
 * Plays the bundled game music as a stereo input. Prepare loads the station list, Activate picks a
 * random station and track, and PlayTrack hands that track's sound event to the app's sound system
 * and pushes a now-playing display update. The skip buttons step the station index with wraparound
 * and pick a different track index in the new station. Tick moves on to the next station whenever
 * the sound system has stopped playing while the input is not paused. trackStartTime is kept so
 * analytics can report how long a track played before it was interrupted.
 */
using System;
using RenviDex;
using UnityEngine;

namespace MelvaRa
{
    public class BelriBexInputAppMusic : BelriBexInputBase
    {
        private Station[] stations;
        private int CurrentStationIdx { get; set; }
        private Station CurrentStation { get { return this.stations[CurrentStationIdx]; } }

        private int CurrentTrackIdx { get; set; }
        private Track CurrentTrack { get { return this.CurrentStation.Tracks[CurrentTrackIdx]; } }

        public bool IsPaused { get; private set; }
        private DateTime trackStartTime;

        public override string InputNameId()
        {
            // This is a "key" for a text value - it needs to match a key in one of our JSON localization files
            return "belribex-gamemusic";
        }

        public override void Prepare()
        {
            base.Prepare();

            AppMusicScriptableObject appMusicSettings = AppMusicScriptableObject.LoadAppMusic();
            if (appMusicSettings != null)
            {
                stations = appMusicSettings.Stations;
            }
        }

        public override void Activate()
        {
            base.Activate();

            // Refreshes the cached player preferences before the first play, since every
            // music-enabled check below reads the cached value.
            PlayerPrefKeys.RefreshCaches();

            // Random.Range with int arguments excludes its maximum, so the index lands in 0 to
            // Length-1.
            CurrentStationIdx = UnityEngine.Random.Range(0, stations.Length);
            CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);
            PlayTrack(false);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            App.Instance.Sound.StopMusic();
        }

        public override bool IsPlaying()
        {
            return !IsPaused;
        }

        public override void PlayPauseButtonPressed()
        {
            if (App.Instance.Sound.MusicState == Sound.MusicStates.Play)
            {
                // This only logs when the music is currently playing, so it records the pause and
                // not the resume, with the seconds elapsed since the track started.
                PangolinAnalytics.TrackMusicInterrupted(this.CurrentTrack.Artist, this.CurrentTrack.Name, "Pause", (DateTime.UtcNow - this.trackStartTime).TotalSeconds);
            }

            App.Instance.Sound.ToggleMusicPaused();
            // The flag is read back from the sound system after the toggle rather than flipped
            // locally, so it stays matched to the actual music state.
            this.IsPaused = (App.Instance.Sound.MusicState == Sound.MusicStates.Pause);
        }

        public void NextStation()
        {
            if (!PlayerPrefKeys.MusicEnabledValueCached)
                return;
            if (this.IsPaused) // Don't change the station when paused
                return;
            CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx + 1, this.stations.Length);
            // Adding 1 to Length-1 and taking the modulo keeps the index in range for the new
            // station and never repeats the old index number. For example, old index 2 with 5
            // tracks gives (2 + 1..4) % 5, which is 3, 4, 0 or 1.
            CurrentTrackIdx = (CurrentTrackIdx + UnityEngine.Random.Range(1, CurrentStation.Tracks.Length)) % CurrentStation.Tracks.Length;
            PlayTrack();
        }

        public void PrevStation()
        {
            if (!PlayerPrefKeys.MusicEnabledValueCached)
                return;
            if (this.IsPaused) // Don't change the station when paused
                return;
            CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx - 1, this.stations.Length);
            CurrentTrackIdx = (CurrentTrackIdx + UnityEngine.Random.Range(1, CurrentStation.Tracks.Length)) % CurrentStation.Tracks.Length;
            PlayTrack();
        }

        public override void SkipBackButtonPressed()
        {
            // While paused, nothing is logged, and PrevStation also returns early, so the skip
            // does nothing.
            if (!this.IsPaused && this.CurrentTrack != null)
                PangolinAnalytics.TrackMusicInterrupted(this.CurrentTrack.Artist, this.CurrentTrack.Name, "Previous", (DateTime.UtcNow - this.trackStartTime).TotalSeconds);

            this.PrevStation();
        }

        public override void SkipNextButtonPressed()
        {
            if (!this.IsPaused && this.CurrentTrack != null)
                PangolinAnalytics.TrackMusicInterrupted(this.CurrentTrack.Artist, this.CurrentTrack.Name, "Next", (DateTime.UtcNow - this.trackStartTime).TotalSeconds);

            this.NextStation();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (!PlayerPrefKeys.MusicEnabledValueCached)
                return;

            // Any state other than Play while not paused, such as a finished track, counts as the
            // end of the track and advances to the next station.
            if (!this.IsPaused && App.Instance.Sound.MusicState != Sound.MusicStates.Play)
            {
                NextStation();
            }
        }

        private void PlayTrack(bool randomiseStart = true, float crossFade = 0.65f)
        {
            // The early return comes before trackStartTime and the display are touched, so with
            // music disabled neither is updated.
            if (!PlayerPrefKeys.MusicEnabledValueCached)
                return;

            this.trackStartTime = DateTime.UtcNow;

            App.Instance.Sound.PlayMusic(this.CurrentTrack.Event);
            BelriBexDisplayUpdateEventNowPlaying displayEvent = new BelriBexDisplayUpdateEventNowPlaying
            {
                trackName = this.CurrentTrack.Name,
                artist = this.CurrentTrack.Artist,
                sprite = this.CurrentStation.Icon
            };
            this.UpdateUIDisplays(displayEvent);
        }

        public override void DisplayButtonPressed()
        {

        }
    }
}
