using System;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's notice of a video offer, with the time left on it when the offer has a timer.
/// </summary>
public class VideoNotification : MonoBehaviour
{
    public Text Timer;

    private VideoEntryTO entry;

    public void Set(VideoEntryTO videoEntry)
    {
        entry = videoEntry;
        Timer.gameObject.SetActive(entry != null && entry.HasTimer);
        if (entry == null)
        {
            SetActive(false);
        }
    }

    /// <summary>
    /// The time left on the offer's timer; null when it has none or it has run out.
    /// </summary>
    public TimeSpan? GetTimeRemaining()
    {
        if (entry == null || !entry.HasTimer)
        {
            return null;
        }
        int seconds = entry.UnixEventEndSecs - DateUtils.DateTimeToUnixSecs(DateTime.UtcNow);
        return seconds > 0 ? TimeSpan.FromSeconds(seconds) : (TimeSpan?)null;
    }

    public void SetTimer(TimeSpan? remaining)
    {
        Timer.text = remaining.HasValue ? DateUtils.CreateShortTimeSpanString(remaining.Value) : string.Empty;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
