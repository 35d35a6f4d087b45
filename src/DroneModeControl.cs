/*
 * Drives a button that toggles the local player's drones between defensive and offensive mode. The
 * mode lives in a static flag that other code can read, and Awake resets it to defensive. Each
 * click flips the flag, swaps the two icons, pushes the mode to matching Ai components and replays
 * a half-second fade on the flash image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Button))]
public class DroneModeControl : MonoBehaviour {
	public static bool defenciveMode = true;
	public static bool DefenceMode{get{return defenciveMode;}}
	public Image flashImage;
	public Image defenciveImage, offenciveImage;
	public static DroneModeControl _instance;
	Ai ai;
	ulong myPlayerId;
	
	Coroutine buttonFlashCor;

	void Awake (){
		defenciveMode = true;
		defenciveImage.enabled = defenciveMode;
		offenciveImage.enabled = !defenciveMode;
		_instance = this;
		GetComponent<Button> ().onClick.AddListener (() => SwitchDroneMode ());
	}

	public void SwitchDroneMode(){
		defenciveMode = !defenciveMode;
		defenciveImage.enabled = defenciveMode;
		offenciveImage.enabled = !defenciveMode;
		SetDroneMode (defenciveMode);
		if (buttonFlashCor != null) {
			StopCoroutine (buttonFlashCor);
		}
		// Stopping the running fade first makes rapid clicks restart it at full opacity instead of
		// running several fades at once.
		buttonFlashCor = StartCoroutine (ShowFlashEffect ());
	}

	void SetDroneMode(bool mode){
		myPlayerId = ObjectFinder.GetPlayerSpawner ().MyOwnerId;
		// Only characters owned by the local player with nonzero power are changed, and only when
		// their Ai component is active and enabled.
		foreach (SearchableCharacter sch in CharacterStats.searhableCharacters) {
			if (sch.scPlayerId != myPlayerId)
				continue;
			if (sch.scPower == 0)
				continue;
			ai = sch.GetComponent<Ai> ();
			if (ai.isActiveAndEnabled) {
				ai.SetDroneMode (mode);
			}
		}
	}

	IEnumerator ShowFlashEffect(){
		flashImage.gameObject.SetActive (true);
		var cg = flashImage.GetComponent<CanvasGroup> ();
		var prog = 0f;
		var maxTime = .5f;
		while (prog < maxTime) {
			// Alpha falls linearly from 1 to 0 over maxTime; at prog 0.25 it is 0.5.
			cg.alpha = (maxTime - prog) / maxTime ;
			prog += Time.deltaTime;
			yield return null;
		}
		flashImage.gameObject.SetActive (false);
	}
	void OnDisable(){
		StopAllCoroutines ();
		flashImage.gameObject.SetActive (false);
	}

	/// <summary>
	/// Does nothing until an instance has run Awake.
	/// </summary>
	public static void SwitchDroneModeRemote(){
		if (_instance != null) {
			_instance.SwitchDroneMode ();
		}
	}
}
