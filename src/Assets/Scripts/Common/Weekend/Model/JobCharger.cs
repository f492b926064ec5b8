/*
 * Tracks a job charge as a float count of charges: stored progress plus the time it was last
 * banked. Reads project progress forward without changing state, advancing banks the elapsed
 * charge, and consuming subtracts one charge.
 */
using System;
using com.torvinex.logger;

public class JobCharger
{
    public JobCharger()
    {
        Reset();
    }

    public JobCharger(JobCharger jobCharger)
    {
        JobChargeTime = jobCharger.JobChargeTime;
        JobChargeProgress = jobCharger.JobChargeProgress;
    }

    public DateTime JobChargeTime { get; private set; }

    public float JobChargeProgress { get; private set; }

    public float GetJobChargeProgress(DateTime now, float multiplier)
    {
        int rechargeTime = GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;
        // With a 600-second recharge, 300 seconds elapsed, a 2x multiplier and 0.5 stored, this
        // returns 0.5 + 300 * 2 / 600 = 1.5.
        return JobChargeProgress + ((float)(now - JobChargeTime).TotalSeconds * multiplier / rechargeTime);
    }

    public void Reset()
    {
        JobChargeTime = ServerTime.Instance.GetCurrentTime();
        JobChargeProgress = 0;
    }

    public void Set(long jobChargeTsMs, float jobChargeProgress)
    {
        JobChargeTime = DateUtils.UnixMsToDateTime(jobChargeTsMs);
        JobChargeProgress = jobChargeProgress;
    }

    public void AdvanceJobChargeTime(DateTime targetTime, float multiplier)
    {
        TimeSpan elapsed = targetTime - JobChargeTime;

        string message = $"AdvanceJobChargeTime was at {JobChargeProgress}@{JobChargeTime} using {multiplier}x multipler ";

        int rechargeTime = GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;

        // Elapsed time is taken before this overwrite, so a later read at targetTime returns the
        // banked progress and a new multiplier applies from here.
        JobChargeTime = targetTime;

        float chargesElapsed = (float)elapsed.TotalSeconds / rechargeTime;
        JobChargeProgress += chargesElapsed * multiplier;

        message += $" advanced to {JobChargeProgress}@{JobChargeTime}";

        Logger.InfoCh("res", message);
    }

    public void ConsumeOneCharge()
    {
        // One whole charge is 1.0; nothing stops progress from going below zero.
        JobChargeProgress--;
    }
}
