/*
 * Makes the attached Light blink while enabled: a coroutine waits blinkSpeed seconds, sets the on
 * intensity, waits again, sets the off intensity (zero unless changed), then starts itself again.
 */
using UnityEngine;
using System.Collections;

public class LightBlink : MonoBehaviour
{
	private float blinkSpeed = 1;
	private float llightOnIntensity = 1;
	
	private float lightOffIntensity;
	private bool courWork;
	private float waitTime;

	void OnEnable()
	{
		StartCoroutine(blink());
	}

	void OnDisable()
	{
		StopAllCoroutines ();
		courWork = false;
	}

	IEnumerator blink()
	{
		// The flag blocks a second overlapping cycle, and OnDisable clears it so the next enable
		// starts a fresh cycle.
		if (!courWork)
		{
			courWork = true;
			waitTime = 0;
			while (waitTime < blinkSpeed)
			{
				waitTime += Time.deltaTime;
				yield return null;
			}
			GetComponent<Light>().intensity = llightOnIntensity;

			waitTime = 0;
			while (waitTime < blinkSpeed)
			{
				waitTime += Time.deltaTime;
				yield return null;
			}
			GetComponent<Light>().intensity = lightOffIntensity;
			
			courWork = false;
			StartCoroutine(blink());
		}
	}
}
