/*
 * Each frame, shows or hides up to three buff indicators from the profile's buff state and writes
 * their remaining amount. The timed boost shows a time string, and the two race-limited boosts
 * show a race count. An indicator is shown only when its remaining amount is above zero, its
 * configured tag is non-null, and the profile has an active buff with that tag. Indicators whose
 * object is not assigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimedPlayerBuffIndicators : MonoBehaviour
{
    [SerializeField]
    private GameObject TimedBoostObject;
    [SerializeField]
    private Text TimedBoostText;
    [SerializeField]
    private GameObject RaceLimitedBoostObject;
    [SerializeField]
    private Text RaceLimitedBoostText;

    [SerializeField]
    private GameObject RaceLimitedXpBoostObject;
    [SerializeField]
    private Text RaceLimitedXpBoostText;

    [SerializeField]
    private GameObject PlayerBuffShine;

    private void Update()
    {
        if (TimedBoostObject != null)
        {
            var currentTime = App.Instance.Profile.Buffs.GetRemainingTime(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);
            var shouldBeActive = currentTime.Ticks > 0 && GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag != null && App.Instance.Profile.Buffs.HasActiveBuff(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);

            // SetActive is only called when the state actually changes.
            if (TimedBoostObject.activeSelf != shouldBeActive)
                TimedBoostObject.SetActive(shouldBeActive);

            if (TimedBoostObject.activeSelf && TimedBoostText != null)
                TimedBoostText.text = DateUtils.CreateFriendlyTimeSpanString(currentTime, string.Empty, abbreviated: false);
        }

        if (RaceLimitedBoostObject != null)
        {
            var currentRaceCount = App.Instance.Profile.Buffs.GetRemainingRaceAmount(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);
            var shouldBeActive = currentRaceCount > 0 && GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag != null && App.Instance.Profile.Buffs.HasActiveBuff(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);

            if (RaceLimitedBoostObject.activeSelf != shouldBeActive)
                RaceLimitedBoostObject.SetActive(shouldBeActive);

            if (RaceLimitedBoostObject.activeSelf && RaceLimitedBoostText != null)
                RaceLimitedBoostText.text = currentRaceCount.ToString();
        }

        if (RaceLimitedXpBoostObject != null)
        {
            var currentRaceCount = App.Instance.Profile.Buffs.GetRemainingRaceAmount(GameConfigHandler.Instance.GlobalConfig.RaceLimitedXpBuffTag);
            var shouldBeActive = currentRaceCount > 0 && GameConfigHandler.Instance.GlobalConfig.RaceLimitedXpBuffTag != null && App.Instance.Profile.Buffs.HasActiveBuff(GameConfigHandler.Instance.GlobalConfig.RaceLimitedXpBuffTag);

            if (RaceLimitedXpBoostObject.activeSelf != shouldBeActive)
                RaceLimitedXpBoostObject.SetActive(shouldBeActive);

            if (RaceLimitedXpBoostObject.activeSelf && RaceLimitedXpBoostText != null)
                RaceLimitedXpBoostText.text = currentRaceCount.ToString();
        }

        if (PlayerBuffShine != null)
        {
            // The shine is on whenever the timed or the race-limited boost object is active; the
            // XP boost object does not affect it.
            PlayerBuffShine.SetActive((TimedBoostObject != null && TimedBoostObject.activeSelf) || (RaceLimitedBoostObject != null && RaceLimitedBoostObject.activeSelf));
        }
    }
}
