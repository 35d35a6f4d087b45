/*
 * Notification panels that fade or pop up, show text and then destroy themselves. The base
 * ShowNotification caches the CanvasGroup and RectTransform, so subclasses call it first. Each
 * subclass then starts a coroutine timed on real time, so the timing keeps running when
 * Time.timeScale is zero. The new-level panel waits maxShowTime. The row panel splits maxShowTime
 * into eight parts: it fades in over one part, holds for six and collapses its height over the
 * last one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NotificationPanel : MonoBehaviour 
{
	public Text varText;

	protected CanvasGroup cg;
	protected RectTransform rectTransform;

	/// <summary>
	/// Total display time, in seconds of real time.
	/// </summary>
	public float maxShowTime;

	public virtual void ShowNotification(string value)
	{
		cg = GetComponent<CanvasGroup> ();
		rectTransform = GetComponent<RectTransform> ();
	}

	/// <summary>
	/// Hiding a panel resets its alpha and stops its timers, so a disabled panel is never destroyed
	/// by its coroutine.
	/// </summary>
	void OnDisable()
	{
		if (cg != null)
		{
			cg.alpha = 0.0f;
		}
		StopAllCoroutines();
	}
}

public class NotificationPanelNewLevel : NotificationPanel
{
	public Image rankImage;

	private float pauseEndTime;

	private Animator animator;

	public override void ShowNotification(string _value)
	{
		base.ShowNotification (_value);

		if (varText != null)
		{
			varText.text = LocalisationManager.Translate("NewLevelText") + ": " + _value;
		}

		animator = GetComponent<Animator>();

		// The value is a level number as text, and text that is not a number parses as 0.
		// Subtracting one makes the level zero-based: "5" picks sprite index 4, while "0" or bad
		// text clamps to 0.
		int level = 0;
		int.TryParse(_value, out level);
		level--;
        level = Mathf.Clamp(level, 0, ExperienceVisualizer.maxLevel);
        if (rankImage != null)
		{
			rankImage.sprite = ExperienceVisualizer.GetLevelSprite(level);
		}

		// Coroutines can only start on an active object, so an inactive panel is never timed out.
		if (cg != null && gameObject.activeInHierarchy)
		{
			StartCoroutine(ShowNotification());
		}

		if (animator != null)
		{
			animator.Play("PopUp", 0, 0.0f);
		}
	}

	private IEnumerator ShowNotification()
	{
		// Waits one frame before the timer starts.
		yield return null;
		
		pauseEndTime = Time.realtimeSinceStartup + maxShowTime;
		
		while (Time.realtimeSinceStartup <= pauseEndTime)
		{
			yield return null;
		}
		Destroy(gameObject);
	}
}

public class NotificationPanelRow : NotificationPanel
{
	public bool addPlus = false;

	private float partTime;

	private float pauseEndTime;
	private float pauseStartTime;

	private float startWidth;
	private float targetHeight;

	private Vector3 startDimensions;
	private Vector3 targetDimensions;

	public override void ShowNotification(string value)
	{
		base.ShowNotification (value);

		LocalisationManager.Initialise(gameObject);
		// The prefab needs a CanvasGroup, because alpha is set here before the null check below.
		cg.alpha = 0.0f;
		// Example: a maxShowTime of 4 gives a partTime of 0.5, which means a 0.5 s fade in, a 3 s
		// hold and a 0.5 s collapse.
		partTime = (maxShowTime /8);
		if (varText != null)
		{
			varText.text = value;
		}

		startWidth = rectTransform.rect.width;
		startDimensions = rectTransform.sizeDelta;
		// The target keeps the width but has zero height, so the row shrinks only vertically.
		targetDimensions = new Vector2(startWidth, 0.0f);

		if (cg != null && gameObject.activeInHierarchy)
		{
			StartCoroutine(ShowNotification());
		}
	}

	private IEnumerator ShowNotification()
	{
		yield return null;
		yield return null;
		yield return null;

		cg.alpha = 0.0f;
		pauseEndTime = Time.realtimeSinceStartup + partTime;
		pauseStartTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup <= pauseEndTime)
		{
			// Alpha rises from 0 toward 1 as the elapsed time nears partTime.
			cg.alpha = (Time.realtimeSinceStartup - pauseStartTime)/partTime;
			yield return null;
		}

		pauseEndTime = Time.realtimeSinceStartup + partTime * 6;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return null;
		}

		pauseEndTime = Time.realtimeSinceStartup + partTime;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			// The lerp factor goes from 0 to 1 as the remaining time drops to zero.
			rectTransform.sizeDelta = Vector2.Lerp(startDimensions, targetDimensions, 1.0f - (pauseEndTime - Time.realtimeSinceStartup)/partTime);
			yield return null;
		}

		Destroy(gameObject);
	}
}
