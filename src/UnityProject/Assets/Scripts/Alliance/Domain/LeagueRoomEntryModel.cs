/*
 * Wraps one league-room row, copying its clide, score and player info from a transfer object. It
 * derives a display name, a portrait path and a level, with fallbacks when player info is absent.
 */
using com.torvinex.pangolin.model;

public class LeagueRoomEntryModel {
	public LeagueRoomEntryModel() {
	}

	public LeagueRoomEntryModel(LeagueRoomEntryTO roomEntryTO) {
		this.Clide = roomEntryTO.Clide;
		this.Score = roomEntryTO.Score;
		this.PlayerInfo = roomEntryTO.PlayerInfo;
	}

	public string Clide { get; private set; }
	public long Score { get; private set; }
	public LeagueRoomPlayerInfoTO PlayerInfo { get; private set; }

	public string Name {
		get {
			if(this.PlayerInfo != null) {
				// The local player always sees their own raw name. Other players see the sanitised
				// name when one is stored, which happens only when sanitizing changed the name.
				if(string.IsNullOrEmpty(this.PlayerInfo.SanitisedName) || this.Clide == App.Instance.Profile.GetServerOrLocalClide()) {
					return this.PlayerInfo.Name;
				}

				return this.PlayerInfo.SanitisedName;
			}

			// A row with no player info shows its clide as the name.
			return this.Clide;
		}
	}

	public string PortraitSprite {
		get {
			if(this.PlayerInfo != null) {
				return this.PlayerInfo.ProfileImage;
			}

			return "ProfileImages/missing";
		}
	}

	public int Level {
		get {
			if(this.PlayerInfo != null) {
				return this.PlayerInfo.Level;
			}
			else {
				return 1;
			}
		}
	}

	public void SetPlayerInfo(LeagueRoomPlayerInfoTO playerInfo) {
		this.PlayerInfo = playerInfo;
	}
}
