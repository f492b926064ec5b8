/*
 * Serializable connection settings: host, port (default 443), SSL flag (default on), login method
 * and environment name. Copy makes a field-by-field copy. Equality and the hash cover loginBy,
 * host, port and SSL but not environment, so configs for different environments with the same
 * endpoint compare equal.
 */
using System;
using com.torvinex.rpc.userservice;

[Serializable]
public class LoginConfig
{
  public string                 host;
  public int                    port              = 443;
  public bool                   useSsl            = true;
  public LoginBy                loginBy           = LoginBy.UNKNOWN;

  public string environment;

  public LoginConfig Copy()
  {
    // Reassigning a field on the copy leaves the original's field unchanged.
    return (LoginConfig)this.MemberwiseClone();
  }


  protected bool Equals(LoginConfig other)
  {
    // environment is left out, so it plays no part in QuickLogin equality.
    return loginBy == other.loginBy && string.Equals(host, other.host) && port == other.port && useSsl == other.useSsl;
  }

  public override bool Equals(object obj)
  {
    if (ReferenceEquals(null, obj)) return false;
    if (ReferenceEquals(this, obj)) return true;
    if (obj.GetType() != this.GetType()) return false;
    return Equals((LoginConfig) obj);
  }

  public override int GetHashCode()
  {
    unchecked
    {
      // Hashes the same four fields Equals compares, so equal configs get equal hashes.
      var hashCode = (int) loginBy;
      hashCode = (hashCode*397) ^ (host != null ? host.GetHashCode() : 0);
      hashCode = (hashCode*397) ^ port;
      hashCode = (hashCode*397) ^ useSsl.GetHashCode();
      return hashCode;
    }
  }
}
