/*
 * Activates target half a second of real time after this component is enabled. It counts with
 * realtimeSinceStartup, so the delay also elapses when Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;

public class EnablePause : MonoBehaviour {

	public GameObject target;

	void OnEnable()
	{
		StartCoroutine(EnableCour());
	}

	IEnumerator EnableCour()
	{
		float timeToEnable = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < timeToEnable)
		{
			yield return null;
		}
		if (!target.activeSelf)
		{
			target.SetActive(true);
		}
	}
}
