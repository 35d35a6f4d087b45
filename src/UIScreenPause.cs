/*
 * The pause screen sets time to 0.01 only without a primary socket, overriding the base time
 * scale.
 */
using UnityEngine;

public class UIScreenPause : UIScreen {

    protected override void ActionsOnActivation()
    {
        if (BeardedManStudios.Network.Networking.PrimarySocket == null)
        {
            Time.timeScale = 0.01f;
        }
    }
}
