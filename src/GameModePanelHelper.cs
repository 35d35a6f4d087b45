using UnityEngine;

/// <summary>
/// Shows the lobby panel of the current game mode: each panel is named after its mode ("PVP",
/// "PVE", "Assault", ...), and an unknown mode hides them all.
/// </summary>
public class GameModePanelHelper : MonoBehaviour
{
    public GameObject[] modePanels = new GameObject[0];

    public void ChangeMode(string gameMode)
    {
        foreach (GameObject panel in modePanels)
        {
            if (panel != null)
                panel.SetActive(panel.name == gameMode);
        }
    }
}
