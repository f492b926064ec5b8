/*
 * Shows a notification badge while the player's shop has new offers available. The state is
 * re-evaluated when the object is enabled and on every shop item activation, removal or
 * notification update event.
 */
using UnityEngine;
using com.torvinex.pangolin;
using com.torvinex.pangolin.events;

namespace com.torvinex.pangolin.ui
{
public class ShopSpecialOfferNotificationSwitcher : MonoBehaviour {
    [SerializeField] GameObject target = null;

	void Awake()
	{
        // Registered once in Awake, with gameObject passed as owner, so the listeners exist even
        // while the object is disabled.
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<ShopItemActivatedEvent>(this.HandleItemActivated, gameObject);
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<ShopItemRemovedEvent>(this.HandleItemRemoved, gameObject);
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<ShopItemNotificationUpdate>(this.HandleNotificationUpdate, gameObject);
    }
	
	void OnEnable()
	{
        UpdateNotification();
	}

    void HandleNotificationUpdate(ShopItemNotificationUpdate obj)
    {
        UpdateNotification();
    }

    void HandleItemActivated(ShopItemActivatedEvent activation)
    {
        UpdateNotification();
    }

    void HandleItemRemoved(ShopItemRemovedEvent activation)
    {
        UpdateNotification();
    }

    private void UpdateNotification()
    {
        GameObjectUtils.SetActiveIfExists(target, App.Instance.Profile.Shop.NewOffersAvailable);
    }
}
}
