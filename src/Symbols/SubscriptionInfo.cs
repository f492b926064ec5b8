/*
 * Sets a label to the translated name from a subscription reward's config.
 */
using UnityEngine;
using com.torvinex.pangolin.config;

namespace UI.Subscription
{
	public class SubscriptionInfo : MonoBehaviour {
		[SerializeField] private UnityEngine.UI.Text name = null;

		public void Setup(SubscriptionReward subscriptionReward){
			var subscriptionConfig = subscriptionReward.subscriptionConfig;

			// The label is left unchanged when the config, the label or the config name is
			// missing.
			if (subscriptionConfig != null && this.name && subscriptionConfig.name != null) {
				this.name.text = Lang.Tran(subscriptionConfig.name);
			}
		}
	}
}
