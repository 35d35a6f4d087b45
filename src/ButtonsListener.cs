/*
 * Receives UI button presses and forwards them to other objects: scene and LAN start calls go to
 * the PlayerSpawner and StartGame found on enable, and weapon commands go to the owner's
 * PlayerController. Auto-fire and model choice are raised as static events, and cloud sign-in
 * calls go to GooglePGSHelper. The controller reference is cached, and when it is still null it is
 * looked up again through ObjectFinder, since the owner may spawn after the buttons are enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using BeardedManStudios.Forge.Examples;

public class ButtonsListener : MonoBehaviour {

	/// <summary>
	/// These events are static, so subscribers receive them from any listener instance without
	/// holding a reference to it.
	/// </summary>
	public delegate void playerModelChangeEvent(int modelNum);
	public static event playerModelChangeEvent PlayerModelChangeEvent;

	public delegate void playerModelChooseEvent();
	public static event playerModelChooseEvent PlayerModelChooseEvent;

	public delegate void playerWeaponFireAutoAction(bool fire);
	public static event playerWeaponFireAutoAction OnPlayerWeaponFireAuto;

	#region private vars
	PlayerSpawner playerSpawner;
	StartGame startGame;
	PlayerController ownerPlayerController;
    AsyncOperation async;
	WeaponManager.WeaponType weaponSlot;
	#endregion

	void OnEnable()
	{		
		playerSpawner = ObjectFinder.GetPlayerSpawner();
		if(playerSpawner != null)
			ownerPlayerController = playerSpawner.OwnerPlayerController;
		startGame = ObjectFinder.GetStartGame();
	}

	public void ChangeScene(string sceneName)
	{

	}

	public void ChangeServerScene()
	{
				playerSpawner.ChangeServerScene();
	}

	public void StartClientLan()
	{
		startGame.StartClientLan();
	}

	#region private ChangeSceneCour()
	IEnumerator ChangeSceneCour(string sceneName)
	{
		async = SceneManager.LoadSceneAsync(sceneName);
		yield return async;
	}
	#endregion

	public void PlayerWeaponChange(int weaponSlotId)
	{
		#region new
		// Ids 1 to 5 map to the five slots. Any other id leaves weaponSlot at the value from the
		// previous press, and that value is sent again.
		switch(weaponSlotId)
		{
		case 1:
			weaponSlot = WeaponManager.WeaponType.Primary;
			break;
		case 2:
			weaponSlot = WeaponManager.WeaponType.Energy;
			break;
		case 3:
			weaponSlot = WeaponManager.WeaponType.Explosive;
			break;
		case 4:
			weaponSlot = WeaponManager.WeaponType.Special;
			break;
		case 5:
			weaponSlot = WeaponManager.WeaponType.Drone;
			break;
		}
		#endregion
		if(ownerPlayerController == null)
		{
			FindPlayerController();
		}
		// Before the owner has spawned the lookup finds no controller, and the press does nothing.
		if(ownerPlayerController != null)
			ownerPlayerController.WeaponChange(weaponSlot);
	}

	public void PlayerWeaponSpecialFire(int weaponSpecialNum)
	{
		if(ownerPlayerController != null)
			ownerPlayerController.WeaponSpecialFire(weaponSpecialNum);
		else
		{
			FindPlayerController();
			if(ownerPlayerController != null)
				ownerPlayerController.WeaponSpecialFire(weaponSpecialNum);
		}
	}

	public void PlayerWeaponFireAuto(bool fire)
	{
		// The null check skips the raise when nothing has subscribed.
		if(OnPlayerWeaponFireAuto != null)
			OnPlayerWeaponFireAuto(fire);
	}

	/// <summary>
	/// Replaces both cached references, so the result reflects the spawner's current owner
	/// controller.
	/// </summary>
	private void FindPlayerController()
	{
		playerSpawner = ObjectFinder.GetPlayerSpawner();
		ownerPlayerController = playerSpawner.OwnerPlayerController;
	}
	
	public void PlayerModelChoose()
	{
		if(PlayerModelChooseEvent != null )
		{
			PlayerModelChooseEvent();
		}
	}

	#region Google Play Sync
	public void GPsignIn(bool fromButton)
	{
		GooglePGSHelper.GPsignIn(fromButton);
	}

	public void GPsignOut()
	{
		GooglePGSHelper.GPsignOut();
	}

	public void Synchronise()
	{
		GooglePGSHelper.CloudSynchronise(false);
	}

	#endregion
}
