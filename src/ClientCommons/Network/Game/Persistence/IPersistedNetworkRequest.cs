using com.torvinex.pangolin;
using com.torvinex.pangolin.commands;
using com.torvinex.rpc;
using System;

/// <summary>
/// And interface that can be implemented by network commands
/// that want to be persisted.  As far as treating this as an 
/// IAuditCommand and an INetworkCommand, it's important to remember
/// that the values given to you by these interfaces may or may not
/// reflect the time at which you are being loaded from the database.
/// </summary>
public interface IPersistedNetworkRequest : IAuditCommand, INetworkCommand
{
	/// <summary>
	/// Populates the request headers.
	/// </summary>
	void PopulateHeader(RequestHeader header);

	/// <summary>
	/// Returns true if this network request supersedes the given request
	/// and signals that we should replace to superseded one with this
	/// one.
	/// </summary>
	NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent);

	/// <summary>
	/// Returns the persisted type of the PBNetworkRequest. Must be a subtype
	/// that's known to the PBNetworkQueue.  Or null if this should not be
	/// considered for persistance.
	/// </summary>
	/// <returns>The persisted type.</returns>
	Type GetPersistedType();

	/// <summary>
	/// Saves this instance.
	/// </summary>
	BaseCommsPersistence Save();

	/// <summary>
	/// Load the specified item.
	/// </summary>
	/// <param name="item">Item.</param>
	void Load(BaseCommsPersistence item);

	/// <summary>
	/// Sets the current client config on this instance.
	/// </summary>
	void SetCurrentConfig();

	/// <summary>
	/// Gets the game config version.
	/// </summary>
	/// <value>The game config version.</value>
	string GameConfigVersion
	{
		// The interface offers only a getter, so callers cannot change the recorded version
		// through it. The value may reflect when the request was created rather than when it was
		// loaded.
		get;
	}

	/// <summary>
	/// Gets the lang config version.
	/// </summary>
	/// <value>The lang config version.</value>
	string LangConfigVersion
	{
		// Read-only like GameConfigVersion. It records the language config tied to this request.
		get;
	}

	/// <summary>
	/// Returns true if this instance wishes that server response is completed before the next send command is called.
	/// </summary>
	/// <returns><c>true</c>, if wait do dispatch was shoulded, <c>false</c> otherwise.</returns>
	bool ShouldWaitForDispatch();

	/// <summary>
	/// Has no return value, so any dispatched state lives only in the implementation.
	/// </summary>
	void MarkDispatched();

	bool DoesSendProfile();

	/// <summary>
	/// Returns bool only, so the caller cannot learn from this call why a request was rejected.
	/// </summary>
	bool IsValid();
}

/// <summary>
/// Members take implicit values 0 to 3 in declaration order, so inserting one in the middle
/// renumbers every member after it.
/// </summary>
public enum NetworkRequestSupercedability
{
	/// <summary>
	/// <b>DoesNotSupercede</b> - Does Not Supercede
	/// </summary>
	DoesNotSupercede,

	/// <summary>
	/// <b>Supercedes</b> - Supercedes
	/// </summary>
	Supercedes,

	/// <summary>
	/// <b>CannotGoFurtherBack</b> - Cannot Go Further Back
	/// </summary>
	CannotGoFurtherBack,

	/// <summary>
	/// <b>NewerShouldBeDiscarded</b> - Newer Should Be Discarded
	/// </summary>
	NewerShouldBeDiscarded
}
