// Stands in for the game server's user service: the all-in-one login finds the account of the device token (or user
// name) it is given, or makes one, and hands out a new ticket. It keeps no recovery codes, so none is ever found.
using System;
using com.torvinex.rpc.userservice;

namespace GameServer
{
    public class UserServiceStandIn
    {
        private readonly Accounts accounts;

        public UserServiceStandIn(Accounts accounts)
        {
            this.accounts = accounts;
        }

        public BaseResp Answer(BaseReq request)
        {
            switch (request.type)
            {
                case ReqRepType.AllInOneLogin:
                    return Login(request.reqAllInOneLogin ?? new ReqAllInOneLogin());
                default:
                    return new BaseResp { status = ReqRepStatus.NOT_FOUND };
            }
        }

        private BaseResp Login(ReqAllInOneLogin login)
        {
            var account = (login.loginBy == LoginBy.USERNAME ? accounts.ByUsername(login.username) : null)
                ?? accounts.ByCinta(login.cinta)
                ?? accounts.Create(login.cinta, login.loginBy == LoginBy.USERNAME ? login.username : null);
            account.Ticket = Guid.NewGuid().ToString("N");
            return new BaseResp
            {
                status = ReqRepStatus.OK,
                respAllInOneLogin = new RespAllInOneLogin
                {
                    authenticationTicket = account.Ticket,
                    clide = account.Clide,
                    cinta = account.Cinta,
                    expiryTime = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds()
                }
            };
        }
    }
}
