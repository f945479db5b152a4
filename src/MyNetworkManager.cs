/*
 * Connects the game scene to a Socket.IO server. Start registers one handler for each server
 * event, and each handler reads the JSON payload to spawn, move, damage or remove player and
 * bot-target objects. Spawned players live in the static players dictionary, keyed by server id.
 * ScoreManager reads that dictionary, so each leaderboard update here comes after the matching add
 * or remove. The static senders at the end return local actions through the shared static socket,
 * so they need Start to have run first. Positions travel as x and y on the wire and map to scene x
 * and z.
 */
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class MyNetworkManager : MonoBehaviour {

	/// <summary>
	/// Static so the static sender methods can reach it; it stays null until Start runs.
	/// </summary>
	static SocketIOComponent socket;
	public GameObject[] PlayerPrefabs;
	public GameObject[] BotTargetPrefabs;
	public Texture[] PlayerTextures;
	public Texture[] PlayerTexturesTiger;
	/// <summary>
	/// Holds every spawned player, the local one included under MyId; ScoreManager looks names up
	/// here by the same id.
	/// </summary>
	public static Dictionary<string, GameObject> players;
	/// <summary>
	/// Filled through the indexer in OnNewBotTarget, so a repeated bot id replaces the stored
	/// object instead of throwing.
	/// </summary>
	public static Dictionary<string, GameObject> botTargets;

	public BonusContoller BonusContoller;
	public ScoreManager scoreManager;

    public GameObject MiniMap;
    
	private string MyId;
	private string username;
	private static string KEY_CURRENT_USER = "current_user";
    private static string KEY_CURRENT_COLOR = "current_color";
    
	// Use this for initialization
	void Start () {
		Application.runInBackground = true;
		// The SocketIOComponent must sit on the same GameObject as this script.
		socket = GetComponent<SocketIOComponent>();
		socket.On("disconnect", OnDisconnected);
		socket.On("connected", OnConnected);
		socket.On("newplayer", OnNewPlayer);
		socket.On("move", OnMove);
		socket.On("playerexit", OnPlayerExit);
		socket.On("launcharrow", OnLaunchArrow);
		socket.On("takedamage", OnTakeDamage);
		socket.On("playerreflesh", OnPlayerReflesh);
		socket.On("usebonus", OnUseBonus);
		socket.On("playerdead", OnPlayerDead);
		socket.On("newbottarget", OnNewBotTarget);
		socket.On("bottargethitted", OnBotTargetHitted);
	}

	void Update() {
		if ( Input.GetKeyDown(KeyCode.Escape) ) {
			SceneManager.LoadScene("start");
			this.gameObject.GetComponent<AdManager>().ShowInterstitial();
		}
	}

	void OnConnected(SocketIOEvent e) {
		Debug.Log("Connected" + e.data);

		// A reconnect sends "connected" again, so players and bot targets left from the earlier
		// session are destroyed, and the players taken off the leaderboard as on exit, before the
		// dictionaries are replaced.
		MyId = e.data["id"].str;
		if (players != null) {
			// The keys are copied to a list because removing from a Dictionary while enumerating
			// its own key collection throws.
			foreach(string id in new List<string>(players.Keys)){
				Destroy(players[id]);
				players.Remove(id);
				// The id is already out of players, so UpdatePlayer drops it from the leaderboard;
				// the -1 score is never stored.
				scoreManager.UpdatePlayer(id, -1);
			}
			// Nothing is removed inside this loop, so the live key collection can be enumerated;
			// the whole dictionary is replaced just below.
			foreach(string id in botTargets.Keys){
				Destroy(botTargets[id]);
			}
		}
		players = new Dictionary<string, GameObject>();
		botTargets = new Dictionary<string, GameObject>();
        

		// The server's p.y becomes the scene z coordinate, and height is always 0.
		Vector3 playerPos = new Vector3(e.data["p"]["x"].n, 0, e.data["p"]["y"].n);
		Vector3 rot = Vector3.zero;
		// Model and colour indices come from the selection screen's saved choices, and default to
		// 0.
		int modelIndex = PlayerPrefs.GetInt(KEY_CURRENT_USER, 0);
		int colorIndex = PlayerPrefs.GetInt(KEY_CURRENT_COLOR, 0);
		GameObject playerPrefab = GetPlayerPrefab(modelIndex,true);

		// GetPlayerPrefab marks the prefab itself as local before it is cloned, so the clone
		// inherits IsPlayer.
		GameObject player = Instantiate(playerPrefab, playerPos, Quaternion.Euler(rot));
		SetPlayerTexture(player, modelIndex, colorIndex);

		player.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().Id = MyId;
		player.GetComponent<ArrowLauncher>().SetLaunchInterval(e.data["f"].n);
		// sendUsername emits the name and destroys the "Username" object; a reconnect sends the name
		// read the first time.
		player.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().SetUsername(sendUsername());
		player.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().SetScore((int) e.data["sc"].n);
        
		// Must happen before the UpdatePlayer call below, which ignores ids that are not in
		// players.
		players.Add(MyId, player);

		BonusContoller.SetBonus((int)e.data["b"].n);
		Camera.main.GetComponent<CameraController>().target = player.transform;
		// Set before UpdatePlayer so that the leaderboard pass can fill in the own score and rank
		// line.
		scoreManager.SetMyId(MyId);
		scoreManager.UpdatePlayer(e.data["id"].str, (int) e.data["sc"].n);
        MiniMap.GetComponent<MapCanvasController>().playerTransform = player.transform;
        MiniMap.GetComponent<MapCanvasController>().enabled = true;
        // The minimap follows this transform, so the player's own marker is turned off.
        player.GetComponent<MapMarker>().isActive = false;
    }
	void OnDisconnected(SocketIOEvent e) {
		Debug.Log("disconnected " + e.data);
		Username.isConnected = false;
		SceneManager.LoadScene("start");
	}

	void OnNewPlayer(SocketIOEvent e){
		Debug.Log("New PLayer Connected" + e.data);
		string playerId = e.data["id"].str;
		Vector3 playerPos = new Vector3(e.data["p"]["x"].n, 0, e.data["p"]["y"].n);
		Vector3 rot = Vector3.zero;
		// The prefab flag is set right before each Instantiate, because GetPlayerPrefab writes it
		// onto the shared prefab.
		GameObject playerPrefab = GetPlayerPrefab((int)e.data["m"].n, false);
		GameObject newPlayer = Instantiate(playerPrefab, playerPos, Quaternion.Euler(rot));
		SetPlayerTexture(newPlayer, (int)e.data["m"].n, (int) e.data["c"].n);
		newPlayer.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().Id = playerId;
		newPlayer.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().SetUsername(e.data["n"].str);
		newPlayer.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().SetScore((int) e.data["sc"].n);
		newPlayer.GetComponent<Health>().SetHealth( (int) e.data["h"].n);
		players.Add(playerId, newPlayer);
		scoreManager.UpdatePlayer(e.data["id"].str, (int) e.data["sc"].n);
	}

	void OnMove(SocketIOEvent e){
		// GetPlayer indexes players directly, so a move for an unknown id throws
		// KeyNotFoundException.
		GameObject player = GetPlayer(e);
		Vector3 playerPos = new Vector3(e.data["p"]["x"].n, 0, e.data["p"]["y"].n);
		player.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().Move(new Vector3(e.data["x"].n, e.data["y"].n, e.data["z"].n), playerPos);
	}

	void OnPlayerExit(SocketIOEvent e){
		string playerId = e.data["id"].str;
		GameObject player = players[playerId];
		Destroy(player);
		players.Remove(playerId);
		scoreManager.UpdatePlayer(e.data["id"].str, -1);
	}

	void OnLaunchArrow(SocketIOEvent e) {
		string playerId = e.data["player"].str;
		// This event names its shooter under "player", because "id" here carries the arrow id.
		GameObject player = players[playerId];

		// "c" is the arrow count. Copies after the first are nudged by 0.01. For example, with c =
		// 3 the arrows aim at x, x+0.01 and x-0.01. Indexes 3 and 4 also shift z, and index 5 or
		// higher gets no offset.
		for (int i = 0; i < (int)e.data["c"].n; i++) {
			float x = e.data["x"].n;
			float z = e.data["z"].n;
            //Duplicate
			if (i == 1) 
				x += 0.01f; 
			else if (i == 2)
				x -=0.01f;
			else if (i == 3) {
				x -=0.01f;
				z +=0.01f;
			} else if (i == 4) {
				x -=0.01f;
				z -=0.01f;
			}
			// Every copy passes the same arrow id and the same "m" value.
			player.GetComponent<ArrowLauncher>().Launch(new Vector3(x, e.data["y"].n, z), e.data["id"].str, (int) e.data["m"].n);
		}
		
	}

	void OnTakeDamage(SocketIOEvent e) {
		GameObject player = GetPlayer(e);
		player.GetComponent<Health>().TakeDamage((int)e.data["h"].n);
	}

	void OnPlayerReflesh(SocketIOEvent e) {
		GameObject player = GetPlayer(e);

		//Refelsh
		if (e.data["id"].str == MyId) {
			player.GetComponent<ArrowLauncher>().SetLaunchInterval(e.data["f"].n);
			BonusContoller.SetBonus((int)e.data["b"].n);
			BonusContoller.SetPrivilege(0, (int)e.data["s"].n);
			BonusContoller.SetPrivilege(1, (int)e.data["a"]["c"].n);
			BonusContoller.SetPrivilege(2, (int)e.data["a"]["d"].n);
			BonusContoller.SetPrivilege(3, (int)e.data["a"]["f"].n);
		}
		// Every refresh, local or remote, applies "h" through TakeDamage and syncs the score on
		// both the character and the leaderboard.
		player.GetComponent<Health>().TakeDamage((int)e.data["h"].n);
		player.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().SetScore( (int) e.data["sc"].n);
		scoreManager.UpdatePlayer(e.data["id"].str, (int) e.data["sc"].n);
	}


	void OnUseBonus (SocketIOEvent e) {
		Debug.Log("Use Bonus " + e.data);
	}

	void OnPlayerDead(SocketIOEvent e) {
		GameObject player = GetPlayer(e);
		// The player is removed from players before UpdatePlayer so the leaderboard drops it. The
		// object itself is left to Health.Dead.
		players.Remove(e.data["id"].str);
		scoreManager.UpdatePlayer(e.data["id"].str, -1);

		player.GetComponent<Health>().Dead();
	}
	void OnNewBotTarget(SocketIOEvent e) {
		string botId = e.data["id"].str;
		// Bots spawn slightly above ground at y 0.05, using the same x/y to x/z mapping as
		// players.
		Vector3 botPos = new Vector3(e.data["x"].n, 0.05f, e.data["y"].n);
		Vector3 rot = Vector3.zero;
		// "t" is one-based: t = 1 selects BotTargetPrefabs[0].
		GameObject target = BotTargetPrefabs[(int)e.data["t"].n - 1];
		GameObject newEnemy = Instantiate(target, botPos, Quaternion.Euler(rot));
		botTargets[botId] = newEnemy;
		newEnemy.GetComponent<BotManager>().Id = botId;
	}

	void OnBotTargetHitted(SocketIOEvent e) {
		string botId = e.data["id"].str;
		Destroy(botTargets[botId]);
	}

	//WebSocket
	public static void Move(Vector3 move, Vector3 pos) {
		// The payload is built in the same layout OnMove reads: the move vector as x, y, z, and
		// the position under "p" with scene z sent as y.
		JSONObject moveData = new JSONObject();
		JSONObject posData = new JSONObject();
		moveData.AddField("x", move.x);
		moveData.AddField("y", move.y);
		moveData.AddField("z", move.z);
		posData.AddField("x", pos.x);
		posData.AddField("y", pos.z);
		moveData.AddField("p", posData);

		socket.Emit("move", moveData);
	}

	/// <summary>
	/// Uses the same payload layout as Move, under the "launcharrow" event.
	/// </summary>
	public static void LauncheArrow(Vector3 launchPos, Vector3 pos) {
		JSONObject moveData = new JSONObject();
		JSONObject posData = new JSONObject();
		moveData.AddField("x", launchPos.x);
		moveData.AddField("y", launchPos.y);
		moveData.AddField("z", launchPos.z);
		posData.AddField("x", pos.x);
		posData.AddField("y", pos.z);
		moveData.AddField("p", posData);

		socket.Emit("launcharrow", moveData);
	}
	/// <summary>
	/// Sent as "arrowattack", with the arrow id and the id of the player it hit.
	/// </summary>
	public static void ArrowAttach(string id, string playerId) {
		JSONObject moveData = new JSONObject();
		moveData.AddField("id", id);
		moveData.AddField("target", playerId);
		socket.Emit("arrowattack", moveData);
	}

	public static void UseBonus(int index) {
		JSONObject data = new JSONObject();
		// The bonus index travels in the "id" field.
		data.AddField("id", index);
		socket.Emit("usebonus", data);
	}
	public static void HittedBotTarget(string id, int level) {
		JSONObject data = new JSONObject();
		data.AddField("id", id);
		// The level is sent as "l" along with the bot id.
		data.AddField("l", level);
		socket.Emit("hitbottarget", data);
	}

	/// <summary>
	/// Reads the typed name, reports it with the saved model and colour, and destroys the input
	/// object. A second call sends the name read by the first.
	/// </summary>
	string sendUsername(){
		// Reads the same PlayerPrefs keys as OnConnected, so the server gets the same model and
		// colour used for the local texture.
		int modelIndex = PlayerPrefs.GetInt(KEY_CURRENT_USER, 0);
		int colorIndex = PlayerPrefs.GetInt(KEY_CURRENT_COLOR, 0);

		JSONObject data = new JSONObject();
		// The name is read only while username is null. The first call therefore needs a
		// GameObject named "Username" with a Text component in the scene.
		if (username == null) username = GameObject.Find("Username").GetComponent<Text>().text;
		data.AddField("n",username);
		data.AddField("m",modelIndex);
		data.AddField("c",colorIndex);
		socket.Emit("sendusername", data);
		Destroy(GameObject.Find("Username"));
		return username;
	}

	GameObject GetPlayer(SocketIOEvent e) {
		return players[e.data["id"].str];
	}
	GameObject GetPlayerPrefab(int modelIndex, bool isPlayer) {
		
		GameObject playerPrefab = null;
		// Equivalent to indexing PlayerPrefabs directly. An out-of-range index leaves playerPrefab
		// null, and the next line then throws.
		for (int i = 0; i < PlayerPrefabs.Length; i++) {
			if (i == modelIndex) {
				playerPrefab = PlayerPrefabs[i];
				break;
			}
		}
		// These flags are written onto the prefab asset itself, so they are shared by every later
		// Instantiate of that model until they are set again.
		playerPrefab.GetComponent<ArrowLauncher>().IsPlayer = isPlayer;
		playerPrefab.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonUserControl>().IsPlayer = isPlayer;
		return playerPrefab;
	}
	void SetPlayerTexture(GameObject player, int modelIndex, int colorIndex) {
		// Model 0 textures child 0 from PlayerTextures, and model 1 textures child 6 from
		// PlayerTexturesTiger, with colorIndex indexing the array. Any other model keeps its
		// prefab texture.
		switch (modelIndex) {
			case 0:
				player.transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_MainTex", PlayerTextures[colorIndex]);
				break;
			case 1:
		        player.transform.GetChild(6).GetComponent<Renderer>().material.SetTexture("_MainTex", PlayerTexturesTiger[colorIndex]);
		        break;
		}
	}
}
