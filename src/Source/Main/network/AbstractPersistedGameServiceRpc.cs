/*
 * Base for game-service RPCs that can be written to disk as a BaseCommsPersistence record and
 * rebuilt later. SetCurrentConfig captures the game and language config versions, analytics data
 * and client UTC time. PopulateHeader later copies whatever SetCurrentConfig or Load last set into
 * the request header, so a replayed request reports the context it was captured in rather than the
 * current one. Save lets the subclass build its typed record through SaveImpl and then adds the
 * shared fields. Load restores the shared fields first and then passes the typed record to the
 * subclass's own Load.
 */
using System;

using raksha;
using com.torvinex.network;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.model;
using UnityEngine;

public abstract class AbstractPersistedGameServiceRpc<ReqType, RespType, PersistedType> : AbstractGameServiceRpc<ReqType, RespType>, IPersistedNetworkRequest
    where ReqType : ProtoItem, new()
    where RespType : ProtoItem
    where PersistedType : BaseCommsPersistence
{
    /// <summary>
    /// A config version that can be overridden in the Editor,
    /// but will always be the version used in the Unity Player
    /// </summary>
    public string GameConfigVersion { get; private set; }
    public string LangConfigVersion { get; private set; }

    /// <summary>
    /// Captured together with the config versions so that the header describes the moment of
    /// capture, not the moment of sending.
    /// </summary>
    private AnalyticsDataTO analyticsData;
    private long clientUtcTimeMs;

    public void SetCurrentConfig()
    {
        GameConfigVersion = GameConfigHandler.Instance.Data.GetVersion();
        LangConfigVersion = LangConfigHandler.Instance.Data.GetVersion();

        analyticsData = GameService.CreateAnalyticsData();
        clientUtcTimeMs = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
    }

    public void PopulateHeader(RequestHeader header)
    {
        header.gameConfigVersion = GameConfigVersion;
        header.langConfigVersion = LangConfigVersion;
        header.analyticsData = analyticsData;
        header.clientUtcTimeMs = clientUtcTimeMs;
    }

    public Type GetPersistedType()
    {
        return typeof(PersistedType);
    }

    public void Load(BaseCommsPersistence item)
    {
        // An empty stored version falls back to the version loaded now, so the header never
        // carries an empty game config version after a reload.
        if (!string.IsNullOrEmpty(item.gameConfigVersion))
        {
            GameConfigVersion = item.gameConfigVersion;
        }
        else
        {
            GameConfigVersion = GameConfigHandler.Instance.Data.GetVersion();
        }

        if (!string.IsNullOrEmpty(item.langConfigVersion))
        {
            LangConfigVersion = item.langConfigVersion;
        }
        else
        {
            // legacy item.  Just send our lang config through
            LangConfigVersion = LangConfigHandler.Instance.Data.GetVersion();
        }

        // Analytics data and client time are restored as stored, with no fallback, so a record
        // that lacks them keeps null and 0.
        analyticsData = item.analyticsData;
        clientUtcTimeMs = item.clientUtcTimeMs;
        // The explicit cast throws InvalidCastException if the record is another persisted type;
        // NetworkTransactionLog picks the command class from the record's type, so the two match
        // there.
        Load((PersistedType)item);
    }

    public BaseCommsPersistence Save()
    {
        // The subclass fills its own fields first, then the shared fields are written onto the
        // same record before it is returned.
        var data = SaveImpl();
        data.gameConfigVersion = GameConfigVersion;
        data.langConfigVersion = LangConfigVersion;
        data.analyticsData = analyticsData;
        data.clientUtcTimeMs = clientUtcTimeMs;
        return data;
    }

    public abstract NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent);

    protected abstract void Load(PersistedType item);
    public abstract PersistedType SaveImpl();

    public abstract bool DoesSendProfile();
    public virtual bool ShouldWaitForDispatch()
    {
        return false;
    }

    public virtual bool IsValid()
    {
        return true;
    }

    public virtual void MarkDispatched() 
    {
        // Only commands whose DoesSendProfile returns true update the network manager's last
        // profile send time.
        if (DoesSendProfile())
        {
            App.Instance.Network.MarkLastProfileSendTime();
        }
    }
}
