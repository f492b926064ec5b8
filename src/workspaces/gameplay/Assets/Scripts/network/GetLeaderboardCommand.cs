/*
 * Non-persisted RPC that fetches a page of the global leaderboard, given an offset and count and
 * optionally the player's own position. Fetch is a coroutine: it waits for a connection, enqueues
 * the command, and yields each frame until the call has finished or errored. After that the caller
 * reads Players, MyPosition or Error. HandleResponse fills in sanitised names for entries that
 * arrive without one.
 */
using System.Collections;
using com.torvinex.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.network;
using com.torvinex.pangolin.model;
using Util;

namespace com.torvinex.pangolin.network
{
    public class GetLeaderboardCommand : AbstractGameServiceRpc<GetLeaderboardReq, GetLeaderboardResp>
    {

        bool includeMyPosition;

        public GetLeaderboardCommand(int offset, int count, bool requestMyPosition) : base()
        {
            this.Offset = offset;
            this.Count = count;
            this.includeMyPosition = requestMyPosition;
        }

        public int Offset { get; private set; }

        public int Count { get; private set; }

        public LeagueRoomEntryTO[] Players { get; private set; }

        public RpcError Error { get; private set; }

        public int? MyPosition { get; private set; }


        public override RpcType RpcEnumType
        {
            get
            {
                return RpcType.GetLeaderboard;
            }
        }

        public IEnumerator Fetch()
        {
            NetworkManager network = App.Instance.Network;
            // Each failed connect attempt simply retries with a 3-second timeout, so this loop
            // keeps going for as long as the network stays down.
            while (network.State != NetworkManager.NetworkState.Connected)
            {
                yield return network.TryConnectNow(3f);
            }

            network.EnqueueRequest(this, true);
            // IsFinished also counts Error status, so a failed call ends the wait as well.
            while (!this.IsFinished())
            {
                yield return null;
            }
        }

        protected override void PopulateRequest(GetLeaderboardReq request)
        {
            request.leaderboardType = LeaderboardType.Global;
            request.offset = Offset;
            request.count = Count;
            request.includeMyPosition = includeMyPosition;
        }

        protected override void HandleResponse(GetLeaderboardResp response)
        {
            Players = response.Players;

            var sanitizer = new NameSanitizer(GameConfigHandler.Instance.Data.NameConfig);

            foreach (var p in Players)
            {
                // A sanitised name sent by the server is kept. A new one is set only when
                // sanitizing actually changes the name, so unchanged names leave SanitisedName
                // empty.
                if (string.IsNullOrEmpty(p.PlayerInfo.SanitisedName))
                {
                    var sanitisedName = sanitizer.Sanitize(p.PlayerInfo.Name);

                    if (sanitisedName != p.PlayerInfo.Name)
                    {
                        p.PlayerInfo.SanitisedName = sanitisedName;
                    }
                }
            }
            // -1 from the server means no position, and becomes null.
            MyPosition = response.MyPosition != -1 ? (int?)response.MyPosition : null;
        }

        public override bool ReceivedError(RpcError error)
        {
            // The error is recorded here so that code running Fetch can tell the failure apart
            // from an empty result.
            Error = error;
            return true;
        }
    }
}
