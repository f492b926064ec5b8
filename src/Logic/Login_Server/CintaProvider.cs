/*
 * Keeps the device cinta in environment prefs and supplies it to login commands. When a
 * pending-restore cinta is set, Populate uses it instead of the stored one. Writes to Cinta are
 * dropped while the provider is disabled, but reads always return the stored value or an empty
 * string.
 */
using UnityEngine;
using FyberPlugin;

public class CintaProvider : AuthTokenProvider {
  private const string CINTA_KEY = "CINTA";
  private const string PENDING_RESTORE_CINTA = "PENDING_RESTORE_CINTA";

  public string Cinta{
    get{
      return EnvironmentPrefs.GetString(CINTA_KEY, string.Empty);
    }
    set{
      if(Enabled){
        // While the provider is disabled, assignments are ignored and the stored cinta stays the
        // same.
        EnvironmentPrefs.SetString(CINTA_KEY, value);
      }
    }
  }

  public static string PendingRestoreCinta
  {
    get
    {
      return EnvironmentPrefs.GetString(PENDING_RESTORE_CINTA, string.Empty);
    }
    set
    {
      // Static and not gated by Enabled. Populate prefers any non-empty value stored here.
      EnvironmentPrefs.SetString(PENDING_RESTORE_CINTA, value);
    }
  }


  public override void Populate(AllInOneLoginCommand command)
  {
    string restorePending = PendingRestoreCinta;

    if (string.IsNullOrEmpty(restorePending))
    {
      command.Cinta = Cinta;
    }
    else
    {
      command.Cinta = PendingRestoreCinta;
    }
  }

    public static void ClearCinta()
    {
        // Deletes the key no matter what Enabled is, unlike the Cinta setter.
        EnvironmentPrefs.DeleteKey(CINTA_KEY);
    }
}
