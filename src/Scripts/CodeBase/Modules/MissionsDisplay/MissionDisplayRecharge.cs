/*
 * Shows a countdown, fill bar and recharge multiplier for an empty mission slot. The multiplier
 * label is set on each enable; Update recomputes the time every frame, adding one full recharge
 * period per earlier slot given to Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionDisplayRecharge : MonoBehaviour
{
	public Text RechargeLabel;
	public Image RechargeFiller;
	public Text RechargeMultiplierLabel;
	
	private int rechargeCount = 0;
	
	public void Setup(int rechargeCount)
	{
		this.rechargeCount = rechargeCount;
	}

	private void OnEnable()
	{
		if (RechargeMultiplierLabel)
		{
			var multiplier = App.Instance.Profile.Buffs.GetJobRechargeRateMultiplier(ServerTime.Instance.GetCurrentTime());
			RechargeMultiplierLabel.text = Lang.Tran("multiplier-x-number-exclamation", "Multiplier", StringUtils.AddCommasToFloat(multiplier, 0), "x[Multiplier]!");
		}
	}
	
	protected void Update()
	{
		var time = App.Instance.Profile.Missions.GetTimeUntilNextJob();
		var fullTime = time;
		
		for (int i = 0; i < rechargeCount; ++i)
		{
			fullTime = fullTime.Add(new System.TimeSpan(0, 0, GameConfigHandler.Instance.GlobalConfig.JobRechargeSeconds));
		}
		
		RechargeLabel.text = DateUtils.CreateFriendlyTimeSpanString(fullTime);
		// E.g. 600 s recharge, offset 1 and 300 s until the next mission give 900 s, so the fill
		// is 1 - 900 / 1200 = 0.25.
		var percentage = 1f - Mathf.Clamp01((float)fullTime.TotalSeconds / (GameConfigHandler.Instance.GlobalConfig.JobRechargeSeconds * (rechargeCount + 1)));
		RechargeFiller.fillAmount = percentage;
	}
}
