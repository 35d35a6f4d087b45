/*
 * Loads the saved PlayerName into the attached input field on enable. Through SetPlayerName, it
 * stores the linked Text's content back to PlayerPrefs and saves it.
 */
using UnityEngine;

public class PlayerNameHandler : MonoBehaviour 
{
    public UnityEngine.UI.Text playerNameText;

    private UnityEngine.UI.InputField inputField;

    void OnEnable ()
    {
        inputField = GetComponent<UnityEngine.UI.InputField>();
        inputField.text = PlayerPrefs.GetString("PlayerName");
    }

    public void  SetPlayerName ()
    {
        Debug.Log("save text " + playerNameText.text.ToString());
        PlayerPrefs.SetString("PlayerName", playerNameText.text.ToString());
        PlayerPrefs.Save();
    }
}
