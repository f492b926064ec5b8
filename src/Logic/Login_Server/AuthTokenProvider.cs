using System.Collections;

/// <summary>
/// Class to handle the storage of user identity above the client device level.
/// </summary>
public abstract class AuthTokenProvider
{
    public bool LoadingCredentials;
  /// <summary>
  /// Copies this provider's token onto the login command.
  /// </summary>
  public abstract void Populate(AllInOneLoginCommand command);

  public bool Enabled { get; set; }

  protected virtual void DoLoadCredentials() { }

  /// <summary>
  /// DoLoadCredentials runs synchronously, so LoadingCredentials is true only during that call; the
  /// coroutine then yields one frame.
  /// </summary>
  public IEnumerator LoadCredentials()
  {
    LoadingCredentials = true;
    DoLoadCredentials();
    LoadingCredentials = false;
    yield return null;
  }
}
