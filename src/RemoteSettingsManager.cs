/*
 * Stores two level-progression values in PlayerPrefs as XOR-Base64 strings keyed with
 * CrystalsManager.expPswd: a starting experience count and a growth factor. Start writes defaults
 * only for missing keys, then subscribes to RemoteSettings.Updated. On each update, the remote
 * values are compared with the stored ones. When they differ, a flag and the previous encoded
 * strings are saved for other code to read. The new values then overwrite the stored ones in every
 * case.
 */
using UnityEngine;

public class RemoteSettingsManager : MonoBehaviour 
{
	#region INSPECTOR
	public static int defaultAppVersion = 83;
	public static int defaultStartExpCount = 5000;
	public static float defaultLevelRiseSpeed = 1.08f;
	#endregion

	private void Start()
	{
		SetDefaultValues ();

		// Subscribing after the defaults are written means the handler normally finds both keys
		// present.
		RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);
	}

	private void OnDestroy()
	{
		// A new delegate with the same target and method compares equal, so this removes the
		// handler added in Start.
		RemoteSettings.Updated -= new RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);
	}

	private void SetDefaultValues()
	{
		string decodeRes = null;
		string cryptString = null;
		string encodeRes = null;

		appVersion = defaultAppVersion;

		// Resets these public static defaults on every Start, discarding any value assigned to
		// them elsewhere.
		defaultStartExpCount = 5000;
		defaultLevelRiseSpeed = 1.08f;

		// Only missing keys are written, so values saved by an earlier remote update survive
		// restarts.
		if (!PlayerPrefs.HasKey (progrConstCountK)) 
		{
			decodeRes = defaultStartExpCount.ToString ();
			cryptString = Assets.Scripts.Common.B64X.Encrypt (decodeRes, CrystalsManager.expPswd);
			PlayerPrefs.SetString(progrConstCountK, cryptString);
		}	
			
		if (!PlayerPrefs.HasKey (progrConstSpeedK)) 
		{
			decodeRes = defaultLevelRiseSpeed.ToString ();
			encodeRes = Assets.Scripts.Common.B64X.Encrypt (decodeRes, CrystalsManager.expPswd);

			PlayerPrefs.SetString (progrConstSpeedK, encodeRes);
		}

		PlayerPrefs.Save();
	}

	public static bool versionChecked = false;

	private void HandleRemoteUpdate()
	{
		int newStartExpCount = 0;
		float newLevelRiseSpeed = 0;

		string decodeRes = null;
		string currCryptString = null;
		string cryptString = null;
		string currStrCount = null;
		string currStrSpeed = null;

		appVersion = RemoteSettings.GetInt("AppVersionAndroid", defaultAppVersion);

		newStartExpCount = RemoteSettings.GetInt("StartLevelExp", defaultStartExpCount);
		newLevelRiseSpeed = RemoteSettings.GetFloat("LevelRiseSpeed", defaultLevelRiseSpeed);
		// The speed is kept within 1 to 1.29, so a remote 1.5 is stored as 1.29 and 0.9 as 1.
		newLevelRiseSpeed = Mathf.Clamp (newLevelRiseSpeed, 1, 1.29f);

		int currStartExpCount = 0;
		float currLevelRiseSpeed = 0;

		if (PlayerPrefs.HasKey(progrConstCountK)) 
		{
			currStrCount = PlayerPrefs.GetString(progrConstCountK);
			decodeRes = Assets.Scripts.Common.B64X.Decrypt (currStrCount, CrystalsManager.expPswd);

			bool isParsed = int.TryParse (decodeRes, out currStartExpCount);

			// A stored value that decodes to text that is not a number counts as the default in
			// the comparison below.
			if (!isParsed) 
			{
				currStartExpCount = defaultStartExpCount;
			}
		} 
		else 
		{
			currStartExpCount = defaultStartExpCount;
		}

		if (PlayerPrefs.HasKey(progrConstSpeedK)) 
		{
			currStrSpeed = PlayerPrefs.GetString(progrConstSpeedK);
			decodeRes = Assets.Scripts.Common.B64X.Decrypt (currStrSpeed, CrystalsManager.expPswd);

			bool isParsed = float.TryParse (decodeRes, out currLevelRiseSpeed);

			if (!isParsed) 
			{
				currLevelRiseSpeed = defaultLevelRiseSpeed;
			}
		} 
		else 
		{
			currLevelRiseSpeed = defaultLevelRiseSpeed;
		}

		// Both values are compared exactly; any difference in either value sets the flag.
		if (newStartExpCount != currStartExpCount || newLevelRiseSpeed !=  currLevelRiseSpeed) 
		{
			PlayerPrefs.SetInt (levSettingsUpdatedK, 1);

			// The previous values are saved in encoded form, exactly as they were read.
			PlayerPrefs.SetString (prevProgrConstCountK, currStrCount);
			PlayerPrefs.SetString (prevProgrConstSpeedK, currStrSpeed);

			PlayerPrefs.Save();
		}

		// Written whether or not anything changed, so the stored values always match the last
		// remote update.
		decodeRes = newStartExpCount.ToString ();
		currCryptString = Assets.Scripts.Common.B64X.Encrypt (decodeRes, CrystalsManager.expPswd);

		PlayerPrefs.SetString(progrConstCountK, currCryptString);

		decodeRes = newLevelRiseSpeed.ToString ();
		cryptString = Assets.Scripts.Common.B64X.Encrypt (decodeRes, CrystalsManager.expPswd);
		PlayerPrefs.SetString (progrConstSpeedK, cryptString);

		PlayerPrefs.Save();

		Debug.Log ("Recieved remote settings: App version: " + appVersion + " startExpCount: " + newStartExpCount + " levelRiseSpeed: " + newLevelRiseSpeed);
	}

	/// <summary>
	/// Holds defaultAppVersion until the first remote update replaces it.
	/// </summary>
	public static int appVersion{ get; private set; }
	public static string progrConstCountK = "ProgrConstCountK";
	public static string progrConstSpeedK = "ProgrConstSpeedK";

	public static string prevProgrConstCountK = "PrevProgrConstCountK";
	public static string prevProgrConstSpeedK = "PrevProgrConstSpeedK";

	public static string levSettingsUpdatedK = "LevSettingsUpdatedK";
}
