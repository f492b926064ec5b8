/*
 * Runs the login handshake as a coroutine. Login cancels any pending call and builds an
 * AllInOneLoginCommand. It starts each token provider loading credentials, waits until none is
 * still loading, lets each provider fill the command, and runs the command through the user
 * service. A different non-empty cinta on the returned ticket is then stored. A ticket with a
 * clide counts as success. Events and the callback fire in both outcomes.
 */
using System;
using System.Collections;
using com.torvinex.logger;
using com.torvinex.rpc.userservice;
using UnityEngine;


public class Authenticator
{
    public const string LOG_CH = "auth";

    public delegate void OnNewDeviceHandler();

    public event OnNewDeviceHandler         OnNewSetup;
    public event System.Action<string>      OnAuthenticated;
    public event System.Action              OnAuthFailure;

  private UserService UserService;
  public CintaProvider CintaProvider;
  public UsernameProvider UsernameProvider;
  /// <summary>
  /// Holds the cinta provider then the username provider. This is the order in which they load and
  /// populate the command.
  /// </summary>
  private readonly AuthTokenProvider[] providers;
  private AllInOneLoginCommand loginCommand;


  public Authenticator(UserService userService)
  {
    UserService = userService;

    CintaProvider = new CintaProvider();
    UsernameProvider = new UsernameProvider();

    providers = new AuthTokenProvider[] {CintaProvider, UsernameProvider};
  }

  public IEnumerator Login(LoginBy loginBy, Action<AuthResult> authCallback)
  {
    Cancel();

    AllInOneLoginCommand loginCommand = new AllInOneLoginCommand();
    // The field keeps the call reachable by Cancel, while the local variable holds the command for
    // this run.
    this.loginCommand = loginCommand;
    loginCommand.LoginBy = loginBy;

    // Tokens must be fully populated before the command runs, which is why this step is yielded
    // first.
    yield return PopulateProviderTokens(loginCommand);
    yield return UserService.ExecuteCoroutine(loginCommand);

    Logger.InfoCh(LOG_CH, "login complete ", GetHashCode(), loginCommand.CallStatus != null ? loginCommand.CallStatus.Status.ToString() : "no call status", "login command", loginCommand);

    // The cinta is stored only when the ticket's cinta is non-empty and differs from the saved
    // one. The setter writes only while CintaProvider is enabled, yet OnNewSetup fires either way.
    if (loginCommand.AuthTicket != null &&
      !String.IsNullOrEmpty(loginCommand.AuthTicket.Cinta) && loginCommand.AuthTicket.Cinta != CintaProvider.Cinta)
    {
        //Cinta seems to be different so save it.
        Logger.InfoCh(LOG_CH, "new cinta", loginCommand.AuthTicket);
        CintaProvider.Cinta = loginCommand.AuthTicket.Cinta;
        if (OnNewSetup!=null)
            OnNewSetup();
    }

    // Success requires a non-empty clide, and the Ok result may still carry an empty cinta. Any
    // other ticket, or no ticket at all, is reported as Failed.
    if (loginCommand.AuthTicket != null && !String.IsNullOrEmpty(loginCommand.AuthTicket.Clide))
    {
        if (OnAuthenticated!=null)
            OnAuthenticated(loginCommand.AuthTicket.Clide);
        authCallback(new AuthResult(AuthResult.Code.Ok, loginCommand.AuthTicket.Cinta, loginCommand.AuthTicket.Clide));
    }
    else
    {
        if (OnAuthFailure != null)
            OnAuthFailure();
        authCallback(new AuthResult(AuthResult.Code.Failed));
    }
  }

  private IEnumerator PopulateProviderTokens(AllInOneLoginCommand loginCommand)
  {
    foreach (AuthTokenProvider provider in providers)
    {
        // Each provider loads in its own coroutine. The loop below polls their LoadingCredentials
        // flags.
        this.UserService.Parent.StartProfiledCoroutine("LoadCredentials", provider.LoadCredentials());
    }

    bool tokensReady = false;

    while (!tokensReady)
    {
      AuthTokenProvider[] loading = ArrayUtils.FindAll(providers, provider => provider.LoadingCredentials);

      if (loading.Length == 0)
      {
        tokensReady = true;
      }
      else
      {
        // Waits one frame before checking the flags again.
        yield return null;
      }
    }

    foreach (AuthTokenProvider provider in providers)
    {
      // Runs only after every provider has cleared its loading flag, so each one fills the command
      // from loaded credentials.
      provider.Populate(loginCommand);
    }
  }

  public void Cancel()
  {
    // Nothing happens unless a call has started and has a status. The field is cleared only in
    // this branch.
    if (loginCommand != null && loginCommand.CallStatus != null)
    {
      Logger.WarnCh(LOG_CH, "Cancelling login");
      loginCommand.CallStatus.Cancel();
      loginCommand = null;
    }
  }

}
