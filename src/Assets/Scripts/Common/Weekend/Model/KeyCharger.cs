/*
 * Works the same way as the job charger, but for key charges and the key recharge interval. It
 * keeps a float progress and the time it was last banked, and reads extrapolate from that time.
 * Advancing banks the time since then, and consuming removes one key charge.
 */
using System;
using com.torvinex.logger;

public class KeyCharger
{
    public KeyCharger()
    {
        Reset();
    }

    /// <summary>
    /// Copies the time and progress as they are, without calling Reset, so a copy does not pick up
    /// the current server time.
    /// </summary>
    public KeyCharger(KeyCharger keyCharger)
    {
        KeyChargeTime = keyCharger.KeyChargeTime;
        KeyChargeProgress = keyCharger.KeyChargeProgress;
    }

    public DateTime KeyChargeTime { get; private set; }

    public float KeyChargeProgress { get; private set; }

    public float GetKeyChargeProgress(DateTime now, float multiplier)
    {
        int rechargeTime = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;
        // The recharge time is read from config at each call. With 1200 seconds, 600 elapsed and a
        // 1x multiplier, this adds 0.5 to KeyChargeProgress.
        return KeyChargeProgress + ((float)(now - KeyChargeTime).TotalSeconds * multiplier / rechargeTime);
    }

    public void Reset()
    {
        KeyChargeTime = ServerTime.Instance.GetCurrentTime();
        KeyChargeProgress = 0;
    }

    public void Set(long keyChargeTsMs, float keyChargeProgress)
    {
        KeyChargeTime = DateUtils.UnixMsToDateTime(keyChargeTsMs);
        KeyChargeProgress = keyChargeProgress;
    }

    public void AdvanceKeyChargeTime(DateTime targetTime, float multiplier)
    {
        TimeSpan elapsed = targetTime - KeyChargeTime;

        string message = $"AdvanceKeyChargeTime was at {KeyChargeProgress}@{KeyChargeTime} using {multiplier}x multipler ";

        int rechargeTime = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;

        // If targetTime is earlier than the stored time, elapsed is negative and progress drops.
        KeyChargeTime = targetTime;

        float chargesElapsed = (float)elapsed.TotalSeconds / rechargeTime;
        KeyChargeProgress += chargesElapsed * multiplier;

        message += $" advanced to {KeyChargeProgress}@{KeyChargeTime}";

        Logger.InfoCh("res", message);
    }

    public void ConsumeOneCharge()
    {
        KeyChargeProgress--;
    }
}
