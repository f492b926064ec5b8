/*
 * Keeps the player's purchased subscriptions and turns them into periodic chest rewards and a
 * timed player buff. The list is loaded from and written to the profile transfer object; adding a
 * subscription validates it, applies its buff and then tries to claim rewards. Rewards are counted
 * in fixed periods of the config's redeem length, and each chest award is recorded on the
 * subscription so later claims start after it. Expired subscriptions are pruned when the profile
 * is written, when a game ends, and once a sent profile includes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.logger;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;

namespace com.torvinex.pangolin.model
{
	public class PlayerSubscriptions : IDisposable, IProfileComponent
	{
		private readonly List<CurrentSubscription> currentSubscriptions = new List<CurrentSubscription>();
		private readonly PlayerProfile profile;

		/// <summary>
		/// Listens on the profile's event bus from construction; Dispose must be called to detach
		/// both handlers.
		/// </summary>
		public PlayerSubscriptions(PlayerProfile playerProfile)
		{
			profile = playerProfile;
			profile.EventBus.AddListener<UserProfileSent>(HandleUserProfileSent);
			profile.EventBus.AddListener<GameEndedEvent>(HandleGameEnded);
		}

		public void Dispose()
		{
			profile.EventBus.RemoveListener<GameEndedEvent>(HandleGameEnded);
			profile.EventBus.RemoveListener<UserProfileSent>(HandleUserProfileSent);
		}

		public void PopulateFromTO(UserProfileTO userProfile)
		{
			currentSubscriptions.Clear();
			currentSubscriptions.AddRange(userProfile.CurrentSubscriptions);
		}

		public void PopulateToTO(UserProfileTO userProfile)
		{
			// The array is taken before pruning, so expired entries still go out in this transfer
			// object and are dropped only from the local list.
			userProfile.CurrentSubscriptions = currentSubscriptions.ToArray();
			PruneSubscriptions();
		}

		public bool DoesSubscriptionExist(string orderId)
		{
			return currentSubscriptions.Exists(sub => sub.orderId == orderId);
		}

		private void PruneSubscriptions()
		{
			var now = ServerTime.Instance.GetCurrentTimeLongMs();
			RemoveSubscriptions(sub => now >= sub.subscriptionExpiryTimestamp);
		}

		public void RemoveSubscriptions(Predicate<CurrentSubscription> shouldRemove)
		{
			// Walking backwards keeps indices valid after RemoveAt; each removal marks the profile
			// dirty.
			for (var i = currentSubscriptions.Count - 1; i >= 0; i--)
			{
				var sub = currentSubscriptions[i];
				if (shouldRemove(sub))
				{
					currentSubscriptions.RemoveAt(i);
					profile.MarkDirty();
					// Checked after removal, so the buff is taken away only when no other
					// subscription with the same config id is left.
					if (!IsSubscriptionConfigActive(sub.subscriptionConfigId))
					{
						var config = GameConfigHandler.Instance.Data.GetSubscriptionConfigById(sub.subscriptionConfigId);
						if (config != null)
						{
							SubscriptionRemoved(config);
						}
					}
				}
			}
		}

		private void SubscriptionRemoved(SubscriptionConfig config)
		{
			if (config.playerBuff != null && config.playerBuff.Tag != null)
			{
				// Copied to an array so buffs can be removed while iterating the matches.
				var subscriptionBuffs = profile.Buffs.FindByTag(config.playerBuff.Tag).ToArray();
				foreach (var buff in subscriptionBuffs)
				{
					profile.Buffs.RemoveBuff(buff);
				}
			}
			profile.EventBus.Fire(new SubscriptionRemovedEvent());
		}

		public void AddSubscription(SubscriptionReward subscriptionReward)
		{
			// Rejected when either timestamp is not positive, the order id is empty, the order id
			// is already stored, or the config is missing; each case is only logged.
			if (subscriptionReward.subscriptionStartTimestamp <= 0 || subscriptionReward.subscriptionExpiryTimestamp <= 0)
			{
				Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.subscriptionConfig_id, DateUtils.UnixMsToDateTime(subscriptionReward.subscriptionStartTimestamp), "to", DateUtils.UnixMsToDateTime(subscriptionReward.subscriptionExpiryTimestamp), "because times invalid");
			}
			else if (String.IsNullOrEmpty(subscriptionReward.orderId))
			{
				Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.subscriptionConfig_id, DateUtils.UnixMsToDateTime(subscriptionReward.subscriptionStartTimestamp), "to", DateUtils.UnixMsToDateTime(subscriptionReward.subscriptionExpiryTimestamp), "because null order id");
			}
			else if (DoesSubscriptionExist(subscriptionReward.orderId))
			{
				Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.orderId, subscriptionReward.subscriptionConfig_id, DateUtils.UnixMsToDateTime(subscriptionReward.subscriptionStartTimestamp), "to", DateUtils.UnixMsToDateTime(subscriptionReward.subscriptionExpiryTimestamp), "because it already exists");
			}
			else if (subscriptionReward.subscriptionConfig == null)
			{
				Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.orderId, subscriptionReward.subscriptionConfig_id, "Config id not valid");
			}
			else
			{
				currentSubscriptions.Add(new CurrentSubscription
				{
					subscriptionConfigId = subscriptionReward.subscriptionConfig_id,
					subscriptionStartTimestamp = subscriptionReward.subscriptionStartTimestamp,
					subscriptionExpiryTimestamp = subscriptionReward.subscriptionExpiryTimestamp,
					orderId = subscriptionReward.orderId
				});
				TryApplyPlayerBuff(subscriptionReward);
				profile.EventBus.Fire(new SubscriptionAddedEvent());
				profile.MarkDirty();
			}
			// Runs whether or not the subscription was added.
			TryClaimAnyReward();
		}

		private void TryApplyPlayerBuff(SubscriptionReward subscriptionReward)
		{
			var playerBuff = subscriptionReward.subscriptionConfig.playerBuff;
			if (playerBuff != null && playerBuff.Tag != null)
			{
				var blendingBuffs = profile.Buffs.FindByTag(playerBuff.Tag);
				// Remaining time is measured from now, and the buff is added for whole seconds:
				// 90,500 ms left gives 90.
				var remainingDurationMs = subscriptionReward.subscriptionExpiryTimestamp - ServerTime.Instance.GetCurrentTimeLongMs();
				var newBuffEndTime = ServerTime.Instance.GetCurrentTime().AddMilliseconds(remainingDurationMs);
				var shouldApply = true;
				if (blendingBuffs != null)
				{
					foreach (var buff in blendingBuffs.ToArray())
					{
						// Existing buffs with this tag that have no end time and end before the
						// new one are replaced; any other match blocks the new buff.
						var infiniteTimeBuff = (!buff.HasEndTime) && buff.EndTime < newBuffEndTime;
						if (infiniteTimeBuff)
						{
							profile.Buffs.RemoveBuff(buff);
							continue;
						}
						shouldApply = false;
						Logger.InfoCh("subscription", "There was already a subscription buff with the id ", subscriptionReward.subscriptionConfig_id, "ending at", blendingBuffs.First().EndTime,
							"so not adding a new one ending at ", newBuffEndTime);
					}
				}
				if (shouldApply)
				{
					profile.Buffs.AddBuff(playerBuff, (int) (remainingDurationMs/1000));
				}
			}
		}

		private void HandleGameEnded(GameEndedEvent obj)
		{
			PruneSubscriptions();
			TryClaimAnyReward();
		}

		/// <summary>
		/// RewardClaimedEvent fires at most once per call, however many subscriptions paid out.
		/// </summary>
		public void TryClaimAnyReward()
		{
			var didAwardChests = false;
			foreach (var currentSubscription in currentSubscriptions)
			{
				if (DoTryClaimAward(currentSubscription))
				{
					didAwardChests = true;
				}
			}
			if (didAwardChests)
			{
				profile.EventBus.Fire(new RewardClaimedEvent());
			}
		}

		/// <summary>
		/// Same as TryClaimAnyReward but limited to subscriptions of one config id.
		/// </summary>
		public void TryClaimReward(string subscriptionConfigId)
		{
			var didAwardChests = false;
			foreach (var currentSubscription in currentSubscriptions)
			{
				if (currentSubscription.subscriptionConfigId == subscriptionConfigId)
				{
					if (DoTryClaimAward(currentSubscription))
					{
						didAwardChests = true;
					}
				}
			}
			if (didAwardChests)
			{
				profile.EventBus.Fire(new RewardClaimedEvent());
			}
		}

		private bool DoTryClaimAward(CurrentSubscription sub)
		{
			var didAwardChests = false;
			var config = GameConfigHandler.Instance.Data.GetSubscriptionConfigById(sub.subscriptionConfigId);
			// Periods are epoch milliseconds divided by redeemPeriod seconds times 1000.
			var periodLength = config.redeemPeriod*1000;
			var now = ServerTime.Instance.GetCurrentTimeLongMs();
			if (now < sub.subscriptionStartTimestamp)
				return false;
			// Claiming stops at the expiry's period. Example: redeemPeriod 86400, start in period
			// 100, now in period 102 and nothing consumed gives periods 100 to 102, three periods
			// times periodRedeemLimit chests.
			var currentPeriod = Math.Min(now, sub.subscriptionExpiryTimestamp)/periodLength;
			// With consumed chests, claiming resumes one period after the latest consume
			// timestamp.
			var startPeriod = sub.consumedChests.Length > 0 ? sub.consumedChests.Max(cc => cc.consumeTimestamp)/periodLength + 1 : sub.subscriptionStartTimestamp/periodLength;

			if (startPeriod <= currentPeriod)
			{
				// listen to any chests awarded, so we can mark them in the sub as consumed
				var chestAwardedHandler = new Action<ChestAwardingEvent>(@event =>
				{
					// Every chest recorded during this call gets the same timestamp now, so the
					// next claim starts in the period after now.
					ArrayUtils.AddToArray(ref sub.consumedChests, new ConsumedChest
					{
						consumeTimestamp = now,
						rewards = @event.Rewards
					});
				});
				profile.EventBus.AddListener(chestAwardedHandler);
				try
				{
					for (; startPeriod <= currentPeriod; ++startPeriod)
					{
						for (int periodLeftover = 0; periodLeftover < config.periodRedeemLimit; ++periodLeftover)
						{
							Logger.InfoCh("subscription", "Awarding ", sub.orderId, config.id, "chest", config.periodChest_id,
								" consumePeriod", startPeriod, "/", currentPeriod, "(remaining", currentPeriod - startPeriod, ") number", periodLeftover);
							profile.AwardChest(config.periodChest, "Subscription", true, false);
							didAwardChests = true;
						}
					}
				}
				finally
				{
					// Removing in finally keeps the handler from recording chests awarded after
					// this call, even if awarding throws.
					profile.EventBus.RemoveListener(chestAwardedHandler);
				}
			}
			return didAwardChests;
		}

		private void HandleUserProfileSent(UserProfileSent @event)
		{
			var sentSubscriptions = @event.profileTo.CurrentSubscriptions;
			var now = ServerTime.Instance.GetCurrentTimeLongMs();
			// Drops only expired subscriptions whose order id appears in the profile that was
			// sent; unlike RemoveSubscriptions this does not touch buffs or fire events.
			var numRemoved = currentSubscriptions.RemoveAll(current => now >= current.subscriptionExpiryTimestamp && ArrayUtils.Exists(sentSubscriptions, sent => sent.orderId == current.orderId));
			if (numRemoved > 0)
			{
				profile.MarkDirty();
			}
		}

		/// <summary>
		/// True for an unexpired subscription of this config that has never been claimed, or whose
		/// latest consumed chest lies in an earlier period than now.
		/// </summary>
		public bool IsReadyToClaim(string subscriptionConfigId)
		{
			var currentTime = ServerTime.Instance.GetCurrentTimeLongMs();
			foreach (var sub in currentSubscriptions)
			{
				if (sub.subscriptionConfigId == subscriptionConfigId && currentTime < sub.subscriptionExpiryTimestamp)
				{
					var config = GameConfigHandler.Instance.Data.GetSubscriptionConfigById(sub.subscriptionConfigId);
					var periodLength = config.redeemPeriod*1000;
					var currentPeriod = currentTime/periodLength;
					if (sub.consumedChests.Length == 0)
					{
						// sub has not been claimed at all yet, and since it is active it can be claimed
						return true;
					}
					var lastConsumedPeriod = sub.consumedChests.Max(cc => cc.consumeTimestamp/periodLength);
					if (lastConsumedPeriod < currentPeriod)
					{
						// the time is such that a new period has begun, so can be collected.
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Matches on config id only, so an expired but not yet pruned subscription still counts.
		/// </summary>
		public bool IsSubscriptionConfigActive(string subscriptionId)
		{
			return currentSubscriptions.Exists(cs => cs.subscriptionConfigId == subscriptionId);
		}
	}
}
