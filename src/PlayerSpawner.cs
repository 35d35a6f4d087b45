/*
 * Sets up each scene's play session. Awake reads saved preferences and scene objects to choose the
 * game mode, the lobby or menu-demo state and the spawn points. Start (with no socket) or
 * NetworkStart then creates a director prefab for that mode and, in some cases, the player
 * character. With a socket, a client asks the server for its version and scene by RPC: a client on
 * a different scene disconnects and reconnects to the server's scene, and one on the same scene
 * adopts the server's mode and player count. The server also tracks the player count, creates one
 * networked score counter per player id and forwards wave announcements to clients.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BeardedManStudios.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerSpawner : SimpleNetworkedMonoBehavior {

    public static int currentAppVersion = 84;
    /// <summary>
    /// Awake overwrites this, so with several spawners the last one to wake is the one other code
    /// reaches.
    /// </summary>
    public static PlayerSpawner instance;
    /// <summary>
    /// When non-empty, this replaces both the saved GameMode preference and the menu scene's "demo"
    /// in FindComponents, because it is applied last.
    /// </summary>
    public string forcedGameMode;
    /// <summary>
    /// This is a 1-based choice: a positive value picks models[playerModel - 1], so 3 spawns
    /// models[2]. Zero or less falls back to the armory preference.
    /// </summary>
    public int playerModel;
    public GameObject scoreCounter;
    public GameObject[] models;
    public GameObject directorDemo;
    public GameObject directorPVE;
    public GameObject directorPVP;
    public GameObject directorAssault;
    public GameObject directorTraining;

    /// <summary>
    /// Static, so every instance shares it. SpawnDirector sets it to the player's own id in PVP and
    /// to 0 in every other mode or in the lobby.
    /// </summary>
    [SerializeField] static ulong teamId;
    [SerializeField] static ulong playerId;
    ScoreCounter myScoreCounter;

    /// <summary>
    /// Set only in FindComponents: demo is true only on the "menu" scene and lobby only on the
    /// "lobby" scene.
    /// </summary>
    bool demo, lobby;
    /// <summary>
    /// The server sends this to clients and SetServerVersion compares it. It must stay an integer
    /// string, because that comparison parses it with int.Parse.
    /// </summary>
    private string networkVersion = "10";
    private int activeModel;
    public delegate void PlayerSpawnedCam(Transform player, ulong ownerId);
    public static event PlayerSpawnedCam OnPlayerSpawnedCam;
    public delegate void DisplayNewWaweEvent(float time, int waweNum, int maxWaveNum, bool bossWave);
    public static event DisplayNewWaweEvent OnDisplayNewWawe;
    /// <summary>
    /// FindComponents starts this at 1. The server changes it on connect and disconnect, and
    /// clients receive it through ChangePlayerCountBRPC.
    /// </summary>
    int playersCount;
    int playerRank;
    public string GameMode => gameMode;
    public bool ShowScores => showScores;

    public PlayerController OwnerPlayerController => ownerPlayerController;
    PlayerController ownerPlayerController;

    NetworkAgent networkAgent;
    Ai ai;

    public GameObject OwnerPlayer => ownerPlayer;
    GameObject ownerPlayer;
    GameObject[] respawnPositions;
    GameObject[] players;
    GameObject playerSpawnPosPVE;
    GameObject playerSpawnPosAssault;

    string sceneName;
    string mySceneName;
    string gameMode;
    string playerName;
    ulong connectedPlayerId;

    bool showScores;
    static bool initialized;
    StartGameButton startGameButton;

    /// <summary>
    /// Without a socket this returns 0, so offline code gets a fixed id.
    /// </summary>
    public ulong MyOwnerId {
        get {
            if (Networking.PrimarySocket == null) {
                return 0;
            }
            else {
                return Networking.PrimarySocket.Me.NetworkId;
            }
        }
    }

    public static ulong TeamId => teamId;
    public static ulong PlayerId => playerId;
    public static bool Initialized => initialized;

    float waitTime;
    Text playerCountText;
    bool randomSpawnPos;
    Transform spawnPosTransform;
    Transform spawnPosPVETransform;
    Transform spawnPosAssaultTransform;
    BasicEvent spawnOnConnected;
    /// <summary>
    /// ObjectFinder is initialised before FindComponents because FindComponents queries it for the
    /// game mode panel. initialized stays false until SpawnDirector runs.
    /// </summary>
    private void Awake() {
        ObjectFinder.Initialise();
        instance = this;
        FindComponents();
        initialized = false;

        // Offline play has no socket, so there are no connection events to hook.
        if (Networking.PrimarySocket == null)
            return;

        // Only a server counts players. OnDisable removes these handlers under the same condition.
        if (Networking.PrimarySocket.IsServer) {
            Networking.PrimarySocket.playerConnected += MyOnPlayerConnected;
            Networking.PrimarySocket.playerDisconnected += MyOnPlayerDisconnected;
        }
    }

    private void Start() {
        // Without a socket, the director is created and started here at once. The player is
        // spawned only when ObjectFinder reports demo mode.
        if (Networking.PrimarySocket == null) {
            SpawnDirector(gameMode, true);

            if (ObjectFinder.GetDemoMode()) {
                StartCoroutine(Spawncooldown());
            }
        }
        else {
            if (Networking.PrimarySocket.IsServer) {
                // One call tells every client (a player may have no networked object).
                Networking.ChangeClientScene(Networking.PrimarySocket, SceneManager.GetActiveScene().name);
            }
        }
    }

    /// <summary>
    /// On the server, every existing score counter is destroyed before the director spawns, so the
    /// server starts with none; its own counter is created two frames later.
    /// </summary>
    protected override void NetworkStart() {
        base.NetworkStart();

        // The server spawns and starts the director at once. A client waits for SetServerScene,
        // which creates one without starting it.
        if (Networking.PrimarySocket.IsServer) {
            foreach (ScoreCounter scounter in ScoreCounter.ScoreCounters) {
                Networking.Destroy(scounter);
            }

            SpawnDirector(gameMode, true);
        }

        if (Networking.PrimarySocket.IsServer) {
            StartCoroutine(SpawnScoreCounterCour(OwnerId, playerName, playerRank));

            if (startGameButton != null) {
                startGameButton.HideButton(false);
            }
        }
        else {
            // The server answers with SetServerVersion and SetServerScene, and the score counter
            // request is handled by RequestScoreCounterSpawn.
            Debug.Log("GetSceneFromServer");
            RPC("GetSceneFromServer", NetworkReceivers.Server);
            RPC("RequestScoreCounterSpawn", NetworkReceivers.Server, playerName, playerRank);

            if (startGameButton != null) {
                startGameButton.HideButton(true);
            }
        }

        // In the lobby, every peer spawns its player as soon as networking starts.
        if (lobby) {
            StartCoroutine(Spawncooldown());
        }

        showScores = gameMode == "PVP";
    }

    //This is for scene chave (we are on the same master server)
    IEnumerator Reconnect(string scene_name) {
        // Waits two frames before disconnecting and one more after, then reconnects through the
        // start-game object with the server's scene name.
        Debug.Log("Reconnect...target scene: " + scene_name);

        yield return null;
        yield return null;

        Networking.Disconnect();

        yield return null;

        ObjectFinder.GetStartGame().ConnectToServerAgain(scene_name);
    }
    /// <summary>
    /// In the lobby no director is made. Otherwise every object tagged Director is destroyed first
    /// so only the new one exists, and the new one is created at the origin. A false activate (the
    /// client path from SetServerScene) skips DirectorStart.
    /// </summary>
    void SpawnDirector(string gm, bool activate) {
        // We are on lobby scene. Hosting doesn't metter in this case
        if (lobby) {
            teamId = 0;
            initialized = true;
            return;
        }

        GameObject[] directorObjs = GameObject.FindGameObjectsWithTag("Director");
        if (directorObjs.Length > 0) {
            foreach (GameObject directorObj in directorObjs) {
                Destroy(directorObj);
            }
        }

        // The menu scene always uses the demo director, whatever mode is passed.
        if (sceneName == "menu") {
            gm = "demo";
        }

        // Offline, on a server, or before the socket knows its own player, the inherited OwnerId
        // is used. A connected client uses its socket network id.
        if (Networking.PrimarySocket == null) {
            playerId = OwnerId;
        }
        else {
            if (Networking.PrimarySocket.Me == null || Networking.PrimarySocket.IsServer) {
                playerId = OwnerId;
            }
            else {
                playerId = Networking.PrimarySocket.Me.NetworkId;
            }
        }


        GameObject directorPrefab;
        // "single" and "PVE" share the PVE director, "Assault" and "singleAssault" share the
        // Assault director, and unknown modes fall back to PVE. Only PVP gives each player a
        // separate team, e.g. playerId 5 gives teamId 5.
        switch (gm) {
            case "demo":
                directorPrefab = directorDemo;
                teamId = 0;
                break;
            case "single":
                directorPrefab = directorPVE;
                teamId = 0;
                break;
            case "PVE":
                directorPrefab = directorPVE;
                teamId = 0;
                break;
            case "PVP":
                directorPrefab = directorPVP;
                teamId = playerId;
                break;
            case "Assault":
                directorPrefab = directorAssault;
                teamId = 0;
                break;
            case "singleAssault":
                directorPrefab = directorAssault;
                teamId = 0;
                break;
            case "training":
                directorPrefab = directorTraining;
                teamId = 0;
                break;
            default:
                directorPrefab = directorPVE;
                teamId = 0;
                break;
        }

        var go = Instantiate(directorPrefab, Vector3.zero, Quaternion.identity);
        if (activate) {
            go.GetComponent<Director>().DirectorStart();
        }

        // Initialized turns true only once a director exists or the lobby case has returned.
        initialized = true;
    }

    /// <summary>
    /// Runs on the server when a client asks. The version goes to Others, so the server never
    /// checks itself. Scene, count and mode go to All, so every peer, including the server, runs
    /// SetServerScene.
    /// </summary>
    [BRPC]
    public void GetSceneFromServer() {
        sceneName = SceneManager.GetActiveScene().name;
        Debug.Log("server answer: " + sceneName);
        RPC("SetServerVersion", NetworkReceivers.Others, networkVersion);
        RPC("SetServerScene", NetworkReceivers.All, sceneName, playersCount, gameMode);
    }

    [BRPC]
    public void SetServerVersion(string serverVersion) {
        // Equal strings return at once. Otherwise the versions are compared as integers, and a
        // server version that is not numeric counts as 0 and so as older. For example, a server
        // version above ours stores 1 and a lower one stores 2. Both cases then disconnect and
        // load the menu.
        if (serverVersion == networkVersion) {
            return;
        }
        int myVersion = int.Parse(networkVersion);
        int otherVersion = 0;
        int parsed;
        if (int.TryParse(serverVersion, out parsed)) {
            otherVersion = parsed;
        }
        else {
            otherVersion = 0;
        }

        if (otherVersion > myVersion) {
            Debug.LogError("My client is depricated. disconnect, load menu and show message.");
            PlayerPrefs.SetInt("ClientsVersionsMismatch", 1);
            PlayerPrefs.Save();

            Networking.Disconnect();
            SceneManager.LoadScene("menu");
        } else if (otherVersion < myVersion) {
            Debug.LogError("Server is depricated. disconnect, load menu and show message.");
            PlayerPrefs.SetInt("ClientsVersionsMismatch", 2);
            PlayerPrefs.Save();

            Networking.Disconnect();
            SceneManager.LoadScene("menu");
        }
    }

    [BRPC]
    public void SetServerScene(string scene_name, int pc, string gm) {
        // Every peer receives this. A client on another scene reconnects to the server's scene. A
        // client on the same scene adopts the count and mode and replaces its director with an
        // inactive one. The server only updates its count and mode.
        mySceneName = SceneManager.GetActiveScene().name;
        Debug.Log("requested scene name: " + scene_name + " my scene name " + mySceneName);


        if (Networking.PrimarySocket == null)
            return;

        if (!Networking.PrimarySocket.IsServer) {
            if (mySceneName != scene_name) {
                // We are not server so we need to connect to his server again.
                Debug.Log("I am on another scene. Reconnect...");
                StartCoroutine(Reconnect(scene_name));
            }
            else {
                Debug.Log("I am on the same scene. Set game mode and clear ghosts");
                ChangePlayerCountBRPC(pc, gm);
                SpawnDirector(gm, false);
            }
        }
        else {
            ChangePlayerCountBRPC(pc, gm);
        }
    }

    /// <summary>
    /// Only the server loads the saved selection. On the new scene, a spawner's Start on the server
    /// tells clients to follow.
    /// </summary>
    public void ChangeServerScene() {
        if (Networking.PrimarySocket.IsServer) {
            sceneName = PlayerPrefs.GetString("Selected_scene");
            SceneLoader.LoadLevel(sceneName);
        }
    }

    public void ChangeAllCliensScene(string newScene) {
        // A null newScene falls back to the saved selection. Any peer updates sceneName, but only
        // a server tells clients to change.
        if (newScene == null) {
            sceneName = PlayerPrefs.GetString("Selected_scene");
        }
        else {
            sceneName = newScene;
        }

        if (Networking.PrimarySocket != null && Networking.PrimarySocket.IsServer) {
            Networking.ChangeClientScene(Networking.PrimarySocket, sceneName);
        }
    }

    public void AllExit() {
        // Clients are told to change scene before the local load starts.
        ChangeAllCliensScene("menu");
        SceneLoader.LoadLevel("menu");
    }

    /// <summary>
    /// Only the count changes here. Clients receive the new count when a client's
    /// GetSceneFromServer request triggers SetServerScene.
    /// </summary>
    void MyOnPlayerConnected(NetworkingPlayer player) {
        if (OwningNetWorker.IsServer) {
            playersCount++;
        }
    }

    /// <summary>
    /// Removes the leaving player's score counter. The count is sent AllBuffered, so clients that
    /// join later also receive it.
    /// </summary>
    void MyOnPlayerDisconnected(NetworkingPlayer player) {
        if (OwningNetWorker.IsServer) {
            playersCount--;
            DestroyScoreCounter(player.NetworkId);
            RPC("ChangePlayerCountBRPC", NetworkReceivers.AllBuffered, playersCount, gameMode);
        }
    }

    /// <summary>
    /// The text shows ": N", e.g. ": 3". On clients it also asks the server for a score counter
    /// each time; SpawnScoreCounter returns early for an id that already has one, so repeats create
    /// no duplicates.
    /// </summary>
    [BRPC]
    public void ChangePlayerCountBRPC(int pc, string gm) {
        playersCount = pc;
        if (playerCountText != null)
            playerCountText.text = ": " + playersCount.ToString();

        if (ObjectFinder.GetGameModePanelHelper() != null) {
            // The panel shows the mode this call brings.
            ObjectFinder.GetGameModePanelHelper().ChangeMode(gm);
        }

        // The preference is written only when the mode changes. FindComponents in the next scene
        // then starts from it.
        if (gameMode != gm) {
            gameMode = gm;

            PlayerPrefs.SetString("GameMode", gm);
            PlayerPrefs.Save();
        }

        showScores = gameMode == "PVP";

        if (!Networking.PrimarySocket.IsServer) {
            RPC("RequestScoreCounterSpawn", NetworkReceivers.Server, playerName, playerRank);
        }
    }

    #region ScoreCounters
    void DestroyScoreCounter(ulong playerId) {
        // Destroys every counter whose playerId matches, not just the first.
        foreach (ScoreCounter scounter in ScoreCounter.ScoreCounters) {
            if (scounter.playerId == playerId) {
                Networking.Destroy(scounter);
            }
        }
    }
    /// <summary>
    /// Does nothing offline. It refreshes the local level, then applies it directly on the server
    /// or sends it to the server from a client.
    /// </summary>
    public void RequestScoreCpunterUpdate() {
        if (Networking.PrimarySocket == null) {
            return;
        }

        playerRank = ExperienceVisualizer.GetLevel();

        if (Networking.PrimarySocket.IsServer) {
            ApplyScoreCounterRank(OwnerId, playerRank);
        }
        else {
            RPC("UpdateScoreCointer", NetworkReceivers.Server, MyOwnerId, playerRank);
        }
    }

    [BRPC]
    public void UpdateScoreCointer(ulong _ownerId, int _rank) {
        // When a sender is known, its network id replaces the id passed in, so the rank lands on
        // the caller's counter. A rank above maxLevel - 1 resets to 0: with maxLevel 50, a rank of
        // 60 becomes 0.
        if (CurrentRPCSender != null) {
            _ownerId = CurrentRPCSender.NetworkId;
        }
        if (_rank > ExperienceVisualizer.maxLevel - 1) {
            _rank = 0;
        }
        ApplyScoreCounterRank(_ownerId, _rank);
    }

    /// <summary>
    /// Sets the rank on every counter with a matching id. If none matches, nothing changes.
    /// </summary>
    private void ApplyScoreCounterRank(ulong _ownerId, int _rank) {
        if (ScoreCounter.ScoreCounters == null) {
            return;
        }
        foreach (ScoreCounter scounter in ScoreCounter.ScoreCounters) {
            if (scounter.playerId == _ownerId) {
                scounter.playerRank = _rank;
            }
        }
    }

    [BRPC]
    public void RequestScoreCounterSpawn(string newPlayerName, int newPlayerRank) {
        // The rank is capped by the same rule as UpdateScoreCointer. The counter is keyed by the
        // sender's id, not by anything the client supplies.
        if (newPlayerRank > ExperienceVisualizer.maxLevel - 1) {
            newPlayerRank = 0;
        }
        SpawnScoreCounter(CurrentRPCSender.NetworkId, newPlayerName, newPlayerRank);
    }

    /// <summary>
    /// Delays the server's own counter by two frames after NetworkStart.
    /// </summary>
    IEnumerator SpawnScoreCounterCour(ulong pId, string pName, int pRank) {
        yield return null;
        yield return null;
        SpawnScoreCounter(pId, pName, pRank);
    }
    /// <summary>
    /// Lobby scenes get no counters, and a player id that already has one returns early. Before the
    /// socket connects, creation waits for the connected event and uses the id, name and rank
    /// captured here.
    /// </summary>
    void SpawnScoreCounter(ulong playerId, string pName, int pRank) {
        connectedPlayerId = playerId;
        if (sceneName == "lobby") {
            return;
        }

        if (ScoreCounter.ScoreCounters != null) {
            foreach (ScoreCounter sc in ScoreCounter.ScoreCounters) {
                if (sc.playerId == connectedPlayerId) {
                    return;
                }
            }
        }

        if (Networking.PrimarySocket.Connected == true) {
            Networking.Instantiate(scoreCounter, Vector3.zero, Quaternion.identity,
                           NetworkReceivers.AllBuffered, (go) => { OnScoreCounterCreate(go, playerId, pName, pRank); });
        }
        else {
            Networking.PrimarySocket.connected += delegate () {
                Networking.Instantiate(scoreCounter, Vector3.zero, Quaternion.identity,
                            NetworkReceivers.AllBuffered, (go) => { OnScoreCounterCreate(go, playerId, pName, pRank); });
            };
        }
    }
    /// <summary>
    /// myScoreCounter holds the most recently created counter, which on the server may belong to
    /// any player.
    /// </summary>
    void OnScoreCounterCreate(SimpleNetworkedMonoBehavior newObject, ulong pId, string pName, int pRank) {
        myScoreCounter = newObject.GetComponent<ScoreCounter>();
        myScoreCounter.SetScoreCounter(pId, pName, pRank);
    }
    #endregion

    /// <summary>
    /// Runs locally first. A server then forwards it to Others, so every peer handles each wave
    /// once, while a client calling it updates only itself.
    /// </summary>
    public void DisplayNewWawe(float time, int waweNum, int maxWaweNum, bool bossWave) {
        DisplayNewWaweRPC(time, waweNum, maxWaweNum, bossWave);

        if (Networking.PrimarySocket != null && Networking.PrimarySocket.IsServer) {
            RPC("DisplayNewWaweRPC", NetworkReceivers.Others, time, waweNum, maxWaweNum, bossWave);
        }
    }
    [BRPC]
    void DisplayNewWaweRPC(float time, int waweNum, int maxWaweNum, bool bossWave) {
        if (OnDisplayNewWawe != null) {
            OnDisplayNewWawe(time, waweNum, maxWaweNum, bossWave);
        }

        if (ObjectFinder.GetDirector() != null) {
            ObjectFinder.GetDirector().SetWaveNum(waweNum);
        }

        ObjectPool.DestroyAllPooled();
    }

    /// <summary>
    /// Both overloads start the same respawn, and Spawncooldown removes the previous networked
    /// agent first.
    /// </summary>
    public void PlayerSpawn(int i) {
        StartCoroutine(Spawncooldown());
    }

    public void PlayerSpawn() {
        StartCoroutine(Spawncooldown());
    }

    IEnumerator Spawncooldown() {
        if (networkAgent != null) {
            Networking.Destroy(networkAgent);
        }
        // The player model is chosen by the playerModel field when it is positive, otherwise by
        // the armory preference.
        if (playerModel > 0) {
            activeModel = playerModel - 1;
        }
        else {
            activeModel = PlayerPrefs.GetInt(ArmoryManager.playerKey, 0);
        }

        // PVP picks a random Respawn-tagged object: with 4 of them, Random.Range(0, 4) gives an
        // index from 0 to 3. PVP with no Respawn objects, and every other mode, falls to the
        // branches below. Assault modes prefer the assault spawn and fall back to the PVE spawn.
        if (gameMode == "PVP" && respawnPositions.Length > 0) {
            spawnPosTransform = respawnPositions[UnityEngine.Random.Range(0, respawnPositions.Length)].transform;
        }
        else {
            if (gameMode == "Assault" || gameMode == "singleAssault") {
                if (playerSpawnPosAssault != null) {
                    spawnPosTransform = playerSpawnPosAssault.transform;
                }
                else {
                    spawnPosTransform = playerSpawnPosPVE.transform;
                }
            }
            else {
                spawnPosTransform = playerSpawnPosPVE.transform;
            }
        }

        if (Networking.PrimarySocket != null) {
            if (Networking.PrimarySocket.Connected) {
                // Buffered to all, so clients that join later also create this player.
                // OnPlayerCreate finishes the setup.
                Networking.Instantiate(models[activeModel], spawnPosTransform.position, spawnPosTransform.rotation,
                            NetworkReceivers.AllBuffered, OnPlayerCreate);
            }
            else {
                // One deferred spawn at most: a later request before the connection replaces it, and
                // it removes itself when it runs.
                Networking.PrimarySocket.connected -= spawnOnConnected;
                spawnOnConnected = delegate () {
                    Networking.PrimarySocket.connected -= spawnOnConnected;
                    Networking.Instantiate(models[activeModel], spawnPosTransform.position, spawnPosTransform.rotation,
                            NetworkReceivers.AllBuffered, OnPlayerCreate);
                };
                Networking.PrimarySocket.connected += spawnOnConnected;
            }
        }
        else {
            // The offline path: the Ai runs only in demo and the controller only outside it, and
            // the agent is marked as not a networked player.
            ownerPlayer = Instantiate(models[activeModel], spawnPosTransform.position, spawnPosTransform.rotation);
            var aiInDemo = ownerPlayer.GetComponent<Ai>();
            if (aiInDemo != null) {
                aiInDemo.enabled = demo;
            }

            ownerPlayerController = ownerPlayer.GetComponent<PlayerController>();
            if (ownerPlayerController != null) {
                ownerPlayerController.enabled = !demo;
            }

            if (OnPlayerSpawnedCam != null) {
                OnPlayerSpawnedCam(ownerPlayer.transform, OwnerId);
            }

            networkAgent = ownerPlayer.GetComponent<NetworkAgent>();
            if (networkAgent != null) {
                SetCharacter(networkAgent);
                networkAgent.isPlayer = false; // we are not networking 
                networkAgent.SetMyMaterial();
            }

            ownerPlayer.name = "Player_" + OwnerId;
        }

        // The single yield makes this a coroutine, so StartCoroutine and StopAllCoroutines can
        // drive it.
        yield return null;
    }

    /// <summary>
    /// This is the networked counterpart of the offline setup. The Ai is only switched on in demo
    /// and is otherwise left as the prefab has it, and isPlayer is not changed.
    /// </summary>
    void OnPlayerCreate(SimpleNetworkedMonoBehavior newObject) {
        ownerPlayer = newObject.gameObject;
        newObject.transform.name = "Player_" + OwnerId;

        ai = newObject.GetComponent<Ai>();
        if (demo && ai != null) {
            ai.enabled = true;
        }

        ownerPlayerController = newObject.GetComponent<PlayerController>();
        if (ownerPlayerController != null) {
            ownerPlayerController.enabled = !demo;
        }

        if (OnPlayerSpawnedCam != null) {
            OnPlayerSpawnedCam(ownerPlayer.transform, OwnerId);
        }

        networkAgent = newObject.GetComponent<NetworkAgent>();
        if (networkAgent != null) {
            SetCharacter(networkAgent);
            networkAgent.SetMyMaterial();
        }
    }

    /// <summary>
    /// The lobby, "single" and "singleAssault" pass (0, 0). "PVE" and "Assault" pass the owner id
    /// and 0. "PVP" and unknown modes such as "demo" or "training" pass the owner id twice.
    /// </summary>
    void SetCharacter(NetworkAgent na) {
        if (lobby) {
            na.SetCharacter(0, 0);
        }
        else {
            switch (gameMode) {
                case "single":
                    na.SetCharacter(0, 0);
                    break;
                case "singleAssault":
                    na.SetCharacter(0, 0);
                    break;
                case "PVE":
                    na.SetCharacter(na.OwnerId, 0);
                    break;
                case "PVP":
                    na.SetCharacter(na.OwnerId, na.OwnerId);
                    break;
                case "Assault":
                    na.SetCharacter(na.OwnerId, 0);
                    break;
                default:
                    na.SetCharacter(na.OwnerId, na.OwnerId);
                    break;
            }
        }
    }

    void FindComponents() {
        // Order matters here: the saved mode is read first, then the menu scene forces "demo",
        // then forcedGameMode overrides both.
        playersCount = 1;
        playerName = PlayerPrefs.GetString("PlayerName");
        playerRank = ExperienceVisualizer.GetLevel();
        sceneName = SceneManager.GetActiveScene().name;
        // GetString returns an empty string when the key is missing, so new players are named
        // "Player".
        if (playerName == null || playerName == string.Empty) {
            playerName = "Player";
        }

        if (sceneName == "menu") {
            demo = true;
        }
        else {
            demo = false;
        }

        // The player count text is optional, and ChangePlayerCountBRPC skips it when it is absent.
        var playerCountObject = GameObject.Find("PlayerCountText");
        if (playerCountObject != null) {
            playerCountText = playerCountObject.GetComponent<Text>();
        }

        // Spawn points are found once here, and Spawncooldown reuses them on each respawn.
        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        playerSpawnPosPVE = GameObject.Find("PlayerSpawnPosPVE");
        playerSpawnPosAssault = GameObject.Find("PlayerSpawnPosAssault");
        sceneName = SceneManager.GetActiveScene().name;
        startGameButton = FindObjectOfType<StartGameButton>();
        if (startGameButton != null) {
            LocalisationManager.Initialise(startGameButton.gameObject);
        }

        gameMode = PlayerPrefs.GetString("GameMode");
        if (sceneName == "menu") {
            gameMode = "demo";
        }

        if (sceneName == "lobby") {
            lobby = true;
        }
        else {
            lobby = false;
        }

        if (!string.IsNullOrEmpty(forcedGameMode)) {
            gameMode = forcedGameMode;
        }

        if (ObjectFinder.GetGameModePanelHelper() != null) {
            ObjectFinder.GetGameModePanelHelper().ChangeMode(gameMode);
        }

        showScores = gameMode == "PVP";

        // Subscribed on every Awake to a static event; OnDestroy removes it again.
        ButtonsListener.PlayerModelChangeEvent += PlayerSpawn;
    }

    private void OnDisable() {
        // The Awake subscription only happens when a server socket exists, in any scene.
        if (Networking.PrimarySocket != null && Networking.PrimarySocket.IsServer) {
            Networking.PrimarySocket.playerConnected -= MyOnPlayerConnected;
            Networking.PrimarySocket.playerDisconnected -= MyOnPlayerDisconnected;
        }

        // Cancels any pending spawn, score-counter or reconnect coroutine when this object is
        // disabled.
        StopAllCoroutines();
    }

    private void OnDestroy() {
        ButtonsListener.PlayerModelChangeEvent -= PlayerSpawn;
    }

    protected override void OnApplicationQuit() {
        // A server sends clients to the menu before disconnecting. On a client the scene call only
        // sets sceneName.
        base.OnApplicationQuit();

        ChangeAllCliensScene("menu");
        Networking.Disconnect();
    }
}
