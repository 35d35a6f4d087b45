/*
 * Keeps a splash object fully visible for a while, then fades its CanvasGroup to transparent and
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenVisualisation : MonoBehaviour {

	public float totalLifeTime = 0.5f;
	public float fadeTime = 0.2f;
	private float lifetime;

	CanvasGroup canvasGroup;
	GameObject splashGameobject;

	// Use this for initialization
	void Start () {
		canvasGroup = GetComponent<CanvasGroup>();
		splashGameobject = this.gameObject;
		StartCoroutine(SplashCoroutine());
	}

	IEnumerator SplashCoroutine()
	{
		lifetime = 0.0f;
		// With the defaults, the screen holds for 0.5 - 0.2 = 0.3 s, and the second loop then
		// fades alpha from 1 to 0 over 0.2 s.
		while (lifetime < totalLifeTime-fadeTime)
		{
			lifetime += Time.deltaTime;
			yield return null;
		}
		lifetime = 0;
		while (lifetime<fadeTime)
		{
			canvasGroup.alpha = 1-(lifetime/fadeTime);
			lifetime += Time.deltaTime;
			yield return null;
		}
		splashGameobject.SetActive(false);
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
}
