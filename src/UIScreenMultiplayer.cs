/*
 * The multiplayer screen. On activation, when DamageChecker.CheckDamage returns false, it
 * localises hackedPanel and then shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenMultiplayer : UIScreen
{

    public UISingleScreenBase hackedPanel;

    protected override void ActionsOnActivation()
    {
        if (!DamageChecker.CheckDamage())
        {
            LocalisationManager.Initialise(hackedPanel.gameObject);
            hackedPanel.ActivateScreen();
        }
    }

    protected override void ActionsOnDeactivation()
    {
    }
}
