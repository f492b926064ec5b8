/*
 * Developer login dialog that lists saved quick logins and lets you add a new one for a chosen
 * environment. Show loads the prefab from Resources, adds it to the root UI and calls Setup. Setup
 * fills the environment dropdown, rebuilds the quick-login list and shows that panel. A new login
 * stores a custom host, port and SSL setting only where they differ from the environment's
 * defaults. It is then saved through the login manager and the list is rebuilt. Each entry is a
 * QuickLoginPanel that receives the dialog, the manager, the login and the shared result callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using com.torvinex.unityui;


public class DevLoginDialog : SABaseDialog
{
  [SerializeField]
  private GameObject NewLogin;

  [SerializeField]
  private InputField username;

  [SerializeField]
  private InputField hostname;

  [SerializeField]
  private InputField port;

  [SerializeField]
  private Toggle useSSL;

  [SerializeField]
  private Text status;

  [SerializeField]
  private Dropdown envDropdown;

  [SerializeField]
  private GameObject QuickLogin;

  [SerializeField]
  private QuickLoginPanel quickLoginPrefab;

  [SerializeField]
  private GameObject quickLoginsListPanel;

  [SerializeField]
  private ScrollRect quickLoginScroll;

  [SerializeField]
  private GameObject noQuickLogins;

  /// <summary>
  /// Set by Setup. Every population and add method dereferences it, so Setup must run before them.
  /// </summary>
  LoginManager loginManager;

  /// <summary>
  /// Handed to each quick-login panel. The dialog itself never invokes it.
  /// </summary>
  private Action<LoginResult> loginCallback;

  //helper method
  public static DevLoginDialog Show(LoginManager loginManager, Action<LoginResult> loginCallback)
  {

    GameObject dialogPrefab = Resources.Load("ui/login/DevLoginDialog") as GameObject;
    DevLoginDialog dialog  = dialogPrefab.GetComponent<DevLoginDialog>();

    // Show returns null when the root UI doesn't produce an instance, and Setup is skipped in that
    // case.
    DevLoginDialog inst = App.Instance.RootUI.AddDialogPrefab(dialog);

    if (inst != null)
    {
      inst.Setup(loginManager, loginCallback);
      return inst;
    }
    return null;
  }

  public void Setup(LoginManager loginManager, Action<LoginResult> loginCallback)
  {
    this.loginManager = loginManager;
    this.loginCallback = loginCallback;

    // The dropdown is filled first. Through OnEnvChanged, it also fills the host, port and SSL
    // fields for the environment stored in prefs.
    PopulateEnvironmentDropdown();
    PopulateQuickLogins();

    ShowQuickLogin();
  }

  public void Refresh()
  {
    PopulateQuickLogins();
  }

  public void ShowQuickLogin()
  {
    QuickLogin.SetActive(true);
    NewLogin.SetActive(false);
  }

  public void ShowNewLogin()
  {
    QuickLogin.SetActive(false);
    NewLogin.SetActive(true);
  }

  public void CancelNewLogin()
  {
    ShowQuickLogin();
  }


  public void AddNewLogin()
  {
    QuickLogin login = new QuickLogin();
    login.environment = SelectedEnvironment().environment;
    login.username = username.text;

    // The environment comes from a dropdown option whose text is a key of this same dictionary, so
    // the lookup finds it.
    LoginConfig defaultConfig = loginManager.EnvironmentLogins[login.environment];

    //custom settings specified
    if (!String.IsNullOrEmpty(hostname.text) && hostname.text != defaultConfig.host
      || (!String.IsNullOrEmpty(port.text) && int.Parse(port.text) != defaultConfig.port)
      || useSSL.isOn != defaultConfig.useSsl )
    {
      // A custom config is made when the hostname is non-empty and differs, the port is non-empty
      // and differs, or the SSL toggle differs. Because && binds tighter than ||, each text check
      // needs its own non-empty test. Example: defaults are host h, port 443, SSL on, and the user
      // enters port 8443; this gives a custom config on 8443. int.Parse throws on non-numeric port
      // text.
      login.customLogin = new LoginConfig();
      login.customLogin.port = String.IsNullOrEmpty(port.text) ? defaultConfig.port : int.Parse(port.text);
      // The host is copied exactly as typed, even when empty, while an empty port falls back to
      // the default.
      login.customLogin.host = hostname.text;
      login.customLogin.useSsl = this.useSSL.isOn;
    }

    // AddLogin merges this entry with an existing equal one instead of duplicating it.
    loginManager.AddLogin(login);
    PopulateQuickLogins();
    ShowQuickLogin();
  }

  private void PopulateQuickLogins()
  {
    //clear old ones
    QuickLoginPanel[] oldPanels = quickLoginsListPanel.gameObject.GetComponentsInChildren<QuickLoginPanel>();
    // Unity's Destroy takes effect at the end of the frame, so the old panels stay children until
    // then.
    foreach (QuickLoginPanel old in oldPanels)
    {
      Destroy(old.gameObject);
    }

    foreach (QuickLogin login in loginManager.QuickLogins)
    {
      QuickLoginPanel panelInstance = Instantiate(quickLoginPrefab) as QuickLoginPanel;
      // Passing false for worldPositionStays lets the panel take its layout from the list instead
      // of keeping its world position.
      panelInstance.transform.SetParent(quickLoginsListPanel.transform, false);
      panelInstance.Populate(this, loginManager, login, loginCallback);
    }

    // The empty-list placeholder shows only when there are no saved logins.
    noQuickLogins.SetActive(loginManager.QuickLogins.Length == 0);
  }

  private void PopulateEnvironmentDropdown()
  {
    // Options follow the dictionary's enumeration order. i tracks each key's index, so the
    // selected value lines up with the environment stored in prefs. If no key matches, the value
    // is left unchanged.
    envDropdown.options = new List<Dropdown.OptionData>();
    int i = 0;
    foreach (KeyValuePair<string, LoginConfig> kv in loginManager.EnvironmentLogins)
    {
      envDropdown.options.Add(new Dropdown.OptionData{image = null, text = kv.Key});
      if (kv.Key == EnvironmentPrefs.environment)
      {
        envDropdown.value = i;
        OnEnvChanged();
      }
      i++;
    }

    this.RandomName();
  }




  public void OnEnvChanged()
  {
    LoginConfig cfg = SelectedEnvironment();
    hostname.text = cfg.host;
    port.text = cfg.port.ToString();
    useSSL.isOn = cfg.useSsl;
    envDropdown.RefreshShownValue();
  }

  public LoginConfig SelectedEnvironment()
  {
    // This maps the selected option's text back to a config, so the option texts must remain the
    // dictionary keys.
    return loginManager.EnvironmentLogins[envDropdown.options[envDropdown.value].text];
  }

  public void Wipe()
  {
  }


  public void Auto()
  {
  }

  public void Offline()
  {
  }

  public void Mock()
  {
  }

  public void RandomName()
  {
  }




}
