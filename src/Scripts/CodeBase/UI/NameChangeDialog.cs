/*
 * Dialog where the player picks a display name and a profile picture. Start fills the name field
 * unless a new name is required, creates one picture per configured icon, selects the profile's
 * current one or a random one, and hides the radio and resources views, which Close shows again.
 * Update checks the name length each frame against the configured limits and enables the ready
 * button only for valid names. Ready saves name and picture, clears the new-name requirement and
 * closes.
 */
using System.Collections.Generic;
using System.Linq;
using com.torvinex.pangolin.config;
using com.torvinex.logger;
using pangolin;
using UnityEngine;
using UnityEngine.UI;

public class NameChangeDialog : BaseDialog
{
	[SerializeField]
	ProfilePicture		ProfilePicturePrefab = null;
	[SerializeField]
	Transform			ProfilePictureGrid = null;
	[SerializeField]
	InputField			InputField = null;
	[SerializeField]
	Image				CheckMark = null;
	[SerializeField]
	ButtonSymbol		ReadyButton = null;
	[SerializeField]
	string[]			AvailableIcons = null;

	[SerializeField]
	private Text problemExplanation = null;
	
	PlayerProfile		Profile = null;
	ProfilePicture		SelectedProfilePicture = null;
	/// <summary>
	/// Last validity shown on screen; starts true so the first invalid frame disables the check
	/// mark and button.
	/// </summary>
	bool				inputTextCorrect = true;
	
	List<ProfilePicture> ProfilePictureInstances = new List<ProfilePicture>();
	public readonly Command<ProfilePicture> ProfilePictureSelected = new Command<ProfilePicture>();

	protected override void Start()
	{
		base.Start();
		// Each typed character goes through the name validator, and the field uses the char it
		// returns.
		InputField.onValidateInput += OnValidateInput;
		Profile = App.Instance.Profile;
		ProfilePictureSelected.AddListener(OnProfilePictureSelected);
		if (problemExplanation)
		{
			problemExplanation.text = string.Empty;
		}
		
		if (!string.IsNullOrEmpty(Profile.Name) && !Profile.RequireNewName)
		{
			InputField.text = Profile.Name;
		}
		bool BreakAfterThisPass = false;
		foreach (string IconPath in AvailableIcons)
		{
			ProfilePicture InstancePicture = Instantiate(ProfilePicturePrefab);
			InstancePicture.transform.SetParent(ProfilePictureGrid, false);
			InstancePicture.SetIcon(IconPath,ProfilePictureSelected);
			if (Profile.ProfileImage == IconPath)
			{
				BreakAfterThisPass = true;
				// Firing the command runs OnProfilePictureSelected, which sets
				// SelectedProfilePicture.
				ProfilePictureSelected.Fire(InstancePicture);
			}
			ProfilePictureInstances.Add(InstancePicture);
		}
		// If no icon matches the profile's image, a random picture is selected.
		if (BreakAfterThisPass == false || SelectedProfilePicture == null)
		{
			ProfilePictureSelected.Fire(ProfilePictureInstances[Random.Range(0, ProfilePictureInstances.Count)]);
		}

		if (App.Instance.RadioView != null)
		{
			App.Instance.RadioView.SetActive(false);
		}

		if (App.Instance.ResourcesView != null)
		{
			App.Instance.ResourcesView.SetActive(false);
		}
	}

	private char OnValidateInput(string text, int charIndex, char addedChar)
	{
		char newChar = CharUtils.ValidateNameInput(text, charIndex, addedChar);
		return newChar;
	}

	public override void Close()
	{
		if (App.Instance.RadioView != null)
		{
			App.Instance.RadioView.gameObject.SetActive(true);
		}

		if (App.Instance.ResourcesView != null)
		{
			App.Instance.ResourcesView.gameObject.SetActive(true);
		}

		base.Close();
	}

	protected override void Update()
	{
		base.Update();
		var ourNameConfig = GameConfigHandler.Instance.Data.NameConfig;
		bool inputTextValid = true;
		string newInputText = InputField.text;
		if (newInputText.Length < ourNameConfig.MinimumCharacters)
		{
			if (problemExplanation)
			{
				Lang.SetTran(problemExplanation, "namechange-problem-tooshort", "Name too short");
			}
			
			inputTextValid = false;
		}
		else if (newInputText.Length > ourNameConfig.MaximumCharacters)
		{
			// Overlong text is cut to the maximum and still counts as valid.
			InputField.text = newInputText.Substring(0, ourNameConfig.MaximumCharacters);
		}
		// The check mark, button and message change only when validity flips, not every frame.
		if (inputTextCorrect != inputTextValid)
		{
			CheckMark.enabled = inputTextValid;
			ReadyButton.Interactable = inputTextValid;

			if (inputTextValid && problemExplanation)
			{
				problemExplanation.text = string.Empty;
			}
			inputTextCorrect = inputTextValid;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ProfilePictureSelected.RemoveListener(OnProfilePictureSelected);
	}

	private void OnProfilePictureSelected(ProfilePicture selectedProfile)
	{
		// Deselects the previous picture before highlighting the new one, so at most one is
		// highlighted.
		if (SelectedProfilePicture != null)
		{
			SelectedProfilePicture.Select(false);
		}
		SelectedProfilePicture = selectedProfile;

		if (SelectedProfilePicture != null)
		{
			SelectedProfilePicture.Select(true);
		}
	}
	
	public void Ready()
	{
		var ourNameConfig = GameConfigHandler.Instance.Data.NameConfig;
		// Trims again in case the text exceeded the maximum since the last Update.
		string text = InputField.text.Substring(0, Mathf.Min(InputField.text.Length, ourNameConfig.MaximumCharacters));

		Profile.SetNameAndProfileImage(text, SelectedProfilePicture.Path);
		// The flag is written and the profile marked dirty only when it was set.
		if (Profile.RequireNewName)
		{
			Profile.RequireNewName = false;
			Profile.MarkDirty();
		}
		Close();
	}

	protected override bool CanCloseFromEscKey
	{
		get
		{
			return true;
		}
	}
}
