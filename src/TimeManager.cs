/*
 * Fetches the server time once on Start and stores the current day number under
 * DailyBonusManager's launched-day key. The day number is encrypted with B64X, using
 * DailyBonusManager.dateFormat as the key. A request error or an unreadable reply leaves the
 * stored value unchanged.
 */
using UnityEngine;
using System.Collections;

public class TimeManager : MonoBehaviour 
{
	public static TimeManager _timeManager;
	public string timeServerUrl = "http://203.0.113.10/~timehost/gettime.php";

	void Start () 
	{
		_timeManager = this;

		StartCoroutine( GetServerTime( ProcessRecievedTime ) );	
	}

	IEnumerator GetServerTime ( System.Action<string> action )
	{
		WWW www = new WWW(timeServerUrl);
		
		yield return www;
		
		if(www.error != null) 
		{
			yield break;
		}
		
		action( www.text );
	}

	private void ProcessRecievedTime(string recievedTime)
	{
		double serverTimeSeconds = 0;
		double.TryParse (recievedTime, out serverTimeSeconds);

		// Zero covers both text that fails to parse and a literal zero.
		if(serverTimeSeconds == 0)
		{
			Debug.LogError("Daily bonus process: RECIEVED TIME PARSE FAIL. SOURCE: " + recievedTime);
			return;
		}

		// Divides by the 86400 seconds in a day and rounds down, so 172900 seconds gives day 2.
		double launchedDay = System.Math.Floor(serverTimeSeconds / 86400);

		PlayerPrefs.SetString(DailyBonusManager.thisLaunchedDayKey,
		                      Assets.Scripts.Common.B64X.Encrypt(launchedDay.ToString(), DailyBonusManager.dateFormat));

		PlayerPrefs.Save ();
	}
}
