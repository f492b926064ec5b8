/*
 * Keeps a profile header in sync: picture, name, level, XP bar, league score multiplier and trophy
 * icon. Start subscribes to profile load and player-detail events on the current-profile bus and
 * to the profile's resource changes, then draws once. Each bus event redraws through Refresh,
 * while resource changes update only the level and XP.
 */
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.events;
using UnityEngine;
using UnityEngine.UI;

public class ProfileWidget : MonoBehaviour
{
    [SerializeField]
    private Image ProfilePicture;

    [SerializeField]
    private Image Trophy;
    
    [SerializeField]
    private Text Name;

	[SerializeField]
	private Text 	Level;
	[SerializeField]
	private Slider 	XP;
	
	[SerializeField]
	private Text    ScoreMultiplierText;
	
	private PlayerProfile Profile;
	
    protected void Start()
    {
		Profile = App.Instance.Profile;
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<LoadEvent>(OnLoad);
		Profile.Resources.Changed.AddUnique(HandleResourcesChanged);
        App.Instance.ProfileUtil.CurrentProfileBus.AddListener<PlayerDetailsChangedEvent>(OnPlayerDetailsChanged);
        Refresh(App.Instance.Profile);
    }

    protected void OnDestroy()
    {
		App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<LoadEvent>(OnLoad);
        App.Instance.ProfileUtil.CurrentProfileBus.RemoveListener<PlayerDetailsChangedEvent>(OnPlayerDetailsChanged);
    }

    private void OnPlayerDetailsChanged(PlayerDetailsChangedEvent change)
    {
        Refresh(change.PlayerProfile);
    }

    private void OnLoad(LoadEvent load)
    {
        Refresh(load.profile);
    }

    private void Refresh(PlayerProfile profile)
    {
        // Events without a profile leave the previous display in place.
        if (profile == null) return;
        Profile = profile;

        if (ProfilePicture != null)
        {
            ResourceCache.LoadSpriteIntoImage(Profile.ProfileImage, this.ProfilePicture);
        }

        if (Name != null)
        {
            Name.text = Profile.Name;
        }

		// Forces a level and XP redraw; the handler checks only the type and does not use the
		// total and delta arguments.
		HandleResourcesChanged(ResourceType.Xp, 0, 0);
		
		// The multiplier text stays unchanged when no league room entry matches the profile.
		LeagueRoomEntryTemplate leagueRoomEntry = GameConfigHandler.Instance.GetLeagueRoomEntry(Profile);
		if(leagueRoomEntry != null)
		{
			ScoreMultiplierText.text = leagueRoomEntry.multiplier.ToString();
		}

	    LeagueRoomTemplate leagueRoom = GameConfigHandler.Instance.GetLeagueRoom(Profile);
		if (leagueRoom != null && this.Trophy != null)
		{
            ResourceCache.LoadSpriteIntoImage(leagueRoom.WheelIcon, this.Trophy);
		}
	}

	protected virtual void HandleResourcesChanged(ResourceType type, int total, int delta)
	{
		if (Profile == null) return;
		
		if (type != ResourceType.Xp && type != ResourceType.Level) return;
		
		if (Level != null && XP != null)
		{
			PlayerProfile profile = App.Instance.Profile;
			
			int level = profile.Resources.Level;
			int xp = profile.Resources.Get(ResourceType.Xp);
			
			PlayerLevelTemplate current = profile.Resources.LevelConfig;
			PlayerLevelTemplate next = profile.Resources.NextLevel;
			
			// Level and XP are read from App.Instance.Profile. The bar spans the current level's
			// threshold to the next level's threshold; for example, 100 and 250 with 175 XP fills
			// it halfway. At the last level the top is int.MaxValue, so the bar stays nearly
			// empty.
			XP.minValue = current.XpRequired;
			XP.maxValue = next == null ? int.MaxValue : next.XpRequired;
			XP.value = xp;
			
			Level.text = level.ToString();
		}		
	}

	public void ChangeName() 
	{
		// Opens the NameChange dialog prefab loaded from Resources.
		App.Instance.RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>("UIPrefabs/NameChange"));
	}
}
