/*
 * A screen that shows the tutorial every time it is activated, using a TutorialUIManager child
 * that is looked up during FindComponents.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenTutorial : UIScreen
{
    private TutorialUIManager tutorialUiManager;

    protected override void ActionsOnActivation()
    {
        // Needs a TutorialUIManager among the children, because the field is only set in
        // FindComponents.
        tutorialUiManager.ShowTutorial();
    }

    protected override void ActionsOnDeactivation()
    {
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        tutorialUiManager = GetComponentInChildren<TutorialUIManager>();
    }
}
