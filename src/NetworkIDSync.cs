/*
 * Gives each networked object and its listed colliders matching names on server and clients, built
 * from NameSyncVar plus the network id. Colliders get the name plus "c" plus their index: netId 7
 * with the default "u" gives "u7", then "u7c0", "u7c1". The server appends the id in Start, while
 * clients copy the synced name. Update keeps the transform name matching NameSyncVar until a force
 * sync, which runs 0.3 s after Awake and sets hasForceSynced on server and clients.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkIDSync : NetworkBehaviour {
	
	[SyncVar (hook = "OnNameChange")]
	public string		NameSyncVar = "u";
	
	public Collider[]	ColThatNeedsUID;
	private int			uniqieColNameItterator = 0;
	private int			uniqieColNameItterator2 = 0;
	
	private NetworkIdentity netID;
	
	private bool		hasForceSynced = false;
	
	void Awake () 
	{
		Invoke ("CallForceSync", 0.3f);
	}
	
	void Start () 
	{
		if(isServer)
		{
			netID = GetComponent<NetworkIdentity>();
			
			// Appends the id to whatever the name already holds. A later call through
			// ServerResetSyncvarName therefore turns "u7" into "u77".
			NameSyncVar = (NameSyncVar + netID.netId.ToString());
			
			transform.name = NameSyncVar;
			
			if(ColThatNeedsUID.Length >0)
			{
				uniqieColNameItterator =0;
				foreach (Collider col in ColThatNeedsUID) 
				{
					col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
					uniqieColNameItterator++;
				}
			}
		}
		
		if(isServer == false)
		{
			transform.name = NameSyncVar;
			if(ColThatNeedsUID.Length >0)
			{
				uniqieColNameItterator =0;
				foreach (Collider col in ColThatNeedsUID) 
				{
					col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
					uniqieColNameItterator++;
				}
			}
		}
	}
	
	void Update () 
	{
		if(hasForceSynced == true)
			return;
		
		
		
		if(isServer == true)
		{
			// Only the names "UID" and "UID0" are renamed here.
			if((NameSyncVar == "UID" || NameSyncVar == "UID0"))
			{
				DebugConsole.Log ("server is renaming net object - net id sync script");
				NameSyncVar = (NameSyncVar + netID.netId.ToString());
				
				transform.name = NameSyncVar;
				
				if(ColThatNeedsUID.Length >0)
				{
					uniqieColNameItterator =0;
					foreach (Collider col in ColThatNeedsUID) 
					{
						
						col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
						
						uniqieColNameItterator++;
					}
				}
			}
			
			
			
		}
		
		// Rewrites the transform and collider names whenever the transform name has drifted from
		// the synced value.
		if(transform.name != NameSyncVar || transform.name == "UID")
		{
			transform.name = NameSyncVar;
			if(ColThatNeedsUID.Length >0)
			{
				uniqieColNameItterator =0;
				foreach (Collider col in ColThatNeedsUID) 
				{
					col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
					uniqieColNameItterator++;
				}
			}
		}
		
		if(isServer && Input.GetKeyDown (KeyCode.P))
		{
			ServerResetSyncvarName();
		}
	}
	
	/// <summary>
	/// This is the SyncVar hook, which receives the new value. The field is assigned here so that
	/// it holds the new name before the names are rebuilt.
	/// </summary>
	void OnNameChange(string _newName)
	{
		NameSyncVar = _newName;
		transform.name = NameSyncVar;
		
		if(ColThatNeedsUID.Length >0)
		{
			uniqieColNameItterator =0;
			foreach (Collider col in ColThatNeedsUID) 
			{
				col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
				uniqieColNameItterator++;
			}
		}
	}
	
	//server call
	public void ServerResetSyncvarName()
	{
		if(!isServer)
			return;
		
		NameSyncVar = (NameSyncVar + netID.netId.ToString());
		
		transform.name = NameSyncVar;
		
		if(ColThatNeedsUID.Length >0)
		{
			uniqieColNameItterator =0;
			foreach (Collider col in ColThatNeedsUID) 
			{
				col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
				uniqieColNameItterator++;
			}
		}
	}
	
	void CallForceSync()
	{
		// The force sync is started only on the server instance.
		if(isServer)
		{
			CmdForceSync ();
		}
	}
	
	//Command
	[Command]
	void CmdForceSync()
	{
		hasForceSynced = true;
		
		// This restarts from "u", so the result is "u" plus the id whatever was appended before,
		// and it is not cumulative.
		NameSyncVar = "u"  + netID.netId.ToString();
		
		transform.name = NameSyncVar;
		if(ColThatNeedsUID.Length >0)
		{
			uniqieColNameItterator =0;
			foreach (Collider col in ColThatNeedsUID) 
			{
				col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
				
				uniqieColNameItterator++;
			}
		}
		// Pushes the final name to the clients, where the RPC repeats the renaming and stops their
		// Update loop.
		RpcForceSync(NameSyncVar);
	}
	
	
	
	//RPC from server
	[ClientRpc]
	void RpcForceSync(string _name)
	{
		hasForceSynced = true;
		NameSyncVar = _name;
		transform.name = _name;
		if(ColThatNeedsUID.Length >0)
		{
			uniqieColNameItterator =0;
			foreach (Collider col in ColThatNeedsUID) 
			{
				col.transform.name = (NameSyncVar + "c"+uniqieColNameItterator.ToString ());
				
				uniqieColNameItterator++;
			}
		}
	}
	
}
