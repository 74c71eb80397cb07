using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The matchmaker half of the main menu: hosting over the Internet and listing the matches.
/// </summary>
public partial class MainMenu : MonoBehaviour {

	void ButtonHostInternet(){
		// The match is named after the server name; the NetworkManager's own callback starts the host once it is created.
		netManager.matchMaker.CreateMatch(serverName, netManager.matchSize, true, string.Empty, string.Empty, string.Empty, 0, 0, netManager.OnMatchCreate);
	}

	void CheckForMatchMakerGames(){
		netManager.matchMaker.ListMatches(0, 20, string.Empty, false, 0, 0, netManager.OnMatchList);
	}
}
