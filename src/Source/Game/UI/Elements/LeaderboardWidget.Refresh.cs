/*
 * Rebuilds the league list in one coroutine that reads and resets shared widget state
 * (activeEntries, PlayerElement, showStickyPlayer) and clears leaderboardRefreshTask when it
 * finishes. The elements are first laid out in their last-seen order. The coroutine waits, moves
 * and retallies any entries whose ranks changed, then sets the final rank texts. SetupLeague fills
 * the header and boss row from the league room config before any entries are built.
 */
using System.Collections;
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using DG.Tweening;
using UnityEngine;

public partial class LeaderboardWidget
{
    /// <summary>
    /// Shows the league room: its players stand first where the player last saw them (the scores seen then), then
    /// those who moved slide to their new places while their scores count up, the view following the player.
    /// What is shown is remembered as seen.
    /// </summary>
    private IEnumerator LeaderboardRefreshTask(List<LeagueRoomEntryModel> entries)
    {
        GameObjectUtils.SetActiveIfExists(LoadingRoot, false);
        SetupLeague();

        var leagueRoom = App.Instance.Network.LeagueRoom;
        // Seen scores are keyed by Clide; an entry with no seen score falls back to its current
        // score, so a newcomer starts where it now stands.
        var previousSeenScores = leagueRoom.GetSeenLeagueScores();
        // The debug flag alters the seen scores so that some entries move even when nothing
        // changed.
        if (debugAlwaysMoveSomeEntries)
        {
            MockPreviousSeenScores(entries, previousSeenScores);
        }

        // Both lists copy the same entry objects, so IndexOf below finds each entry's new place by
        // reference.
        var newOrder = new List<LeagueRoomEntryModel>(entries);
        SortByScore(newOrder);
        var previousOrder = new List<LeagueRoomEntryModel>(entries);
        SortByPreviousOrCurrentScore(previousOrder, previousSeenScores);

        // Elements from any earlier refresh are destroyed, and PlayerElement stays null unless the
        // player's Clide is among the entries.
        foreach (var element in activeEntries)
        {
            Destroy(element.gameObject);
        }
        activeEntries.Clear();
        PlayerElement = null;

        // moved keeps the largest rank change of any entry: an entry seen at rank 5 that is now
        // rank 2 makes it at least 3. It sets the shuffle duration below.
        int moved = 0;
        var newScores = new Dictionary<LeaderboardElement, long>();
        for (int prevRank0 = 0; prevRank0 < previousOrder.Count; prevRank0++)
        {
            var entry = previousOrder[prevRank0];
            long seenScore;
            if (!previousSeenScores.TryGetValue(entry.Clide, out seenScore))
            {
                seenScore = entry.Score;
            }
            int rank = newOrder.IndexOf(entry) + 1;
            bool isPlayer = entry.Clide == App.Instance.Profile.GetServerOrLocalClide();

            var element = Instantiate(LeaderboardElementPrefab, LeaderboardContent, false);
            element.Clide = entry.Clide;
            // Each element starts out showing its seen score and previous rank, while its new rank
            // and target score are stored for the animation.
            element.Set(rank, seenScore, entry.Name, entry.PortraitSprite, entry.Level, isPlayer, prevRank0 + 1, true);
            activeEntries.Add(element);
            newScores[element] = entry.Score;
            if (rank != prevRank0 + 1)
            {
                moved = System.Math.Max(moved, System.Math.Abs(rank - (prevRank0 + 1)));
            }
            if (isPlayer)
            {
                PlayerElement = element;
                // The stickies show the same row as the player's element, so they match it before
                // anything moves.
                foreach (var sticky in new[] { TopSticky, BottomSticky })
                {
                    if (sticky != null)
                    {
                        sticky.Set(rank, seenScore, entry.Name, entry.PortraitSprite, entry.Level, true, prevRank0 + 1, true);
                    }
                }
            }
        }

        // Layout and scroll use the previous order, so the view opens on the player's old place.
        SortByPrevRank(activeEntries);
        LayoutEntries();
        ScrollRect.verticalNormalizedPosition = GetNormalizedScrollPosition(GetPlayerIndex(activeEntries));
        showStickyPlayer = true;

        yield return new WaitForSeconds(initialDuration);

        if (moved > 0)
        {
            // Each mover's StartMoving is waited for in turn, one after another.
            var movers = activeEntries.FindAll(e => e.RankNumber != e.PrevRankNumber);
            foreach (var element in movers)
            {
                yield return element.StartMoving();
            }

            // The shuffle lengthens with the distance travelled: with a base of 0.5 and 0.1 per
            // entry, a move of 3 places takes 0.8 seconds.
            float duration = shuffleDurationBase + shuffleDurationPerEntry * moved;
            SortByRank(activeEntries);
            AnimateEntries(duration);
            foreach (var element in activeEntries)
            {
                // Only entries whose seen score differs from the new one count up; the rest keep
                // the score already shown.
                long seenScore = previousSeenScores.ContainsKey(element.Clide) ? previousSeenScores[element.Clide] : newScores[element];
                if (seenScore != newScores[element])
                {
                    element.TweenScore(seenScore, newScores[element], duration);
                }
            }
            if (trackPlayerDuringMovement)
            {
                // The scroll tweens to the player's index in the new order, over the same duration
                // as the shuffle.
                DOTween.To(() => ScrollRect.verticalNormalizedPosition, p => ScrollRect.verticalNormalizedPosition = p,
                           GetNormalizedScrollPosition(GetPlayerIndex(newOrder)), duration).SetEase(scrollEasing);
            }

            yield return new WaitForSeconds(duration);

            foreach (var element in movers)
            {
                yield return element.StopMoving();
            }
        }
        else
        {
            // With no rank changes the new scores are set at once, without any count-up.
            foreach (var element in activeEntries)
            {
                element.SetScore(newScores[element]);
            }
        }

        SetRankTextsFromPositions();
        foreach (var element in activeEntries)
        {
            element.ActivateRankChange();
        }

        // The current scores become the seen ones, so the next refresh starts from what was shown
        // now.
        leagueRoom.SetSeenLeagueScores(GetLeagueScores(entries));
        leaderboardRefreshTask = null;
    }

    private void SetupLeague()
    {
        var profile = App.Instance.Profile;
        LeagueRoomTemplate room = GameConfigHandler.Instance.GetLeagueRoom(profile);
        // With no room in the config, the header and boss row keep whatever they showed before.
        if (room == null)
        {
            return;
        }
        Lang.SetTran(LeagueName, room.Name);
        ResourceCache.LoadSpriteIntoImage(room.GangIcon, LeagueImage);
        if (LeaderboardBossElement != null)
        {
            // The last argument says whether the player's league tier is above this room's tier.
            LeaderboardBossElement.SetForBoss(room.BossScoreToBeat, Lang.Tran(room.BossName), room.BossPortrait,
                                              Lang.Tran(room.Subtitle), room.GangIcon, profile.LeagueTier > room.Tier);
        }
    }
}
