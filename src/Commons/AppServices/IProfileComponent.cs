using System;
using com.torvinex.pangolin.model;

/// <summary>
/// A part of the player profile that reads from and writes to the profile transfer object.
/// </summary>
public interface IProfileComponent : IDisposable
{
	/// <summary>
	/// The two calls work on the same transfer object in opposite directions: From reads into this
	/// component, To writes back out.
	/// </summary>
	void PopulateFromTO(UserProfileTO userProfile);
	void PopulateToTO(UserProfileTO userProfile);
}
