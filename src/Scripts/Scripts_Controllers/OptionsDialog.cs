/*
 * Runs the options dialog. It covers control sensitivity and the music and sound settings stored
 * through PlayerPrefKeys, a set of tabs that shows one root at a time, and a bug report button
 * shown only when profile stats pass the configured conditions. It also has an iPhone-only restore
 * purchases button and account recovery by code. Start loads the saved settings into the widgets,
 * hides every tab, then waits out the opening transition before selecting the first tab. Recovery
 * runs as a coroutine that listens for the network's recover-login result while the request is in
 * flight.
 */
using com.torvinex.pangolin;
using com.torvinex.pangolin.config;
using MelvaRa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EqualityType = com.torvinex.pangolin.config.EqualityType;

public class OptionsDialog : BaseDialog
{
    /// <summary>
    /// Inspector-editable copy of the config StatCondition; Start converts each entry field by
    /// field before the stats check.
    /// </summary>
    [Serializable]
    public class StatCondition
    {
        public StatScopeType Scope;
        public StatType Stat;
        public EqualityType Test;
        public long Amount;
    }

    /// <summary>
    /// Pairs a tab button with the content root that it reveals.
    /// </summary>
    [Serializable]
    public class ToggleOption
    {
        public Button Button;
        public GameObject Root;
    }

    /// <summary>
    /// The tab currently shown, or null until the first SetActivetoggle call.
    /// </summary>
    public ToggleOption ActiveToggle { get; private set; }

    public Slider ControlSlider;

    public Toggle MusicToggle;
    public Toggle SoundToggle;

    public GameObject BugButton;
    public GameObject RestorePurchasesButton;

    public UnityEngine.UI.InputField RecoveryCodeInput;
    public UnityEngine.UI.Text RecoveryCodeOutput;
    /// <summary>
    /// Set while RecoverAccount runs, so EnterRecoveryCode ignores further submissions.
    /// </summary>
    private bool recoveryInProgress = false;

    /// <summary>
    /// Tells CheckConditions how the BugStatConditions entries are combined.
    /// </summary>
    public PlayerStats.TestTypes TestType;
    public StatCondition[] BugStatConditions;

    public UIAnimSequence CharacterAnim;

    // Default the first element to be active.
    public List<ToggleOption> ToggleOptions;

    protected override void Start()
    {
        base.Start();
        // The saved sensitivity is a 0..1 fraction mapped onto the slider range; for example, 0.3
        // on a 0..10 slider gives 3. SliderValueChanged inverts this mapping.
        ControlSlider.value = ControlSlider.minValue + PlayerPrefKeys.ControlSensitivityValue * (ControlSlider.maxValue - ControlSlider.minValue);
        MusicToggle.isOn = PlayerPrefKeys.MusicEnabledValue;
        SoundToggle.isOn = PlayerPrefKeys.SoundEnabledValue;

        foreach (var toggle in ToggleOptions)
        {
            var thisToggle = toggle; // Copy pointer so the delegate remembers it properly.
            // Every root starts hidden; OnStart reveals the first one.
            thisToggle.Root.SetActive(false);
            thisToggle.Button.onClick.AddListener(() => { SetActivetoggle(thisToggle); });
        }
        

        var statConditions = Array.ConvertAll(BugStatConditions, s => new com.torvinex.pangolin.config.StatCondition { Scope = s.Scope, Stat = s.Stat, Amount = s.Amount, Test = s.Test });
        // Checked once, in Start, against App.Instance.Profile; the result is not re-evaluated
        // while the dialog stays open.
        bool canShow = App.Instance.Profile.Stats.CheckConditions(statConditions, TestType);
        BugButton.gameObject.SetActive(canShow);
        RestorePurchasesButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
        // Caps the recovery input length from global config.
        RecoveryCodeInput.characterLimit = GameConfigHandler.Instance.Data.GlobalConfig.RecoveryCodeFieldMaxCharacters;

        StartCoroutine(OnStart());
    }

    private IEnumerator OnStart()
    {
        // The first tab is selected only after the opening transition ends, so its character
        // animation plays once the dialog is in place.
        while (IsTransitionActive())
            yield return null;

        // Requires at least one entry in ToggleOptions.
        SetActivetoggle(ToggleOptions[0]);
    }

    private void SetActivetoggle(ToggleOption thisToggle)
    {
        // Clicking the tab that is already active does nothing, so the animation does not replay;
        // on the first call ActiveToggle is null and nothing needs hiding.
        if (this.ActiveToggle != thisToggle)
        {
            if (ActiveToggle != null)
            {
                ActiveToggle.Root.SetActive(false);
                ActiveToggle.Button.interactable = true;
            }
            this.ActiveToggle = thisToggle;
            ActiveToggle.Root.SetActive(true);
            // The active tab's button is disabled so it cannot be chosen again; the previous tab's
            // button was re-enabled above.
            ActiveToggle.Button.interactable = false;
            CharacterAnim.OnTriggerSequence();
        }
    }

    public void SliderValueChanged(float value)
    {
        // Needs maxValue to differ from minValue; for example, 3 on a 0..10 slider stores 0.3.
        PlayerPrefKeys.ControlSensitivityValue = ((value - ControlSlider.minValue) / (ControlSlider.maxValue - ControlSlider.minValue));
    }

    public void MusicToggleChanged(bool value)
    {
        PlayerPrefKeys.MusicEnabledValue = value;
        // On iPhone the change goes to BelriBex when an instance exists. Elsewhere, turning music
        // off stops it, while turning it on only saves the preference.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (BelriBex.Instance != null)
                BelriBex.Instance.SetOn(value);
        }
        else
        {
            if (!value)
                App.Instance.Sound.StopMusic();
        }
    }

    public void SoundToggleChanged(bool value)
    {
        // Only the preference is saved; no sound is stopped or started here.
        PlayerPrefKeys.SoundEnabledValue = value;
    }

    public void ReportBug()
    {
        PlayerProfile profile = App.Instance.Profile;

        // Logs the report event before the mail client opens.
        LogstashLogger.Instance.SendWithStandardFields("bug report");

        // The bracketed names in the default texts match the supplied keys, such as [Clide] in the
        // subject and [Name] or [LeagueTier] in the body.
        SendMail(Lang.Tran("bug-report-subject2", "Clide", profile.GetServerOrLocalClide(), "Bug Report: [Clide]"),

                  Lang.Tran("bug-report-body2", new Dictionary<string, string>
                      {
                          { "Name", profile.Name },
                          { "ServerClide", profile.ServerClide },
                          { "LocalClide", profile.LocalClide },
                          { "DeviceModel", SystemInfo.deviceModel },
                          { "AppVersion", "1.20.1.4082" },
                          { "Language", DeviceSettings.Language },
                          { "LeagueTier", profile.LeagueTier.ToString() }
                      },
                      "Hi!\nWhile playing the game, I found the following bug:\n\n\n\nSincerely,\n[Name].\n\nPlease do not write below this line\n________________________________________________________________________\nClide: [ServerClide] [LocalClide]\nDevice: [DeviceModel]\nVersion: [AppVersion]\nLanguage: [Language]\nLeague: [LeagueTier]\n"));
    }

    public void EnterRecoveryCode()
    {
        // Submission is ignored when the feature flag is off, a recovery is already running, the
        // input is unassigned or its text is empty.
        if (!FeatureFlags.RecoveryCodes) return;

        if (recoveryInProgress) return;

        if (RecoveryCodeInput == null) return;

        if (string.IsNullOrEmpty(RecoveryCodeInput.text)) return;

        // Recovery starts only after the player confirms. The lambda reads RecoveryCodeInput.text
        // at that moment, so edits made while the confirmation is open are used.
        ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters(Lang.Tran("help-recoverycodesconfirm", "Recover your account to this device.\n\nNo other device will be able to access the recovered account.\n\nThe account on this device will be removed."), Lang.Tran("CallToAction_OK", "OK"), () => {
            StartCoroutine(RecoverAccount(RecoveryCodeInput.text));
        }, null, "UIPrefabs/RecoveryCodeConfirm"));
    }

    public void RestorePurchases()
    {
        // Purchases are restored only on iPhone, the same platform on which Start shows the
        // button.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            PangolinIAP.RestorePurchases();
    }

    IEnumerator RecoverAccount(string recoveryCode)
    {
        // The flag and the listener are set before the request, so a second submit is rejected and
        // the result callback is received.
        recoveryInProgress = true;
        App.Instance.Network.OnRecoverLogin += OnRecoverLogin;

        RecoveryCodeOutput.color = Color.white;
        RecoveryCodeOutput.text = Lang.Tran("help-recoverycodesprogress", "Recovering account...");

        yield return App.Instance.Network.RecoverAccount(recoveryCode);

        // Removed once the network coroutine finishes, whatever the outcome. Close also removes it
        // in case the dialog closes first, and removing a handler that is not attached has no
        // effect.
        App.Instance.Network.OnRecoverLogin -= OnRecoverLogin;
        
        recoveryInProgress = false;
    }

    public override void Close()
    {
        base.Close();

        App.Instance.Network.OnRecoverLogin -= OnRecoverLogin;
    }

    void OnRecoverLogin(string recoveredCinta)
    {
        // A null or empty recovered value counts as a failure and turns the status red; any other
        // value counts as success.
        if (string.IsNullOrEmpty(recoveredCinta))
        {
            RecoveryCodeOutput.color = Color.red;
            RecoveryCodeOutput.text = Lang.Tran("help-recoverycodeserror", "Recovery failed.");
        }
        else
        {
            RecoveryCodeOutput.color = Color.white;
            RecoveryCodeOutput.text = Lang.Tran("help-recoverycodessuccess", "Recovery success.");
        }
    }

    public static void SendMail(string subject, string body)
    {
        // Builds mailto:address?subject=...&body=..., leaving out any part whose text is empty.
        string mailTo = "mailto:" + OptionsDialog.To() + "?" + OptionsDialog.URLPart("subject=", subject) + OptionsDialog.URLPart("&body=", body);
        Debug.Log(mailTo);

        Application.OpenURL(mailTo);
    }

    private static string To()
    {
        // The recipient address comes from the system config.
        return GameConfigHandler.Instance.Data.SystemConfig.CCSEmailAddress;
    }

    private static string URLPart(string prefix, string body)
    {
        if (String.IsNullOrEmpty(body))
            return String.Empty;

        // EscapeURL encodes spaces as '+', which mail clients may keep literally, so they become
        // %20. A literal plus is already escaped as %2B, so only spaces change; for example, "Bug
        // Report" becomes "Bug%20Report".
        return prefix + WWW.EscapeURL(body).Replace("+", "%20");
    }

    protected override bool CanCloseFromEscKey
    {
        get
        {
            return true;
        }
    }
}
