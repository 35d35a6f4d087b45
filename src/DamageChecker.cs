/*
 * Reads the hash code of the running Android app's first signing certificate through Unity's Java
 * bridge and compares it with one fixed value. A package with no signatures yields 0. So does any
 * exception, for example when the code runs off Android, and the exception is logged.
 */
using UnityEngine;

public class DamageChecker : MonoBehaviour 
{
	public static int GetSignatureHash()
	{
		try 
		{
			// Each Java object is disposed by its using block, releasing its reference on the Java
			// side when the block ends.
			using (AndroidJavaClass ajcUP = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject currentActivity = ajcUP.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
					{
						string packageName = currentActivity.Call<string>("getPackageName");
						int GET_SIGNATURES = packageManager.GetStatic<int>("GET_SIGNATURES");
						using (AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES))
						{
							AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
							if (signatures != null && signatures.Length > 0)
							{
								int hash = signatures[0].Call<int>("hashCode");
								return hash;
							}
						}
					}
				}
			}
		}

		catch(System.Exception ex) 
		{
			Debug.Log(ex);
			return 0;
		}

		return 0;
	}

	public static bool CheckDamage()
	{
		// True only on an exact match, so the 0 returned on failure gives false.
		if(GetSignatureHash() == 1987119426)
		{
			return true;
		}

		return false;
	}
}
