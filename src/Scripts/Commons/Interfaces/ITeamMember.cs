public enum Teams
{
	Friendly,
	Enemy,
	/// <summary>
	/// Alias with the same value as Friendly. Teams.Player == Teams.Friendly is true, and ToString
	/// may print either name.
	/// </summary>
	Player = Friendly
}

/// <summary>
/// Just describes an object that can "join a Team". 
/// Used for both friendly/enemy and multiplayer team.
/// </summary>
public interface ITeamMember
{
	Teams Team { get; }
}
