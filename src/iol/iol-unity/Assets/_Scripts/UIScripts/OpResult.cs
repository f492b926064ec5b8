/// <summary>
/// The result of a profile or garage operation: each operation's result enum (UpgradeResult,
/// UnlockVehicleResult, ...) starts with Success, so Success compares equal to any of them.
/// </summary>
public static class OpResult
{
    public const int Success = 0;
}
