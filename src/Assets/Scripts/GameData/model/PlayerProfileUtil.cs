using UnityEngine;
using System.IO;
using System.Text;
using System.Linq;
using raksha;
using System;
using com.torvinex.logger;
using com.torvinex.pangolin.events;
using com.torvinex.pangolin.network;
using com.torvinex.pangolin.model;
using com.torvinex.eventbus;

public class PlayerProfileUtil
{
    public const string UserProfilePath = "/UserProfile.sav";
    public const string UserProfileTempPath = "/UserProfile.sav.temp";
    public const string UserProfileBackupPath = "/UserProfileAlt.sav";
    public const string UserProfileBackup2Path = "/UserProfileAlt2.sav";

    private PlayerProfile _profile;
    public bool NeedsSaving;
    public bool NeedsSending;

    // This bus gets notified when:
    // 1) A new profile is created/loaded.
    // 2) A save or changed event happens on the current profile.
    // This allows event listeners to watch the current profile to register themselves but still have all event bus cleanup be done for them.
    public readonly EventBus CurrentProfileBus = new EventBus();

    public PlayerProfile Profile
    {
        get
        {
            return this._profile;
        }
        private set
        {
            if (_profile != null)
            {
                _profile.Dispose();
                _profile.EventBus.RemoveChildBusListener(CurrentProfileBus);
            }

            _profile = value;

            if (_profile != null)
            {
                _profile.EventBus.AddChildBusListener(CurrentProfileBus);
            }
        }
    }

    public void SaveAndSend(IProfileAttachedCommand cmd = null)
    {
        Logger.Log("Saving game...");

        CurrentProfileBus.Fire(new SaveEvent { profile = Profile });

        Profile.CheckCounters("OnProfileSave");

        // Send to the server first before saving so that protections against local hacks in save and reload will be done.
        if (Profile.IsReadyToSendToServer())
        {
            UserProfileTO newSendProfileTo = Profile.PopulateToTO();

            // Increment the send id every time we send to the server.
            Profile.SendId++;

            if (cmd == null)
                cmd = new UpdateProfileAuditCommand();

            cmd.SetProfile(newSendProfileTo);

            if (NeedsSending)
                App.Instance.Network.MarkProfileForInstantSend();

            App.Instance.Network.EnqueueRequest(cmd, true);

            NeedsSending = false;
        }

        if (Profile.Version < GameConfigHandler.Instance.Data.GlobalConfig.SaveVersion)
        {
            Profile.Version = GameConfigHandler.Instance.Data.GlobalConfig.SaveVersion;
        }

        UserProfileTO profileTo = Profile.PopulateToTO();
        SaveProfile(profileTo);

        NeedsSaving = false;
    }

    public static void SaveProfile(UserProfileTO toSave)
    {
        byte[] bytes = ProtoOutput.ToBytes(toSave);
        SuperSafeSave(bytes);
    }

    /// <summary>
    /// Saves profile only to local save file in 3 different files.
    /// Tries to verify that the written file can be read and the data verified before actually saving it.
    /// Doing everything possible to guarantee that it can be read back in.
    /// </summary>
    /// <param name="saveBytes"></param>
    static void SuperSafeSave(byte[] saveBytes)
    {
        if (saveBytes == null || saveBytes.Length == 0)
        {
            Logger.ErrorCh("save", ErrorCodes.CorruptSave, "Saving profile, but got null or len 0 back from the ToBytes conversion.");
            return; // Do not save, no need to check anything here. It's clearly broken and going to remain un-loadable.
        }

        try
        {
            string saveFileName = Application.persistentDataPath + UserProfileBackupPath;
            string save2FileName = Application.persistentDataPath + UserProfileBackup2Path;
            string mainSaveFileName = Application.persistentDataPath + UserProfilePath;
            string tempSaveFileName = Application.persistentDataPath + UserProfileTempPath;

            // Assume that we have the device space to save the data.  There's really nothing we can do about this except go into
            //   a mode of trying to delete old saves and hope that fallback from bogus state works.

            File.WriteAllBytes(tempSaveFileName, saveBytes);

            // Confirm that written file matches what we wrote, so if we were able to get all the way through this serialization
            // then it ought to be re-readable
            byte[] reloadedBytes = File.ReadAllBytes(tempSaveFileName);

            if (saveBytes.SequenceEqual(reloadedBytes))
            {
                // Move and Replace are a little odd.
                //      Move: newPath is the FINAL resting location of the file.
                //      Replace: newPath is supposed to exist in advance
                // Ensure that the opposite file does NOT exist for each method call.
              
                if (File.Exists(saveFileName))
                {
                    File.Copy(saveFileName, save2FileName, true);
                }
                if (File.Exists(mainSaveFileName))
                {
                    // Replaces mainSaveFileName with the file at tempSaveFileName, then moves mainSaveFileName to saveFileName
                    File.Replace(tempSaveFileName, mainSaveFileName, saveFileName, true);
                }
                else
                {
                    // Moves tempSaveFileName to mainSaveFileName (instead of copying)
                    File.Move(tempSaveFileName, mainSaveFileName);
                }
            }
            else
            {
                string savedString = Encoding.UTF8.GetString(saveBytes);
                string reloadString = Encoding.UTF8.GetString(reloadedBytes);

                Logger.ErrorCh("save", ErrorCodes.CorruptSave, "Reading back the saved bytes readLength=", reloadedBytes.Length, " was not the same as what we savedLength=", saveBytes.Length, "\n saved=", savedString, "\n reloaded=", reloadString);
            }
        }
        catch (Exception ex)
        {
            string saveContent = Encoding.UTF8.GetString(saveBytes);
            Logger.ErrorCh("save", ErrorCodes.CorruptSave, "Exception thrown when saving profile: ", ex, " savedLength=", saveBytes.Length, " save content: " + saveContent);
        }
    }

    public void CreateNewPlayer()
    {
        UserProfileTO freshUserProfileTo = NewPlayerUtil.CreateFreshProfileTo(GameConfigHandler.Instance);
        Profile = new PlayerProfile();
        Profile.PopulateFromTO(freshUserProfileTo);
        Profile.MarkDirty();
    }

    public void LoadFromDisk()
    {
        // Try for the save.
        bool loaded = TryLoadProfile(Application.persistentDataPath + UserProfilePath);

        // Alternate save.
        if (!loaded)
        {
            loaded = TryLoadProfile(Application.persistentDataPath + UserProfileBackupPath);
        }

        // Last alternate save.
        if (!loaded)
        {
            loaded = TryLoadProfile(Application.persistentDataPath + UserProfileBackup2Path);
        }

        // Try the temp path save last.
        if (!loaded)
        {
            loaded = TryLoadProfile(Application.persistentDataPath + UserProfileTempPath);
        }

        // Create a new profile if we failed to load the first time.
        if (Profile == null)
        {
            CreateNewPlayer();
        }

        // Do the post-load checks.
        Profile.PostLoadProfileChecks();

        CurrentProfileBus.Fire(new LoadEvent { profile = Profile });
    }

    private bool TryLoadProfile(string saveFileName)
    {
        bool res = false;
        bool fileExists = File.Exists(saveFileName);
        if (!fileExists)
        {
            Logger.LogCh("save", "Trying to load profile from saveFileName=", saveFileName, " fileExists=", fileExists);
        }
        else
        {
            Logger.InfoCh("save", "Trying to load profile from saveFileName=", saveFileName, " fileExists=", fileExists);
        }

        if (fileExists)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(saveFileName);
                UserProfileTO profileTo = ProtoInput.FromBytes<UserProfileTO>(bytes);
                Profile = new PlayerProfile();
                if (!Profile.PopulateFromTO(profileTo))
                {
                    Logger.ErrorCh("save", ErrorCodes.CorruptSave, "Loaded save file, but failed to populate from ProfileTO. saveLength=", bytes.Length, " saveFileName=", saveFileName);
                    Profile = null;
                }
                else
                {
                    res = true;
                }
            }
            catch (Exception e)
            {
                Profile = null;
                // Failed to load the save.  Either proceed to next attempt or create a new pilot.
                Logger.ErrorCh("save", ErrorCodes.CorruptSave, "Error while loading saved game. ", e, "saveFileName=", saveFileName);
            }
        }

        return res;
    }

    public void LoadFromNetwork(UserProfileTO profileTO)
    {
        Logger.WarnCh("save", "Loading a profile from network: loadingProfileName=", profileTO?.Name);

        Profile = new PlayerProfile();
        if (!Profile.PopulateFromTO(profileTO))
        {
            Logger.ErrorCh("save", ErrorCodes.CannotLoadSave, "Tried to load profile from network, but failed to populate from ProfileTO:", profileTO);
            Profile = null;
        }

        if (Profile == null)
            CreateNewPlayer();

        Profile.PostLoadProfileChecks();

        CurrentProfileBus.Fire(new LoadEvent { profile = Profile });
    }

    /// <summary>
    /// This is in special cases where the network system detects that our local player does not exist while trying to send beacons.
    /// </summary>
    public void ReplaceProfileForRecovery()
    {
        Profile = null;
    }

    public void CreateNewPlayerIfNeeded()
    {
        if (Profile == null)
        {
            CreateNewPlayer();

            Profile.PostLoadProfileChecks();

            CurrentProfileBus.Fire(new LoadEvent { profile = Profile });
        }
    }

    private void CreateAutoPlayProfile()
    {
        UserProfileTO freshUserProfileTo = NewPlayerUtil.CreateFreshProfileTo(GameConfigHandler.Instance);
        Profile = new PlayerProfile();
        Profile.PopulateFromTO(freshUserProfileTo);
        Profile.MarkDirty();
        Profile.Name = "AutoPlay_" + UnityEngine.Random.Range(1000000, 9999999);

        Profile.PostLoadProfileChecks();
        
        CurrentProfileBus.Fire(new LoadEvent { profile = Profile });
    }
}
