using UnityEngine;
using UnityEngine.Networking;

public class Item_usHelmet : NetworkBehaviour {

	public MeshRenderer rendMesh;
	/// <summary>
	/// Second renderer for the inside of the helmet, kept separate for shadows.
	/// </summary>
	public MeshRenderer rendMesh2; //Inside mesh - fixed shadow problem hack

	// Use this for initialization
	void Awake () {
        
	}
	

}
