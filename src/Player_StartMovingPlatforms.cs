using UnityEngine;
using UnityEngine.Networking;
/// <summary>
/// Position and command traffic for this script goes on channel 0, sent at most every 0.1 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class Player_StartMovingPlatforms : NetworkBehaviour
{   
    //.......................................................
    //.........Start of vars
	public PlatformMoveToCheckpoints pmtcScript;
	
	private Player_ScriptsRef        pScripts;
	
	public bool                      playerShouldUnParentFromLift;
   
	//#######################################
	//########### Start of Method ###########
   void Start (){
	   pScripts                      = GetComponent<Player_ScriptsRef>();
   }
    //#######################################
	//########### Start of Method ###########
    void Update (){
		// Only the owning client reads input and drives parenting for its own player.
		if(!isLocalPlayer) {return;} 
		
		
		// pmtcScript is set from outside while the player stands on a lift; null means not on one.
		if (pmtcScript != null)
		{
			// Parenting runs only once per lift, since after this the parent is no longer null.
			if (transform.parent == null) //we know that we have to parent 
			{
				//Local player text telling player to push E
				pScripts.levelSettingsToPlayerScript.ToolTip("Press E to start lift", 4, 1);
				//now we parent
				transform.parent = pmtcScript.transform;
				// The server parents by object name, so the lift's name must be unique in the
				// scene.
				pScripts.playerManageParentingScript.CmdParentByName(transform.parent.name);
				
			}
			
			if(Input.GetButtonDown("Use"))
			{
				//Send Cmd Time!!
				CmdStartLift();
				
			}
		}
		else if(playerShouldUnParentFromLift) //this will trigger the unparenting from other lifts first
		{
			
			if(transform.parent != null)
			{
				// Local unparent happens first; the command below keeps the server copy in step.
				transform.parent = null; //this doesnt need to have a command attached as the start move code will realise the player isnt attacked to it
				//double check that the server thinks we are also unparent
				pScripts.playerManageParentingScript.CmdParentToNull();
				
			}
			
			
			// Cleared every time so the unparent runs once per request even when already
			// unparented.
			playerShouldUnParentFromLift = false;
		}
   }
  //#######################################
	//########### Start of Method #########
   [Command]
   void CmdStartLift(){
	   
	   // Runs on the server, which may have lost the lift reference since the key press.
	   if (pmtcScript == null)
	   {
		   return;
	   }
	   
	   pmtcScript.StartLift();
   }
}
