/*
 * Front end for the app's radio. Start shows the current track and station, then follows change
 * events until destruction. The next, previous and play buttons call the radio manager and play a
 * pop effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioWidget : MonoBehaviour
{
    public Text RadioTrack;
    public Text RadioArtist;
    public Image RadioStationIcon;
    public Sprite Play;
    public Sprite Pause;
    public Image PlayPauseButton;
	public Pop NextPop;
	public Pop PrevPop;
	public Pop PlayPop;
	
	protected void Start()
	{
		TrackChanged(App.Instance.RadioManager.CurrentTrack);
        StationChanged(App.Instance.RadioManager.CurrentStation);
        App.Instance.RadioManager.OnTrackChanged.AddListener(TrackChanged);
        App.Instance.RadioManager.OnStationChanged.AddListener(StationChanged);
	}
	
	protected void OnDestroy()
	{
		App.Instance.RadioManager.OnTrackChanged.RemoveListener(TrackChanged);
        App.Instance.RadioManager.OnStationChanged.RemoveListener(StationChanged);
	}
	
    public void Radio_Next()
    {
        App.Instance.RadioManager.NextTrack();
		NextPop.PopBegin(true);
    }

    public void Radio_Prev()
    {
        App.Instance.RadioManager.PrevTrack();
		PrevPop.PopBegin(true);
    }

    public void Radio_Play()
    {
        App.Instance.RadioManager.PlayPause();
        // Runs after PlayPause, so the button shows the Play sprite while paused and the Pause
        // sprite while playing.
        this.PlayPauseButton.sprite = App.Instance.RadioManager.IsPaused ? Play : Pause;
		PlayPop.PopBegin(true);
    }

    private void TrackChanged(Radio.Track track)
    {
		// Null tracks and stations are ignored, which keeps the last shown text and icon; each
		// label and the icon are optional.
		if (track == null) return;

        if (RadioTrack != null)
            this.RadioTrack.text = track.Name;

        if (RadioArtist != null)
            this.RadioArtist.text = track.Artist;
    }

    private void StationChanged(Radio.Station station)
    {
		if(station == null) return;

        if (RadioStationIcon != null)
            this.RadioStationIcon.sprite = station.Icon;
    }
}
