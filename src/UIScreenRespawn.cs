/*
 * The respawn screen. It can enable the respawn button on activation and shows the director's
 * respawn count, and it always disables the button on deactivation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenRespawn : UIScreen
{
    public Text respawnsLeftCount;
    public Button respawnButton;

    public bool activateRespawnButtonOnStart;

    protected override void ActionsOnActivation()
    {
        base.ActionsOnActivation();

        // The button is enabled only when this flag is set; deactivation always disables it.
        if (activateRespawnButtonOnStart && respawnButton != null)
        {
            respawnButton.interactable = true;
        }

        if (respawnsLeftCount != null)
        {
            Director director = ObjectFinder.GetDirector();
            if (director != null)
            {
                // The text keeps its previous value when no director is found.
                respawnsLeftCount.text = director.RespawnCount.ToString();
            }
        }
    }

    protected override void ActionsOnDeactivation()
    {
        base.ActionsOnDeactivation();

        if (respawnButton != null)
        {
            respawnButton.interactable = false;
        }
    }

}
