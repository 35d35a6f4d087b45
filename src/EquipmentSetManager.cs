/*
 * Keeps three equipment sets in PlayerPrefs and copies the chosen one into the unsuffixed keys
 * that hold the current loadout. Each set stores its items under the base key plus the set digit
 * "0", "1" or "2". OnEnable seeds set 0 from the current loadout on first run, turns on the toggle
 * for the saved active set and loads that set. It then wires each toggle to SetEquipment and
 * ClickPlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSetManager : MonoBehaviour {

	public Toggle toggleSet0, toggleSet1, toggleSet2;

	int activePrimaryWeaponId, activeEnergyWeaponId, activeExplosiveWeaponId, activeMeleeWeaponId;
	int activePlayerMaterial, activePlayerModelId, activePlayerPerkId, activeSetNum, activeSupportDroneId;
	GameManager gameManager;
	string setNumString;

	void Start(){
		var setText = LocalisationManager.Translate ("SetText");
		toggleSet0.GetComponentInChildren<Text>().text = setText + " 1";
		toggleSet1.GetComponentInChildren<Text>().text = setText + " 2";
		toggleSet2.GetComponentInChildren<Text>().text = setText + " 3";
	}

	void OnEnable(){
		// Clearing the listeners stops repeated enables from adding duplicate handlers, and it
		// means the isOn changes below happen before any handler is attached.
		toggleSet0.onValueChanged.RemoveAllListeners ();
		toggleSet1.onValueChanged.RemoveAllListeners ();
		toggleSet2.onValueChanged.RemoveAllListeners ();

		// With no stored active set, the current loadout is copied into set 0 and set 0 becomes
		// active, so earlier choices carry over into the first set. Explosive and energy weapons
		// fall back to 20 and 30, all other items to 0.
		if (!PlayerPrefs.HasKey (ArmoryManager.actSetKey)) {
			activeSetNum = 0;
			activePrimaryWeaponId = PlayerPrefs.GetInt (ArmoryManager.primaryWeaponKey, 0);
			activeExplosiveWeaponId = PlayerPrefs.GetInt (ArmoryManager.explosiveWeaponKey, 20);
			activeEnergyWeaponId = PlayerPrefs.GetInt (ArmoryManager.energyWeaponKey, 30);
			activeMeleeWeaponId = PlayerPrefs.GetInt (ArmoryManager.meleeWeaponKey, 0);
			activeSupportDroneId = PlayerPrefs.GetInt (ArmoryManager.droneKey, 0);
			activePlayerModelId = PlayerPrefs.GetInt (ArmoryManager.playerKey, 0);
			activePlayerMaterial = PlayerPrefs.GetInt (ArmoryManager.matSetKey, 0);
			activePlayerPerkId = PlayerPrefs.GetInt (ArmoryManager.perkKey, 0);

			PlayerPrefs.SetInt (ArmoryManager.actSetKey, activeSetNum);

			PlayerPrefs.SetInt (ArmoryManager.primaryWeaponKey + "0", activePrimaryWeaponId);
			PlayerPrefs.SetInt (ArmoryManager.explosiveWeaponKey + "0", activeExplosiveWeaponId);
			PlayerPrefs.SetInt (ArmoryManager.energyWeaponKey + "0", activeEnergyWeaponId);
			PlayerPrefs.SetInt (ArmoryManager.meleeWeaponKey + "0", activeMeleeWeaponId);
			PlayerPrefs.SetInt (ArmoryManager.droneKey + "0", activeSupportDroneId);
			PlayerPrefs.SetInt (ArmoryManager.playerKey + "0", activePlayerModelId);
			PlayerPrefs.SetInt (ArmoryManager.matSetKey + "0", activePlayerMaterial);
			PlayerPrefs.SetInt (ArmoryManager.perkKey + "0", activePlayerPerkId);
			PlayerPrefs.Save ();
		} else {
			activeSetNum = PlayerPrefs.GetInt (ArmoryManager.actSetKey, 0);
		}

		toggleSet0.isOn = false;
		toggleSet1.isOn = false;
		toggleSet2.isOn = false;
		if (activeSetNum == 0) {
			toggleSet0.isOn = true;
		} else if (activeSetNum == 1) {
			toggleSet1.isOn = true;
		} else{
			toggleSet2.isOn = true;
		}
		SetEquipment (activeSetNum);
		toggleSet0.onValueChanged.AddListener ((bool a) => SetEquipment (0));
		toggleSet1.onValueChanged.AddListener ((bool a) => SetEquipment (1));
		toggleSet2.onValueChanged.AddListener ((bool a) => SetEquipment (2));
		// ClickPlay runs on every value change, whether the toggle turns on or off.
		toggleSet0.onValueChanged.AddListener ((bool a) => ClickPlay ());
		toggleSet1.onValueChanged.AddListener ((bool a) => ClickPlay ());
		toggleSet2.onValueChanged.AddListener ((bool a) => ClickPlay ());
	}

	/// <summary>
	/// The GameManager is looked up when first needed and cached; if none is found the call is
	/// skipped and the lookup is tried again next time.
	/// </summary>
	void ClickPlay(){
		if (gameManager == null) {
			gameManager = ObjectFinder.GetGameManager ();
		}
		if (gameManager != null) {
			gameManager.clickPlay ();
		}
	}

	public void SetEquipment(int _setNum){
		activeSetNum = _setNum;
		setNumString = _setNum.ToString ();
		// A toggle that turns off also reports a change, so these guards return unless the
		// matching toggle is on, and only the newly chosen set is loaded. activeSetNum and
		// setNumString are already updated before any return.
		if (activeSetNum == 0 && !toggleSet0.isOn) {
			return;
		}
		if (activeSetNum == 1 && !toggleSet1.isOn) {
			return;
		}
		if (activeSetNum == 2 && !toggleSet2.isOn) {
			return;
		}
		
		// For set 2 the primary weapon is read from primaryWeaponKey + "2"; an empty slot gives
		// the same defaults as a fresh loadout.
		activePrimaryWeaponId = PlayerPrefs.GetInt (ArmoryManager.primaryWeaponKey + setNumString, 0);
		activeExplosiveWeaponId = PlayerPrefs.GetInt (ArmoryManager.explosiveWeaponKey + setNumString, 20);
		activeEnergyWeaponId = PlayerPrefs.GetInt (ArmoryManager.energyWeaponKey + setNumString, 30);
		activeMeleeWeaponId = PlayerPrefs.GetInt (ArmoryManager.meleeWeaponKey + setNumString, 0);
		activeSupportDroneId = PlayerPrefs.GetInt (ArmoryManager.droneKey + setNumString, 0);
		activePlayerModelId = PlayerPrefs.GetInt (ArmoryManager.playerKey + setNumString, 0);
		activePlayerMaterial = PlayerPrefs.GetInt (ArmoryManager.matSetKey + setNumString, 0);
		activePlayerPerkId = PlayerPrefs.GetInt (ArmoryManager.perkKey + setNumString, 0);

		PlayerPrefs.SetInt (ArmoryManager.actSetKey, activeSetNum);

		// The chosen set is copied into the unsuffixed keys; the per-set keys themselves are not
		// written here.
		PlayerPrefs.SetInt (ArmoryManager.primaryWeaponKey, activePrimaryWeaponId);
		PlayerPrefs.SetInt (ArmoryManager.explosiveWeaponKey, activeExplosiveWeaponId);
		PlayerPrefs.SetInt (ArmoryManager.energyWeaponKey, activeEnergyWeaponId);
		PlayerPrefs.SetInt (ArmoryManager.meleeWeaponKey, activeMeleeWeaponId);
		PlayerPrefs.SetInt (ArmoryManager.droneKey, activeSupportDroneId);
		PlayerPrefs.SetInt (ArmoryManager.playerKey, activePlayerModelId);
		PlayerPrefs.SetInt (ArmoryManager.matSetKey, activePlayerMaterial);
		PlayerPrefs.SetInt (ArmoryManager.perkKey, activePlayerPerkId);
		PlayerPrefs.Save ();
	}
}
