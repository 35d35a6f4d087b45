/*
 * Records the player's data-consent choice in PlayerPrefs and drives the consent screens. The main
 * dialog appears either on first run or on demand. Its accept and decline handlers close it and
 * persist the choice through SetConcentStatusInstance. Static wrappers forward to the instance
 * stored in Awake and do nothing, or report unknown, when no instance exists yet.
 */
using UnityEngine;
using BeardedManStudios.Network;


public class GDPRmanager : MonoBehaviour {
	
	/// <summary>
	/// PlayerPrefs key holding the ConsentStatus as an int; a missing key reads as 0, which is
	/// unknown.
	/// </summary>
	public static string GDPRConsentKey = "GDPRConsentKey";

	
	public UISingleScreenBase GDPRconsentMain;
	public UISingleScreenBase GDPRconsentYes;
	public UISingleScreenBase GDPRconsentNo;


    /// <summary>
    /// The int values are what gets stored, so reordering or renumbering them changes how saved
    /// choices are read back.
    /// </summary>
    public enum ConsentStatus {
        unknown = 0,
        declined = 1,
        accepted = 2,
    }

    

	public ConsentStatus consentStatus;
    public static GDPRmanager instance { get; private set; }
	


    private void Awake() {

        instance = this;
    }



	
	/// <summary>
	/// The dialog opens only while the stored value is 0, so once the player has accepted or
	/// declined it is not shown again here; ShowGDPRconsentForced skips that check.
	/// </summary>
	public void ShowGDPRconsentDialogInstance() {
        
		//first time?
		if(PlayerPrefs.GetInt(GDPRConsentKey,0) == 0) {
		    GDPRconsentMain.ActivateScreen();
            GDPRconsentMain.Localize();
		} 
	}
	
	public void ShowGDPRconsentForced() {
		GDPRconsentMain.ActivateScreen();
        GDPRconsentMain.Localize();
	}
	
	/// <summary>
	/// Accepting shows a follow-up screen; declining below only closes the main dialog.
	/// </summary>
	public void GDPRaccepted() {
		GDPRconsentMain.DeactivateScreen();
		GDPRconsentYes.ActivateScreen();
        GDPRconsentYes.Localize();        
		SetConcentStatusInstance(ConsentStatus.accepted);

    }
	
	public void GDPRdeclined() {
		GDPRconsentMain.DeactivateScreen();
		SetConcentStatusInstance(ConsentStatus.declined);
	}
	



    /// <summary>
    /// Compares against the stored value rather than the in-memory field, and returns before saving
    /// when it is unchanged. For example, with 2 stored, passing accepted writes nothing.
    /// </summary>
    private void SetConcentStatusInstance(ConsentStatus _concentStatus) {
        consentStatus = (GDPRmanager.ConsentStatus)PlayerPrefs.GetInt(GDPRConsentKey,0);
        if(consentStatus == _concentStatus) return;

        consentStatus = _concentStatus;
        Debug.Log("Set Appodeal consent status: "+ consentStatus);

        switch(_concentStatus) {
            case ConsentStatus.unknown:
                PlayerPrefs.SetInt(GDPRConsentKey, (int)ConsentStatus.unknown);
                DisablePersonalDataCollection();
                break;
            case ConsentStatus.declined:
                PlayerPrefs.SetInt(GDPRConsentKey, (int)ConsentStatus.declined);
                DisablePersonalDataCollection();
                break;
            case ConsentStatus.accepted:
                PlayerPrefs.SetInt(GDPRConsentKey, (int)ConsentStatus.accepted);
                EnablePersonalDataCollection();

                break;
        }

        PlayerPrefs.Save();
    }




    private ConsentStatus GetAdConcentStatusInstance() {
        consentStatus = (GDPRmanager.ConsentStatus)PlayerPrefs.GetInt(GDPRConsentKey,0);
        return consentStatus;
    }


    public void ShowPrivacyPolicy() {
        Application.OpenURL("https://sites.google.com/view/norrevia/privacy-policy");
    }
	
	
    private void EnablePersonalDataCollection() {
        


    }

    


    private void DisablePersonalDataCollection() {

        


    }





    /// <summary>
    /// Reads straight from PlayerPrefs through the instance, but returns unknown whenever no
    /// instance exists, even if a choice was saved.
    /// </summary>
    public static ConsentStatus GetAdConcentStatus() {
        if (instance != null) return instance.GetAdConcentStatusInstance();
        return ConsentStatus.unknown;
    }

    public static void SetAdConcentStatus(ConsentStatus _concentStatus) {
        if (instance != null) instance.SetConcentStatusInstance(_concentStatus);
    }

    public static void ShowGDPRConcentDialog() {
        if (instance != null) instance.ShowGDPRconsentForced();
    }

}
