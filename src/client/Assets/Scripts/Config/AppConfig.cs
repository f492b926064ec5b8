/*
 * Holds app-wide constants and the table of server environments the client can log into. The
 * static constructor fills envConfigs on first use of the class, keying each entry by its login
 * environment name. Selected looks up the environment stored in EnvironmentPrefs in that table,
 * falling back to the default and saving it. Two extension methods check a downloaded game or
 * language config's client-version window against APP_VERSION.
 */
using System.Collections.Generic;
using UnityEngine;

using com.torvinex.pangolin.config;
using com.torvinex.sharedlang;

public static class AppConfig
{
    #region App
    public const string APP_NAME = "Fastlane: Road to Revenge";
    public const string APP_VERSION = "1.20.1.4082";
    #endregion

	#region Fyber
	public const string FYBER_APPID_IOS = "YOUR_FYBER_APP_ID_IOS";
	public const string FYBER_APPID_ANDROID = "YOUR_FYBER_APP_ID_ANDROID";
	public const string FYBER_SECURITYTOKEN_IOS = "YOUR_FYBER_SECURITY_TOKEN_IOS";
	public const string FYBER_SECURITYTOKEN_ANDROID = "YOUR_FYBER_SECURITY_TOKEN_ANDROID";
	public const string FYBER_UNITYADS_IOS = "YOUR_FYBER_UNITYADS_ID_IOS";
	public const string FYBER_UNITYADS_ANDROID = "YOUR_FYBER_UNITYADS_ID_ANDROID";
	#endregion Fyber

	#region Google
	public const string GOOGLE_PLAY_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	#endregion Google

	#region Analytics
	public const string ANALYTICS_APP_ID_IOS = "YOUR_ANALYTICS_APP_ID_IOS";
	public const string ANALYTICS_APP_ID_ANDROID = "YOUR_ANALYTICS_APP_ID_ANDROID";
    
	public const string KINESIS_APP_ID = "YOUR_KINESIS_APP_ID";
	public const string KINESIS_IDENTITY_POOL_ID = "YOUR_KINESIS_IDENTITY_POOL_ID";
	#endregion

	#region JBConsole
	public const bool JBCONSOLE_ENABLED_WITH_PASSWORD = false;
	public const bool JBCONSOLE_REDUCED_COMMANDS = true;
	#endregion

	#region Appsflyer
	public const bool APPSFLYERENABLED = true;
	#endregion


    /// <summary>
    /// Static field initializers such as envConfigs run before this body, so InitEnvConfigs finds
    /// the dictionary already created.
    /// </summary>
    static AppConfig ()
    {
        InitEnvConfigs();
    }

    #region Environments

    public static Dictionary<string, EnvConfig> envConfigs = new Dictionary<string, EnvConfig>();

    public static void InitEnvConfigs()
    {
		// Logs name, version and default environment once, when the class is first touched.
		Debug.LogFormat("{0}={1}", nameof(APP_NAME), APP_NAME);
		Debug.LogFormat("{0}={1}", nameof(APP_VERSION), APP_VERSION);
		Debug.LogFormat("{0}={1}", nameof(DEFAULT_ENVIRONMENT), DEFAULT_ENVIRONMENT);
		

        // Clearing first lets InitEnvConfigs be called again without keeping stale entries.
        envConfigs.Clear();
        
        // The only entry that sets an explicit port and turns SSL off, pointing at a server on the
        // same machine; the other entries set just a host.
        EnvConfig locConfig = new EnvConfig 
        {
            Login = new LoginConfig 
            {
                environment = "local",
                host = "localhost",
                port = 8000,
                useSsl = false
            },
            logEnv = "int",
            group = "test"
        };
        
        AddEnvironment(locConfig); 

		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig { 
				environment = "int", 
				host = "gateway.int.pangolin.example" 
			},
		  	logEnv = "int", group="test"
		});

		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig { 
				environment = "dev", 
				host = "gateway.int.pangolin.example" 
			},
			logEnv = "int", group="test"
		});


		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig { 
				environment = "staging", 
				host = "gateway.staging.pangolin.example" 
			},
			logEnv = "staging", group="test"
		});

        AddEnvironment(new EnvConfig 
        { 
            Login = new LoginConfig 
            { 
                environment = "loc", 
                host = "gateway.loc.pangolin.example" 
            },
            logEnv = "loc", group="test"
        });

		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig { 
				environment = "review", 
				host = "gateway.review.pangolin.example" 
			},
			logEnv = "review", group="test"
		});

		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig { 
				environment = "external", 
				host = "gateway.external.pangolin.example" 
			},
			logEnv = "external", group="test"
		});

		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig { 
				environment = "preprod", 
				host = "gateway.preprod.pangolin.example" 
			},
			logEnv = "preprod", group="test"
		});
		
		AddEnvironment(new EnvConfig 
        { 
            Login = new LoginConfig 
            { 
                environment = "prodtest", 
                host = "gateway.review.pangolin.example" 
            },
            logEnv = "prodtest", group="test"
        });

		// Added last, and the only entry with no group set.
		AddEnvironment (new EnvConfig { 
			Login = new LoginConfig {
				environment = DEFAULT_ENVIRONMENT, 
				host = "gateway.prod.pangolin.example" 
			},
			logEnv = DEFAULT_ENVIRONMENT
		});
	}


	public static void AddEnvironment (EnvConfig envConfig)
	{
		// Uses indexer assignment, so a later config with the same environment name replaces the
		// earlier one instead of throwing as Add would.
		envConfigs [envConfig.Login.environment] = envConfig;
	}


    /// <summary>
    /// Shared login provider; EnvLogins reads envConfigs and Selected on every access.
    /// </summary>
    public static EnvLogins EnvLogins = new EnvLogins();

    public static EnvConfig Selected()
    {
        string env = EnvironmentPrefs.environment;

		// Example: a stored name of "old" is not in the table, so it is overwritten with "prod" in
		// the prefs and later launches select prod directly.
		if( !envConfigs.ContainsKey(env))
		{
			EnvironmentPrefs.environment = env = DEFAULT_ENVIRONMENT;
		}

        return envConfigs[env];
    }


	//---------------------------------------------------------------
	// Default environment defined for local dev and testing.
	//---------------------------------------------------------------
	public const string DEFAULT_ENVIRONMENT = "prod";

	#endregion


	//---------------------------------------------------------------
	//  Version info
	//---------------------------------------------------------------
	public static bool IsConfigCompatibleWithApp (this GameConfig config)
	{
		// The window includes the minimum and excludes the maximum under VersionCompare's
		// ordering, so an app version equal to maximumClientVersion is rejected.
		return Pangolin.Utility.VersionCompare.Compare(APP_VERSION,config.minimumClientVersion) >= 0 &&
				Pangolin.Utility.VersionCompare.Compare(APP_VERSION,config.maximumClientVersion) < 0;
	}
		

	public static bool IsConfigCompatibleWithApp (this LangConfig config)
	{
		// Same check as the GameConfig overload, applied to a language config.
		return Pangolin.Utility.VersionCompare.Compare(APP_VERSION,config.minimumClientVersion) >= 0 &&
				Pangolin.Utility.VersionCompare.Compare(APP_VERSION,config.maximumClientVersion) < 0;
	}
}
