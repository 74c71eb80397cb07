using UnityEngine;
using UnityEngine.Networking;

public class Player_TestForConnection : NetworkBehaviour
{   
    //.........Start of vars
	private Player_ScriptsRef          pscripts;
     
	//#######################################
	//########### Start of Method ###########
   void Start (){
	   pscripts             = GetComponent<Player_ScriptsRef>();
   }
   //#######################################
	//######## Start of Rpc Method ##########
   [ClientRpc]
   public void RpcTestConn ()
   {
	   //We only want the local player to respond
	   if(isLocalPlayer)
	   {
		   //we now send a cmd command to the server saying something general comething specific
		   CmdSendConnTestResult(transform.name);
	   }	   
   }
   //#######################################
	//########### Start of Cmd Method #####
   //This method is sent by the client to the server to tell it the results of hte connection test
   [Command]
   void CmdSendConnTestResult (string _name)
   {
	   //test to see if this player is the one the playerReadyScript is lookign for
	   if(pscripts.levelSettingsToPlayerScript.playerBeingTestedForConn == transform.name)
	   {	   
		   // Overwriting the tested name with "Pass" is how the waiting side learns this player
		   // answered.
		   pscripts.levelSettingsToPlayerScript.playerBeingTestedForConn = "Pass";		
	   }   
   }
}
