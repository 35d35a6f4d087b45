/*
 * The in-game HUD screen. It enables the health-bar canvas while shown, and it shows the extra
 * game UI in every scene except the one named "lobby".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIScreenGame : UIScreen
{
    public GameObject gameAdditionalUI;
    public Canvas HealthBarsCanvas;

    private bool showAdditionalUi;

    protected override void ActionsOnActivation()
    {
        gameAdditionalUI.SetActive(showAdditionalUi);
        HealthBarsCanvas.enabled = true;
    }

    protected override void ActionsOnDeactivation()
    {
        HealthBarsCanvas.enabled = false;
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        // Decided once, in Awake, from the scene loaded at that time; later activations reuse the
        // result.
        if (SceneManager.GetActiveScene().name != "lobby")
        {
            showAdditionalUi = true;
        }
        else
        {
            showAdditionalUi = false;
        }
    }

}
