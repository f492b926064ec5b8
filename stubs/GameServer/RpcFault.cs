// Stands in for the game server: the error a request is answered with.
using System;

namespace GameServer
{
    public class RpcFault : Exception
    {
        public RpcFault(ErrorCode code, string message) : base(message)
        {
            Code = (int)code;
        }

        public int Code { get; private set; }
    }
}
