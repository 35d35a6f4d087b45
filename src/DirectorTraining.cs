/*
 * Runs a timed training mode. The level's time limit and reference score come from scene stats.
 * Every half second, target prefabs are spawned at tagged spawn points in turn while fewer than
 * maxTargetsCount neutral characters are alive. Neutral-team score events are forwarded to the
 * game manager, and SetLevelRating turns the final score into a stored per-scene rating.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using BeardedManStudios.Network;
using UnityEngine.SceneManagement;


public class DirectorTraining : Director {

	public int maxTargetsCount = 4;
	public GameObject targetPrefab;
	GameObject[] respawnPositions;
	GameObject spawnedObject;
	NetworkAgent na;
	const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";
	int myLevNum;


	 int startWaveScore;
	WaitForSeconds cooldownWait;
	int spawnPosCount;
	float maxGameTime;
	int currentSpawnPosNum;
	int spawnedTargetsCount;
	GameManager gm;

	void OnEnable()
	{
		CharacterStats.OnUpdateBattleState += UpdateBattleState;
		gm = ObjectFinder.GetGameManager();
	}
	public void UpdateBattleState(ulong teamId, int score)
	{
		if (teamId != GameSettings.NEUTRAL_TEAM_ID) return;
		if (gm != null)
		{
			gm.ScoreHandler(score);
		}
	}

	public override void DirectorStart()
	{
		base.DirectorStart();
		// This local shadows the field of the same name; the timer uses the limit loaded in
		// GetSceneSettings.
		GameManager gm = ObjectFinder.GetGameManager();

		if (gm != null)
		{
			gm.SetUpTimer(maxGameTime);
		}
		// The coroutine uses cooldownWait and the spawn points, so FindElements must already have
		// run.
		StartCoroutine(TargetsSpawnCor());
	}
	public override void SetLevelRating()
	{
		int levelRating = 0;
		if (ScoreManager.GetScore() > startWaveScore / 3.0f)
		{
			// With W = startWaveScore, a rating starts above W/3 and rises every W/6. For W 600
			// and score 450: floor((450-200)/100) = 2, stored as 3 under the same rule as the
			// survival mode.
			levelRating = (int)Mathf.Floor((ScoreManager.GetScore() - startWaveScore / 3.0f) / (startWaveScore / 6.0f));
		}
		levelRating = Mathf.Clamp(levelRating, 0, 5);

		int currentRating;
		Scene currentScene = SceneManager.GetActiveScene();
		currentRating = PlayerPrefs.GetInt(currentScene.name, 0);
		if (currentRating>0 && levelRating+1 > currentRating )
		{
			PlayerPrefs.SetInt(SceneManager.GetActiveScene().name, levelRating + 1);
			PlayerPrefs.Save();
		}
	}


	IEnumerator TargetsSpawnCor()
	{
		while (true)
		{
			// Waits first, so the first target appears half a second after start.
			yield return cooldownWait;
			spawnedTargetsCount = SearchableCharacter.CountSearchableCharacters(GameSettings.NEUTRAL_TEAM_ID, true);
			if (spawnedTargetsCount < maxTargetsCount)
			{
				// Cycles through the spawn points in scene order. A point is advanced only when a
				// target is actually spawned.
				SpawnTarget(respawnPositions[currentSpawnPosNum].transform.position);
				currentSpawnPosNum++;
				if (currentSpawnPosNum >= spawnPosCount)
				{
					currentSpawnPosNum = 0;
				}
			}
		}
	}

	public void SpawnTarget(Vector3 spawnPos)
	{
		if (Networking.PrimarySocket == null)
		{
			spawnedObject = targetPrefab.Spawn(spawnPos, Quaternion.identity);
			na = spawnedObject.GetComponent<NetworkAgent>();
			if (na != null)
			{
				na.SetCharacter(GameSettings.NEUTRAL_TEAM_ID, GameSettings.NEUTRAL_TEAM_ID);
			}
		}
		else if (NetworkingManager.Socket.IsServer)
		{
			Networking.Instantiate(targetPrefab, spawnPos, Quaternion.identity, NetworkReceivers.AllBuffered, OnEnemyCreate);
		}
	}

	void OnEnemyCreate(SimpleNetworkedMonoBehavior newObject)
	{
		na = newObject.GetComponent<NetworkAgent>();
		if (na != null)
		{
			na.SetCharacter(GameSettings.NEUTRAL_TEAM_ID, GameSettings.NEUTRAL_TEAM_ID);
		}
	}

	protected override void FindElements()
	{
		base.FindElements();
		GetSceneSettings();
		respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
		// Every found spawn point is used, unlike the survival mode's per-wave subset.
		spawnPosCount = respawnPositions.Length;
		if (respawnPositions != null)
		{
			Vector3 playerPos = GameObject.Find("PlayerSpawnPosPVE").transform.position;
			for (int i = 0; i < respawnPositions.Length; i++)
			{
				Vector3 relativePos = playerPos - respawnPositions[i].transform.position;
				relativePos.y = 0;
				Quaternion rotation = Quaternion.LookRotation(relativePos);
				respawnPositions[i].transform.rotation = rotation;
			}

		}
		cooldownWait = new WaitForSeconds(0.5f);
	}

	void GetSceneSettings()
	{
		Match match = Regex.Match(SceneManager.GetActiveScene().name, @"(\d+)");

		if (match.Success)
		{
			myLevNum = int.Parse(match.Groups[1].Value); //числовое значение уровня
		}

		{
			// This block runs even without a match, in which case the stats are looked up with
			// myLevNum still 0.
			SceneStats mySceneStats = GameDataContainer.GetSceneStats(myLevNum);    //сохраняем стат. с уровня в переменную
			maxGameTime = mySceneStats.MaxGameTime;
			startWaveScore = mySceneStats.StartWaveScore;
		}
	}
	void OnDisable()
	{
		CharacterStats.OnUpdateBattleState -= UpdateBattleState;
		StopAllCoroutines();
	}


}
