using System;
using System.Collections;
using com.torvinex.network;
using com.torvinex.rpc;
using UnityEngine;

namespace com.torvinex.cms
{
    /// <summary>
    /// Checks the content service for newer configs, at most once in a while unless told to ignore that, and hands
    /// a ConfigLoader for each newer one to the caller, who decides when to apply it.
    /// </summary>
    public class CMSManager
    {
        private const string LAST_FETCH_PREF = "cms.LastFetchTime";
        private const int SECONDS_BETWEEN_FETCHES = 600;

        private readonly CMSService service;

        /// <summary>The player's registration time (unix ms), sent so that the server can pick the variant for them.</summary>
        public Func<long> GetPlayerRegistrationDate;

        public CMSManager(CMSService service)
        {
            this.service = service;
        }

        public IEnumerator Fetch(PangolinCoroutineRunner runner, ConfigHandleBase[] handles, bool ignoreDuration, Action<ConfigLoader> onOperation)
        {
            long now = DateUtils.DateTimeToUnixSecs(DateTime.UtcNow);
            long lastFetch;
            long.TryParse(PlayerPrefs.GetString(LAST_FETCH_PREF, "0"), out lastFetch);
            if (!ignoreDuration && now < lastFetch + SECONDS_BETWEEN_FETCHES)
            {
                yield break;
            }
            PlayerPrefs.SetString(LAST_FETCH_PREF, now.ToString());

            long registrationDate = GetPlayerRegistrationDate != null ? GetPlayerRegistrationDate() : 0L;
            var commands = Array.ConvertAll(handles, handle => new GetConfigCommand(handle, registrationDate));
            foreach (var cmd in commands)
            {
                service.Queue(cmd);
            }
            while (Array.Exists(commands, cmd => cmd.CallStatus.Status == NetworkCallStatus.PENDING || cmd.CallStatus.Status == NetworkCallStatus.ERROR_NETWORK))
            {
                yield return null;
            }

            foreach (var cmd in commands)
            {
                if (cmd.Loader != null)
                {
                    onOperation(cmd.Loader);
                }
            }
        }
    }
}
