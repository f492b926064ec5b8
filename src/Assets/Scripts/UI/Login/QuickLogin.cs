/*
 * A saved login entry: username, environment, last-used time, the cinta from its last connection,
 * and an optional custom endpoint. Equality ignores lastUsed and cinta. Two entries match when
 * username and environment match and they either both lack a custom config or have equal configs.
 * LoginManager.AddLogin relies on this to merge duplicates.
 */
using System;

public class QuickLogin
{
    public string username;
    public DateTime lastUsed;
    public string environment;
    public String cinta;
    public LoginConfig customLogin;
    public QuickLogin()
    {
    }

    public bool isCustom {
        get
        {
            return (customLogin != null);
        }
    }

    public string GetDescription()
    {
        return string.Format("{0} on {1}", username, environment);
    }

    public string GetSubDescription()
    {
        if(customLogin!= null)
        {
            // Example: "dev.host:8443 SSL". The port and SSL values come from customLogin.
            return string.Format("{0}:{1} {2}", customLogin.host, customLogin.port, customLogin.useSsl?"SSL":"No SSL");
        }
        return string.Empty;
    }


    protected bool Equals(QuickLogin other)
    {
        // customLogin.Equals is reached only when isCustom is true, so customLogin is non-null
        // there.
        return string.Equals(username, other.username) && string.Equals(environment, other.environment) && isCustom == other.isCustom && (!isCustom || customLogin.Equals(other.customLogin));
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((QuickLogin) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The hash combines username, environment and customLogin, the same fields Equals
            // compares, using multiply-by-397 and xor. unchecked lets the multiply wrap around.
            var hashCode = (username != null ? username.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (environment != null ? environment.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (customLogin != null ? customLogin.GetHashCode() : 0);
            return hashCode;
        }
    }
}
