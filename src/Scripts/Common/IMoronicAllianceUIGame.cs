/*
 * Gives alliance UI the local player's clide and name, and runs audit commands with a completion
 * callback.
 */
using System;
using com.torvinex.rpc;

namespace com.torvinex.animal.alliances
{
	
	public interface IMoronicAllianceUIGame
	{
        
		string                  GetMyPlayerClide();
        string                  GetMyPlayerName ();

        void                    RunCommand (IAuditCommand command, Action onFinished);
	}
}
