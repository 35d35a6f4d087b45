/*
 * Shows the player's first unseen tutorial, one at a time, with completion kept as PlayerPrefs
 * flags. ShowTutorial hides all seven panels and activates the first whose key is still 0, in a
 * fixed order. When none remain, it switches the GameManager to the PVE respawn screen.
 * TutorialFinished records a key and moves on to the next tutorial, and AllTutorialsShown reports
 * whether that final state has been reached.
 */
using UnityEngine;

public class TutorialUIManager : MonoBehaviour {

    public GameObject orbitalSupportTutorial;
    public GameObject supportDroneTutorial;
    public GameObject supportDroneModeTutorial;
    public GameObject specialAbilityTutorial;
    public GameObject weaponSelectTutorial;
    public GameObject cameraModeTutorial;
    public GameObject meleeTutorial;

    GameManager myGm;

    public void TutorialFinished (string type){
        // type must match one of the key strings below exactly; otherwise the shown tutorial's key
        // stays 0 and ShowTutorial brings the same panel back.
        PlayerPrefs.SetInt (type, 1); 
        PlayerPrefs.Save ();
        ShowTutorial ();
    }

    public void ShowTutorial () {
        
        // Fetched the first time it is needed and then cached; if none is found, the final mode
        // change is skipped.
        if (myGm == null) {
            myGm = ObjectFinder.GetGameManager ();
        }

        if (orbitalSupportTutorial.activeSelf) {
            orbitalSupportTutorial.SetActive (false);
        }
        if (supportDroneTutorial.activeSelf) {
            supportDroneTutorial.SetActive (false);
        }
        if (supportDroneModeTutorial.activeSelf) {
            supportDroneModeTutorial.SetActive (false);
        }
        if (specialAbilityTutorial.activeSelf) {
            specialAbilityTutorial.SetActive (false);
        }
        if (weaponSelectTutorial.activeSelf) {
            weaponSelectTutorial.SetActive (false);
        }
        if (cameraModeTutorial.activeSelf) {
            cameraModeTutorial.SetActive (false);
        }
        if (meleeTutorial.activeSelf) {
            meleeTutorial.SetActive (false);
        }

        // The orbital support tutorial is offered only while the player holds crystals. With none
        // it is passed over without being marked, so it can appear later.
        if (PlayerPrefs.GetInt ("OrbitalSupportTutorial") == 0 && CrystalsManager.GetCrystalsCount() > 0) {
            orbitalSupportTutorial.SetActive (true);
        } else if (PlayerPrefs.GetInt ("SupportDroneTutorial") == 0) {
            supportDroneTutorial.SetActive (true);
        } else if (PlayerPrefs.GetInt ("SupportDroneModeTutorial") == 0) {
            supportDroneModeTutorial.SetActive (true);
        } else if (PlayerPrefs.GetInt ("SpecialAbilityTutorial") == 0) {
            specialAbilityTutorial.SetActive (true);
        } else if (PlayerPrefs.GetInt ("WeaponSelectTutorial") == 0) {
            weaponSelectTutorial.SetActive (true);
        } else if (PlayerPrefs.GetInt ("CameraModeTutorial") == 0) {
            cameraModeTutorial.SetActive (true);
        } else if (PlayerPrefs.GetInt ("MeleeTutorial") == 0) {
            meleeTutorial.SetActive (true);
        } else {
            if (myGm != null) {
                myGm.ChangeMode (UIScreen.UIScreenType.GameRespawnUIPVE);
            }
        }
    }

    public bool AllTutorialsShown () {

        // Mirrors ShowTutorial: orbital support counts as done when it has been shown or when no
        // crystals are held, just as it is skipped there.
        int crystalsCount = CrystalsManager.GetCrystalsCount();
        int orbitalSupportShown = PlayerPrefs.GetInt ("OrbitalSupportTutorial", 0);
        int specialAbilityShown = PlayerPrefs.GetInt ("SpecialAbilityTutorial", 0);
        int supportDroneShown = PlayerPrefs.GetInt ("SupportDroneTutorial", 0);
        int supportDroneModeShown = PlayerPrefs.GetInt ("SupportDroneModeTutorial", 0);
        int weaponSelectShown = PlayerPrefs.GetInt ("WeaponSelectTutorial", 0);
        int cameraModeShown = PlayerPrefs.GetInt ("CameraModeTutorial", 0);
        int meleeShown = PlayerPrefs.GetInt ("MeleeTutorial", 0);

        //Check if there are any crystals, check if orbital support tutorial is shown
        if (orbitalSupportShown == 1 || (orbitalSupportShown == 0 && crystalsCount == 0)) {
            // The other six keys must all be exactly 1; a key never saved reads as 0 and yields
            // false.
            if (supportDroneShown == 1 && supportDroneModeShown == 1 && weaponSelectShown == 1 && specialAbilityShown == 1 && cameraModeShown == 1 && meleeShown == 1) {
                return true;
            }
        } 

        return false;
    }
}
