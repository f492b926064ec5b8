using com.torvinex.pangolin.config;
using UnityEngine;

/// <summary>
/// Shows a reward on the display that fits its kind: an amount of a resource, a buff, a drone or a skin's spray can.
/// </summary>
public class RewardProxy : MonoBehaviour
{
    [SerializeField] private ResourceSymbol resourceSymbol;
    [SerializeField] private ResourceBoostSymbol boostSymbol;
    [SerializeField] private DroneItem droneItem;
    [SerializeField] private SprayCanItem sprayCanItem;

    /// <summary>
    /// Shows the reward here; the displays of the other kinds are hidden.
    /// </summary>
    public void Set(Reward reward)
    {
        Component shown = DisplayFor(reward);
        foreach (Component display in new Component[] { resourceSymbol, boostSymbol, droneItem, sprayCanItem })
        {
            if (display)
            {
                display.gameObject.SetActive(display == shown);
            }
        }
        if (shown)
        {
            Show(shown, reward);
        }
    }

    /// <summary>
    /// A copy of the display that fits the reward, showing it; null when there is none for its kind.
    /// </summary>
    public GameObject CloneInner(Reward reward)
    {
        Component display = DisplayFor(reward);
        if (!display)
        {
            return null;
        }
        Component copy = Instantiate(display, display.transform.position, display.transform.rotation);
        Show(copy, reward);
        return copy.gameObject;
    }

    private Component DisplayFor(Reward reward)
    {
        if (reward is CurrencyReward)
        {
            return resourceSymbol;
        }
        if (reward is PlayerBuffReward)
        {
            return boostSymbol;
        }
        if (reward is DroneReward)
        {
            return droneItem;
        }
        if (reward is SkinReward)
        {
            return sprayCanItem;
        }
        return null;
    }

    private static void Show(Component display, Reward reward)
    {
        var currencyReward = reward as CurrencyReward;
        if (currencyReward != null && currencyReward.Currency != null)
        {
            ((ResourceSymbol)display).Set(currencyReward.Currency.type, RewardUtil.GetModifiedRewardAmountAtCurrentLevel(currencyReward));
        }

        var buffReward = reward as PlayerBuffReward;
        if (buffReward != null)
        {
            ((ResourceBoostSymbol)display).Set(buffReward.PlayerBuff);
        }

        var droneReward = reward as DroneReward;
        if (droneReward != null)
        {
            int stars = App.Instance.Profile.Garage.GetStarLevel(droneReward.Drone) + 1;
            ((DroneItem)display).Setup(droneReward.Drone, stars, level: 1, isLocked: false, isBlurry: false);
        }

        var skinReward = reward as SkinReward;
        if (skinReward != null)
        {
            var sprayCan = (SprayCanItem)display;
            sprayCan.Setup(skinReward.Skin);
            sprayCan.SetState(SprayCanItem.State.Available);
        }
    }
}
