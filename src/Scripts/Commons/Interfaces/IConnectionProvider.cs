using System;

/// <summary>
/// Connection Provider interface.
/// Implementations should prefetch configs and handle branching and multiple configurations.
/// </summary>
public interface IConnectionProvider
{
	/// <summary>
	/// Connects to the server based on a given setting. 
	/// </summary>
	/// <param name="loginConfig">Any given login specific parameters.</param>
	/// <param name="loginCallback">This should always be a valid callback function.</param>
	void Connect(LoginConfig loginConfig, Action<LoginResult> loginCallback);
}
