// Stands in for the game server's game service. It keeps what the game sends (profiles, the league room each player
// asked for, alliances and their members) and answers from that: a sync gets the profile last sent, a league room or
// the leaderboard lists the players by the high score in their profiles, each with its profile's level (the
// leaderboard ranks from 1). It knows no game rules: rewards are granted as asked, events may always start, and
// purchases may start but are never paid.
using System;
using System.Collections.Generic;
using System.Linq;
using com.torvinex.alliances.model;
using com.torvinex.alliances.rpc;
using com.torvinex.pangolin.commands;
using com.torvinex.pangolin.config;
using com.torvinex.pangolin.model;
using com.torvinex.rpc;
using raksha;

namespace GameServer
{
    public class GameServiceStandIn
    {
        private readonly Accounts accounts;
        private readonly List<AllianceTO> alliances = new List<AllianceTO>();
        private readonly List<AllianceMembershipTO> memberships = new List<AllianceMembershipTO>();

        public GameServiceStandIn(Accounts accounts)
        {
            this.accounts = accounts;
        }

        public BatchResponse Answer(BatchRequest batch)
        {
            var account = accounts.ByTicket(batch.authenticationTicket);
            var header = new BatchResponseHeader { authenticationTicket = account != null ? account.Ticket : "" };
            return Server.AnswerBatch(batch, header, request =>
            {
                if (account == null)
                {
                    throw new RpcFault(ErrorCode.FORBIDDEN, "not logged in");
                }
                return Answer(account, (RpcType)request.rpcType, request.body);
            });
        }

        private ProtoItem Answer(Account account, RpcType type, byte[] body)
        {
            switch (type)
            {
                case RpcType.Ping:
                case RpcType.CompleteRestoreAudit:
                case RpcType.AcceptJoinAllianceRequest:
                case RpcType.RejectJoinAllianceRequest:
                case RpcType.CancelJoinAllianceRequest:
                    return null;
                case RpcType.Sync:
                    return new SyncResp
                    {
                        userProfile = account.Profile,
                        leagueRoom = account.LeagueTierId.Length > 0 ? LeagueRoom(account.LeagueTierId) : new LeagueRoomTO(),
                        alliance = AllianceOf(account)
                    };
                case RpcType.UpdateProfileAudit:
                    Keep(account, Read<UpdateProfileAudit>(body).userProfile);
                    return null;
                case RpcType.UpdateLeagueRoom:
                {
                    var request = Read<UpdateLeagueRoomReq>(body);
                    Keep(account, request.profile);
                    account.LeagueTierId = request.tierId;
                    return new UpdateLeagueRoomResp { leagueRoom = LeagueRoom(request.tierId) };
                }
                case RpcType.ConsumeRewards:
                {
                    var request = Read<ConsumeRewardsReq>(body);
                    Keep(account, request.userProfile);
                    return new ConsumeRewardsResp
                    {
                        results = Array.ConvertAll(request.rewardIds, id => new ConsumeRewardResult { rewardId = id, result = ConsumeRewardResultStatus.Success })
                    };
                }
                case RpcType.GetLeaderboard:
                    return Leaderboard(account, Read<GetLeaderboardReq>(body));
                case RpcType.StartPurchase:
                    return new StartPurchaseResp { result = StartPurchaseResult.Ok };
                case RpcType.ConsumePurchase:
                    return new ConsumePurchaseResp
                    {
                        consumedPurchaseResults = new[] { new ConsumePurchaseResult { result = PurchaseResult.Rejected } }
                    };
                case RpcType.StartEventMission:
                    return new StartEventMissionResp();
                case RpcType.CompleteEventMission:
                    Keep(account, Read<CompleteEventMissionReq>(body).userProfile);
                    return new CompleteEventMissionResp();
                case RpcType.StartEvent:
                    return new StartEventResp { result = StartEventResult.Ok };
                case RpcType.CreateAlliance:
                    return CreateAlliance(account, Read<CreateAllianceRequest>(body));
                case RpcType.SearchAlliances:
                    return new GetABunchOfAlliancesResponse { alliance = alliances.Take(Read<GetABunchOfAlliancesRequest>(body).count).ToArray() };
                case RpcType.GetAlliance:
                    return new GetAllianceResponse { alliance = FindAlliance(Read<GetAllianceRequest>(body).allianceId) };
                case RpcType.GetAllianceMembers:
                {
                    var alliance = FindAlliance(Read<GetAllianceMembersRequest>(body).allianceId);
                    return new GetAllianceMembersResponse { members = memberships.Where(m => m.allianceId == alliance.id).ToArray() };
                }
                case RpcType.JoinAllianceRequest:
                    return JoinAlliance(account, Read<JoinAllianceRequest>(body));
                case RpcType.LeaveAlliance:
                    memberships.RemoveAll(m => m.player.clide == account.Clide);
                    return new LeaveAllianceResponse();
                case RpcType.GetAllianceMembership:
                    return new GetAllianceMembershipResponse { member = MembershipOf(account) };
                default:
                    throw new RpcFault(ErrorCode.NOT_FOUND, "no such request " + type);
            }
        }

        private static T Read<T>(byte[] body) where T : ProtoItem
        {
            return ProtoInput.FromBytes<T>(body);
        }

        private static void Keep(Account account, UserProfileTO profile)
        {
            if (profile != null)
            {
                account.Profile = profile;
            }
        }

        private static long HighScore(Account account)
        {
            var entry = account.Profile.Stats.FirstOrDefault(s => s.Stat == StatType.HighScore);
            return entry != null ? entry.Amount : 0L;
        }

        private static LeagueRoomEntryTO Entry(Account account)
        {
            return new LeagueRoomEntryTO
            {
                Clide = account.Clide,
                Score = HighScore(account),
                PlayerInfo = new LeagueRoomPlayerInfoTO
                {
                    Name = account.Profile.Name,
                    SanitisedName = account.Profile.SanitisedName,
                    ProfileImage = account.Profile.ProfileImage,
                    Level = account.Profile.Resources.Where(r => r.type == ResourceType.Level).Select(r => r.amount).FirstOrDefault()
                }
            };
        }

        private List<Account> Ranked(Func<Account, bool> which)
        {
            return accounts.All.Where(a => a.Profile != null && which(a)).OrderByDescending(HighScore).ToList();
        }

        private LeagueRoomTO LeagueRoom(string tierId)
        {
            return new LeagueRoomTO { Entries = Ranked(a => a.LeagueTierId == tierId).Select(Entry).ToArray() };
        }

        private GetLeaderboardResp Leaderboard(Account account, GetLeaderboardReq request)
        {
            var ranked = Ranked(a => true);
            return new GetLeaderboardResp
            {
                Players = ranked.Skip(request.offset).Take(request.count).Select(Entry).ToArray(),
                MyPosition = request.includeMyPosition ? ranked.IndexOf(account) + 1 : -1
            };
        }

        private AllianceTO FindAlliance(string id)
        {
            var alliance = alliances.Find(a => a.id == id);
            if (alliance == null)
            {
                throw new RpcFault(ErrorCode.NOT_FOUND, "no alliance " + id);
            }
            return alliance;
        }

        private AllianceMembershipTO MembershipOf(Account account)
        {
            return memberships.Find(m => m.player.clide == account.Clide);
        }

        private AllianceTO AllianceOf(Account account)
        {
            var membership = MembershipOf(account);
            return membership != null ? alliances.Find(a => a.id == membership.allianceId) : null;
        }

        private CreateAllianceResponse CreateAlliance(Account account, CreateAllianceRequest request)
        {
            var alliance = new AllianceTO { id = "alliance-" + (alliances.Count + 1), type = request.type, info = request.info };
            alliances.Add(alliance);
            memberships.RemoveAll(m => m.player.clide == account.Clide);
            memberships.Add(new AllianceMembershipTO { allianceId = alliance.id, role = AllianceRole.LEADER, player = Player(account, request.player) });
            return new CreateAllianceResponse { alliance = alliance };
        }

        private JoinAllianceResponse JoinAlliance(Account account, JoinAllianceRequest request)
        {
            var alliance = FindAlliance(request.allianceId);
            memberships.RemoveAll(m => m.player.clide == account.Clide);
            var membership = new AllianceMembershipTO { allianceId = alliance.id, role = AllianceRole.MEMBER, player = Player(account, request.player) };
            memberships.Add(membership);
            return new JoinAllianceResponse { result = JoinAllianceResult.JoinAllianceSuccessful, membership = membership };
        }

        private static AlliancePlayerTO Player(Account account, AlliancePlayerTO sent)
        {
            return new AlliancePlayerTO { clide = account.Clide, name = sent != null ? sent.name : "" };
        }
    }
}
