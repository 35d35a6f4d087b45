/*
 * Shows pop-up notifications by mapping a NotificationType to a prefab assigned in the inspector,
 * copying it under one of two panels and passing it an optional text value. The static
 * ShowNotification goes through a scene instance that is found on first use.
 * ShowNotificationInstance then picks the prefab and the parent, and SpawnNotofocationPanel builds
 * the copy and calls its NotificationPanel.ShowNotification. The chosen prefab and parent sit in
 * fields shared by these two calls, so they must run in that order. Wave and WaveBoss also switch
 * the music mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationsManager : MonoBehaviour 
{
	/// <summary>
	/// The order of these members matters because the int overload casts numbers straight to this
	/// enum; for example, 9 means NewLevel.
	/// </summary>
	public enum NotificationType {Wave, WaveBoss, MinusCrystal, PlusCrystal, 
		MissionComplete, DataSaved, GPError, Red, Blue, NewLevel, BaseIsUnderAttack};

	private static NotificationsManager _instance;
	public RectTransform notificationsRowsPanel;
	public RectTransform notificationsScreenPanel;
	public GameObject wavePanel;
    public GameObject waveBossPanel;
	public GameObject minusCrystal;
	public GameObject plusCrystal;
	public GameObject missionComplete;
	public GameObject dataSaved;
	public GameObject GPError;
	public GameObject redPanel;
	public GameObject bluePanel;
	public GameObject newLevelPanel;
    public GameObject baseUnderAttackPanel;

    private GameObject panel;
	private Transform panelTransform;
	private NotificationPanel panelScript;

	/// <summary>
	/// Parent for the next spawned panel. Each call resets it to the rows panel, and only NewLevel
	/// replaces it with the screen panel.
	/// </summary>
	private RectTransform parenPanel;

	private NotificationPanel np;

	private Coroutine showNotification;

	/// <summary>
	/// Takes an int so it can be wired where only an int argument fits, such as a UI event. It
	/// passes no value text.
	/// </summary>
	public void ShowNotificationInstance(int type)
	{
		ShowNotificationInstance((NotificationsManager.NotificationType)type);
	}

	public void ShowNotificationInstance(NotificationsManager.NotificationType type, string value = null)
	{
		// Set before the switch so that every type except NewLevel lands in the rows panel.
		parenPanel = notificationsRowsPanel;

		switch (type)
		{
			case NotificationsManager.NotificationType.Wave:
				panel = wavePanel;
				MusicManager.SwitchMusicMode(false);
    			break;
            case NotificationsManager.NotificationType.WaveBoss:
                panel = waveBossPanel;
                MusicManager.SwitchMusicMode(true);
                break;
            case NotificationsManager.NotificationType.MinusCrystal:
				panel = minusCrystal;
				break;
			case NotificationsManager.NotificationType.PlusCrystal:
				panel = plusCrystal;
				break;
			case NotificationsManager.NotificationType.MissionComplete:
				panel = missionComplete;
				break;
			case NotificationsManager.NotificationType.DataSaved:
				panel = dataSaved;
				break;
			case NotificationsManager.NotificationType.GPError:
				panel = GPError;
				break;
			case NotificationsManager.NotificationType.Red:
				panel = redPanel;
				break;
			case NotificationsManager.NotificationType.Blue:
				panel = bluePanel;
				break;
			case NotificationsManager.NotificationType.NewLevel:
				panel = newLevelPanel;
				parenPanel = notificationsScreenPanel;
				break;
			case NotificationsManager.NotificationType.BaseIsUnderAttack:
				panel = baseUnderAttackPanel;
				break;
			default:
				break;
		}

		SpawnNotofocationPanel(panel, value);
	}

	private void SpawnNotofocationPanel(GameObject _panelPrefab, string _value)
	{
		// A slot left empty in the inspector only logs a warning, so no panel appears.
		if (_panelPrefab == null)
		{
			Debug.LogWarning("panel prefab is not assigned");
			return;
		}

		// From here on, panel holds the spawned copy, not the prefab.
		panel = GameObject.Instantiate(_panelPrefab);
		panelTransform = panel.GetComponent<Transform>();
        panelScript = panel.GetComponent<NotificationPanel>();

		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position under the new parent.
		panelTransform.SetParent (parenPanel, false);

        // The prefab must carry a NotificationPanel component, which animates the panel and
        // destroys it.
        panelScript.ShowNotification(_value);
	}

	public static void ShowNotification(NotificationsManager.NotificationType type, string value = null)
	{
		instance.ShowNotificationInstance(type, value);
	}

	/// <summary>
	/// Found with FindObjectOfType on first access and then cached, so an active
	/// NotificationsManager must exist in the scene at that moment.
	/// </summary>
	public static NotificationsManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (NotificationsManager)FindObjectOfType(typeof(NotificationsManager));
				_instance.FindComponents();
			}

			return _instance;
		}
	}

	public void FindComponents()
	{
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
}
