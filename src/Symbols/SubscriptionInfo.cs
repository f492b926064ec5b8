using UnityEngine;
using com.torvinex.pangolin.config;

namespace UI.Subscription
{
	public class SubscriptionInfo : MonoBehaviour {
		[SerializeField] private UnityEngine.UI.Text name = null;

		public void Setup(SubscriptionReward subscriptionReward){
			var one = subscriptionReward.subscriptionConfig;

			if (one != null && this.name && one.name != null) {
				this.name.text = Lang.Tran(one.name);
			}
		}
	}
}
