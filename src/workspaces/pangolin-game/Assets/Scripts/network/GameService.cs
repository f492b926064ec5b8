/*
 * RPC service named gameservice that fills in the batch and per-request headers. Each batch header
 * gets the current client UTC time. After a request is populated, persisted commands supply their
 * own captured config versions, analytics data and time, while other commands get current values.
 * In the Unity Editor the config versions are then overwritten with the fake versions from App, or
 * with UNITY_DEVELOPMENT. CreateAnalyticsData builds the app, session and client details used both
 * here and by persisted commands.
 */
using System;
using com.torvinex.logger;
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.network;
using com.torvinex.pangolin.model;

public class GameService : AbstractRpcService<BatchRequestHeader, BatchResponseHeader, RequestHeader, ResponseHeader>
{
    public GameService() : base()
    {
    }
    
    public override string ServiceName
    {
        get
        {
            return "gameservice";
        }
    }


    protected override void PopulateBatchRequestHeader(BatchRequestHeader header)
    {
        header.clientUtcTimeMs = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
    }
    
    protected override bool ReceivedBatchResponseHeader(BatchResponseHeader header)
    {
        // Every batch response header is accepted.
        return true;
    }
    
    protected override void PopulatePreRequestHeader(RequestHeader header, IAuditCommand cmd)
    {
    }
    
    protected override void PopulatePostRequestHeader(RequestHeader header, IAuditCommand cmd)
    {
        // Persisted requests that are replayed later report the context they were captured in, not
        // the current one.
        var persistedCommand = cmd as IPersistedNetworkRequest;
        if (persistedCommand != null)
        {
            persistedCommand.PopulateHeader(header);
        }
        else
        {
            header.gameConfigVersion = GameConfigHandler.Instance.Data.GetVersion();
            header.langConfigVersion = LangConfigHandler.Instance.Data.GetVersion();
            header.clientUtcTimeMs = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
            header.analyticsData = CreateAnalyticsData();
        }
        // The Editor override also replaces the versions captured by persisted commands.
        if (UnityEngine.Application.isEditor)
        {
            if (!string.IsNullOrEmpty(App.Instance.FakeGameConfigVersionForServer))
            {
                header.gameConfigVersion = App.Instance.FakeGameConfigVersionForServer;
            }
            else
            {
                header.gameConfigVersion = "UNITY_DEVELOPMENT";
            }
            if (!string.IsNullOrEmpty(App.Instance.FakeLangConfigVersionForServer))
            {
                header.langConfigVersion = App.Instance.FakeLangConfigVersionForServer;
            }
            else
            {
                header.langConfigVersion = "UNITY_DEVELOPMENT";
            }
        }
    }
    
    protected override bool ReceivedResponseHeader(ResponseHeader header)
    {
        // Every per-request response header is accepted.
        return true;
    }

    public override void Queue(IAuditCommand cmd)
    {
        // Adds nothing to the base behaviour.
        base.Queue(cmd);
    }

    public override void Execute(IRpcCommand cmd)
    {
        Logger.InfoCh("comms", "Executing command ", cmd);
        base.Execute(cmd);
    }

    public static AnalyticsDataTO CreateAnalyticsData()
    {
        var data = new AnalyticsDataTO();
        data.app = new AnalyticsAppDataTO
        {
            id = PangolinAnalytics.GetAppId(),
            version = "1.20.1.4082",
            platform = GetCurrentPlatform()
        };

        data.session = new AnalyticsSessionDataTO
        {
            id = PangolinAnalytics.GetSessionId().ToString(),
            startTime = DateUtils.DateTimeToUnixMs(PangolinAnalytics.SessionStartTime)
        };

        data.client = new AnalyticsClientDataTO
        {
            playerLocalId = App.HasProfile ? App.Instance.Profile.LocalClide : String.Empty
        };
        return data;
    }

    private static Platform GetCurrentPlatform()
    {
        // Platforms not listed, such as desktop players and the Editor, map to NA.
        switch (UnityEngine.Application.platform)
        {
            case UnityEngine.RuntimePlatform.Android :
                return Platform.ANDROID;
            case UnityEngine.RuntimePlatform.IPhonePlayer :
                return Platform.IOS;
            case UnityEngine.RuntimePlatform.WebGLPlayer :
                return Platform.WEB;
            case UnityEngine.RuntimePlatform.WP8Player :
                return Platform.WINDOWS_PHONE;
            default :
                return Platform.NA;
        }
    }
}
