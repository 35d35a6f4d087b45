/*
 * Base class for screens that fade in and out through a CanvasGroup. ActivateScreen turns the
 * object on, runs the subclass hook and fades alpha up over activateAnimTime. DeactivateScreen
 * blocks input, runs the hook and fades alpha down over deactivateAnimTime, then turns the object
 * off. The screenActivated flag makes repeated calls to either method do nothing, and the default
 * hooks report each state change to the UIManager. Fades use real time, so they run while the game
 * is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UISingleScreenBase : MonoBehaviour 
{
	public float activateAnimTime = 0.2f;
	public float deactivateAnimTime = 0.2f;

	protected bool screenActivated = false;
	public bool ScreenActivated
	{
		get{ return(screenActivated); }
	}

	protected bool screenLocalized = false;

	protected CanvasGroup canvasGroup;
	protected UIManager uiManager;

	protected void Awake()
	{
		FindComponents ();
	}

	public virtual void ActivateScreen()
	{
		if (screenActivated)
		{
			return;
		}

		// The screen may be activated before Awake has run, for example while its object is still
		// inactive, so the CanvasGroup is also fetched here.
		if (canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}
		canvasGroup.interactable = true;

		screenActivated = true;
		this.gameObject.SetActive (true);
		ActionsOnActivation ();
		// Cancels a fade-out that is still running, which would otherwise deactivate the object
		// after this fade-in.
		StopAllCoroutines ();
		StartCoroutine (ActivateScreenCor ());
	}

	public virtual void DeactivateScreen()
	{
		if (!screenActivated)
		{
			return;
		}

		if (canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}
		canvasGroup.interactable = false;

		ActionsOnDeactivation ();
		screenActivated = false;
		StartCoroutine (DeactivateScreenCor ());
	}

	/// <summary>
	/// Localisation runs only once per screen.
	/// </summary>
	public virtual void Localize()
	{
		if (!screenLocalized)
		{
			LocalisationManager.Initialise (this.gameObject);
			screenLocalized = true;
		}
	}

	protected IEnumerator ActivateScreenCor()
	{
		float startTime = Time.realtimeSinceStartup;
		float endTime = Time.realtimeSinceStartup + activateAnimTime;
        while (Time.realtimeSinceStartup <= endTime)
        {
			// Example: with an activateAnimTime of 0.2 s, alpha is 0.5 after 0.1 s.
			canvasGroup.alpha = (Time.realtimeSinceStartup - startTime)/activateAnimTime;
			yield return null;
        }
		// Sets the exact end value, because the last loop step stops short of 1.
		canvasGroup.alpha = 1.0f;
	}

	protected IEnumerator DeactivateScreenCor()
	{
		float startTime = Time.realtimeSinceStartup;
		float endTime = Time.realtimeSinceStartup + deactivateAnimTime;
		while (Time.realtimeSinceStartup <= endTime)
		{
			canvasGroup.alpha = 1.0f - (Time.realtimeSinceStartup - startTime)/deactivateAnimTime;
			yield return null;
		}
		canvasGroup.alpha = 0.0f;
		// Turning the object off also triggers OnDisable, which stops the coroutines.
		this.gameObject.SetActive (false);
	}

	protected virtual void ActionsOnActivation()
	{
		if (uiManager != null)
		{
			uiManager.AddToActiveSingleScreens(this, true);
		}
	}

	protected virtual void ActionsOnDeactivation()
	{
		if (uiManager != null)
		{
			uiManager.AddToActiveSingleScreens(this, false);
		}
	}
	
	protected virtual void FindComponents()
	{
		canvasGroup = GetComponent<CanvasGroup> ();
		// Screens start fully transparent.
		canvasGroup.alpha = 0.0f;
		uiManager = ObjectFinder.GetUIManager ();
	}

	private void OnDisable()
	{
		StopAllCoroutines ();
	}
}
