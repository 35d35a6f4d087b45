/*
 * Routes ability requests to one of three ShooterSpecial components, chosen by the number each
 * reports from GetMyNum. Types 1 and 2 fire with -1. Type 3 fires a melee id and, when the shot
 * succeeds and a NetworkAgent exists, sends the type and id through SendAbilityRPC. Components are
 * gathered lazily, either in InitializeLocal or on the first UseAbility.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilitiesManager : MonoBehaviour {

	ShooterSpecial abilityDrone;
	ShooterSpecial abilityClass;
	ShooterSpecial abilityMelee;

	int abilityDroneId;
	int abilityClassId;
	public int abilityMeleeId;
	int abilityPlaceholderId;

	NetworkAgent networkAgent;
	bool localControl;

	List<ShooterSpecial> shootersSpecial;

	bool initialized;
	bool abilityUsed;

	public void InitializeLocal(){
		abilityMeleeId = PlayerPrefs.GetInt (ArmoryManager.meleeWeaponKey, 0);
		localControl = true;
		if (!initialized) {
			FindComponents ();
		}
	}

	public void UseAbility(int _abilityType, int _abilityId = -1){
		abilityUsed = false;

		if(!initialized)
		FindComponents ();

		switch (_abilityType) {
			case 1:
			abilityDrone.Shoot (-1);
			break;
			case 2:
			abilityClass.Shoot (-1);
			break;
			case 3:
			// An id of -1 falls back to abilityMeleeId, which InitializeLocal reads from
			// PlayerPrefs with a default of 0.
			if (_abilityId == -1)
				_abilityId = abilityMeleeId;
			abilityUsed = abilityMelee.Shoot (_abilityId);
			if (abilityUsed && networkAgent != null) {
				networkAgent.SendAbilityRPC (_abilityType, _abilityId);
			}
			break;
		}
	}

	void FindComponents(){

		if (networkAgent == null) {
			networkAgent = GetComponent<NetworkAgent> ();
			ComponentFinder cf = GetComponent<ComponentFinder> ();
			shootersSpecial = cf.ShootersSpecial ();
		}

		// A later shooter with the same number overwrites an earlier one, and every shooter,
		// matched or not, is initialized with this manager.
		foreach(ShooterSpecial s in shootersSpecial) {
			switch (s.GetMyNum()) {
				case 1: abilityDrone = s; break;
				case 2: abilityClass = s; break;
				case 3: abilityMelee = s; break;
				default: break;
			}
			s.Initialize (this);
		}

		initialized = true;
	}
}
