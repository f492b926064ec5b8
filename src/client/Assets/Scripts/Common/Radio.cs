using UnityEngine;
using System;

/* 
 * A class to manage radio stations and track playing 
 * 
 */
public class Radio : MonoBehaviour 
{
	//---------------------------------------------------------------
	// Track Data
	//---------------------------------------------------------------
	[Serializable]
	public class Track
	{
		public string Name;
		public string Artist;
		public string Event;
		/// <summary>
		/// An ExpiryYear of 0 or less means the track never expires. Otherwise year, month and day
		/// must form a valid date, or building the DateTime throws.
		/// </summary>
		public int ExpiryYear;
		public int ExpiryMonth;
		public int ExpiryDay;
	}

	//---------------------------------------------------------------
	// Station Data
	//---------------------------------------------------------------
	[Serializable]
	public class Station
	{
		public string Name;
		public Sprite Icon;
		public Track [] Tracks;
	}
	public Station [] Stations;

	//---------------------------------------------------------------
	// Commands
	//---------------------------------------------------------------
	public readonly Command<Station> OnStationChanged = new Command<Station>();
	public readonly Command<Track> OnTrackChanged = new Command<Track>();
	DateTime trackStartTime;

	//---------------------------------------------------------------
	// Accessors
	//---------------------------------------------------------------
	public int CurrentStationIdx { get; private set; }
	/// <summary>
	/// Stations must be non-empty and the current station must keep at least one track, or these
	/// accessors throw.
	/// </summary>
	public Station CurrentStation { get { return Stations[CurrentStationIdx]; } }

	public int CurrentTrackIdx { get; private set; }
	public Track CurrentTrack { get { return CurrentStation.Tracks[CurrentTrackIdx]; } }

	public bool IsPaused { get; private set; }

	//---------------------------------------------------------------
	// Unity Messages
	//---------------------------------------------------------------
	protected void Start () 
	{
		// Filtering has to happen before the random pick, so the index is drawn from the tracks
		// that remain.
		FilterStations();
		
		// Refresh player pref caches in case the current music state has changed 
		// from when we started playing the previous track (maybe in the airship).
		PlayerPrefKeys.RefreshCaches();
				
		// pick random starting station and track
		CurrentStationIdx = UnityEngine.Random.Range(0, Stations.Length);
		CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);
		
		// The track starts from its beginning rather than a random offset.
		PlayTrack(false);
	}

	protected void Update()
	{
		if(!PlayerPrefKeys.MusicEnabledValueCached)
		{
			return;
		}
		// Only a track that Sound reports as finished moves the radio on, so a paused or stopped
		// track stays put.
		if (!IsPaused && App.Instance.Sound.MusicState == Sound.MusicStates.Finished)
		{
			DoNextTrack();
		}
	}

	//---------------------------------------------------------------
	// Radio Controls
	//---------------------------------------------------------------
	public void PlayPause()
	{
		// if actually playing a track, send an analytics message with current listen time
		if (App.Instance.Sound.MusicState == Sound.MusicStates.Play && CurrentTrack != null)
		{
			PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, CurrentTrack.Name, "Pause", (DateTime.UtcNow - trackStartTime).TotalSeconds);
		}

		App.Instance.Sound.ToggleMusicPaused();
		// This is read back from Sound rather than flipped, because Sound ignores pause requests
		// when the music is stopped or finished.
		IsPaused = (App.Instance.Sound.MusicState == Sound.MusicStates.Pause);
	}
	

	void FilterStations()
	{
		// Expiry is checked against the later of server time and local UTC, so setting the device
		// clock back cannot keep an expired track.
		DateTime latestNow = ServerTime.Instance.GetCurrentTime();
		DateTime utcNow = DateTime.UtcNow;
		
		if(utcNow > latestNow)
			latestNow = utcNow;
		
		foreach(Station station in Stations)
		{
			// This replaces each station's array, so filtered-out tracks are gone for the rest of
			// this component's life.
			station.Tracks = Array.FindAll(station.Tracks, delegate(Track track)
	        {
				
				bool pass = true;
				if(track.ExpiryYear > 0)
				{
					DateTime expiryDate = new DateTime(track.ExpiryYear, track.ExpiryMonth, track.ExpiryDay);
					pass = latestNow < expiryDate;
				}
				
	            return pass;
	        });
			
		}
	}
	
	public void NextStation()
	{
		if (!PlayerPrefKeys.MusicEnabledValueCached)
			return;
		// Station changes are ignored while paused or while music is disabled.
		if (IsPaused)
			return;

		// increment station index, wrapping around if required
		CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx + 1, Stations.Length);
		
		// randomise next track index in new station
		CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);
		OnStationChanged.Fire(CurrentStation);
		
		PlayTrack();
		
	}

	public void PrevStation()
	{
		if (!PlayerPrefKeys.MusicEnabledValueCached)
			return;
		if (IsPaused)
			return;

		// decrement station index, wrapping around if required
		CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx - 1, Stations.Length);

		// randomise prev track index in new station
		CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);
		OnStationChanged.Fire(CurrentStation);
		
		PlayTrack();
	}

	public void NextTrack()
	{
		// if actually playing a track, send an analytics message with current listen time
		if (!IsPaused && CurrentTrack != null)
		{
			// Listen time is measured from trackStartTime, which PlayTrack sets. A track started
			// 90 s ago reports 90.0.
			PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, CurrentTrack.Name, "Next", (DateTime.UtcNow - trackStartTime).TotalSeconds);
		}
		
		DoNextTrack();
	}

	/// <summary>
	/// Update also calls this when a track ends on its own, so a natural finish sends no analytics.
	/// </summary>
	void DoNextTrack()
	{
		if (!PlayerPrefKeys.MusicEnabledValueCached)
			return;

		// increment track index, wrapping around if required
		CurrentTrackIdx = (int)Mathf.Repeat(CurrentTrackIdx + 1, CurrentStation.Tracks.Length);
		PlayTrack();
	}

	public void PrevTrack()
	{
		// if actually playing a track, send an analytics message with current listen time
		if (!IsPaused && CurrentTrack != null)
		{
			PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, CurrentTrack.Name, "Previous", (DateTime.UtcNow - trackStartTime).TotalSeconds);
		}
		
		if (!PlayerPrefKeys.MusicEnabledValueCached)
			return;

		// decrement track index, wrapping around if required
		CurrentTrackIdx = (int)Mathf.Repeat(CurrentTrackIdx - 1, CurrentStation.Tracks.Length);
		PlayTrack();
	}

	void PlayTrack(bool randomiseStart = true, float crossFade = 0.65f)
	{
		if (!PlayerPrefKeys.MusicEnabledValueCached)
			return;

		// The static is posted as music, so it plays even when the sound-effects preference is
		// off.
		App.Instance.Sound.Play("Radio_Static", null, true);

		trackStartTime = DateTime.UtcNow;
		
		App.Instance.Sound.PlayMusic(CurrentTrack.Event);
		// This fires whether or not PlayMusic succeeded.
		OnTrackChanged.Fire(CurrentTrack);
	}
}
