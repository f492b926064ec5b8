/*
 * Login start modes, plus a source of default and per-environment login configurations keyed by
 * string.
 */
using System.Collections.Generic;

public enum LoginStartMode
{
	Online,
	DevLogin,
	Offline,
	Mock
}

public interface IEnvLogins
{
	LoginStartMode StartMode {get;set;}
	LoginConfig DefaultLogin{get;}
	Dictionary<string, LoginConfig> EnvironmentLogins { get; }
}
