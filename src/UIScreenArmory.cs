/*
 * The armory screen: it switches the menu camera into armory mode while shown and out of it when
 * hidden, and marks the armory manager as initialized on every activation.
 */
using UnityEngine;


public class UIScreenArmory : UIScreen
{

    public ArmoryManager armoryManager;

    private Camera mainCamera;

    protected override void ActionsOnActivation()
    {
        if (mainCamera != null)
        {
            mainCamera.GetComponent<CameraMenu>().ActivateArmoryCameraMode(true);
        }

        // Set even when no camera was found.
        armoryManager.initialized = true;
    }

    protected override void ActionsOnDeactivation()
    {
        if (mainCamera != null)
        {
            mainCamera.GetComponent<CameraMenu>().ActivateArmoryCameraMode(false);
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        mainCamera = ObjectFinder.GetCamera();
    }

}
