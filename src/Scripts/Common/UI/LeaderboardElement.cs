/*
 * LeaderboardPlayer fills a row's picture, name and score from an entry model, each part only when
 * its flag asks. A null model changes nothing. Updating the name or picture plays a pop effect if
 * one is assigned.
 */
using System;
using com.torvinex.pangolin.model;
using UnityEngine;
using UnityEngine.UI;
using com.torvinex.pangolin.util;

[System.Serializable]
public class LeaderboardPlayer
{
    public Image ProfilePicture;
    public Text Name;
    public Text Score;
    public Pop Popper;

    /// <summary>
    /// force decides both name and picture, while the score always updates through its default.
    /// </summary>
    public void Set(LeagueRoomEntryModel playerTO, long score, bool force)
    {
        Set(playerTO, score, force, force);
    }

    public void Set(LeagueRoomEntryModel playerTO, long score, bool updateName = true, bool updatePicture = true, bool updateScore = true)
    {
        if (playerTO == null)
        {
            return;
        }

        if (updatePicture)
        {
            ResourceCache.LoadSpriteIntoImage(playerTO.PortraitSprite, this.ProfilePicture);
        }

        if (updateName)
        {
            this.Name.text = LeaderboardUtil.GetName(playerTO);
        }

        if (updateScore)
        {
            Score.text = ScoreTracker.GetCommaShortenedScore(score);
        }

        // The pop effect plays only for name or picture changes, so score-only updates stay
        // silent.
        if (updateName || updatePicture)
        {
            if (this.Popper != null)
            {
                this.Popper.PopBegin(true);
            }
        }
    }
}
