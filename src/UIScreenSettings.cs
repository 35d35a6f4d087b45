/*
 * A settings screen that, when shown, brings one of two Google Play Games panels into view by
 * moving its anchored position. On Android it shows the sign-in panel if the player is not
 * authenticated and the signed-in panel otherwise. On other platforms both panels are moved away
 * and the parent of the signed-in panel is deactivated. Both panel references must be set, or
 * nothing changes.
 */
using UnityEngine;
using GooglePlayGames;

public class UIScreenSettings : UIScreen
{
    public GameObject gpSignInPanel;
    public GameObject gpSignedInPanel;

    protected override void ActionsOnActivation()
    {
        if (Application.platform == RuntimePlatform.Android)
            ShowSignInButton(!PlayGamesPlatform.Instance.IsAuthenticated());
        else
            HideGPButtons();
    }

    protected override void ActionsOnDeactivation()
    {
    }

    public void ShowSignInButton(bool show)
    {
        if (gpSignedInPanel != null && gpSignInPanel != null)
        {
            Vector2 onScreenPos = new Vector2(0, 0);
            // A y offset of -1000 pushes a panel out of view without deactivating it.
            Vector2 offScreenPos = new Vector2(0, -1000);
            if (show)
            {
                gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = onScreenPos;
                gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = offScreenPos;
            }
            else
            {
                gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = offScreenPos;
                gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = onScreenPos;
            }
        }
    }

    public void HideGPButtons()
    {
        if (gpSignedInPanel != null && gpSignInPanel != null)
        {
            Vector2 offScreenPos = new Vector2(0, -1000);
            gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = offScreenPos;
            gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = offScreenPos;

            // Also deactivates the parent object of the signed-in panel, which hides everything
            // under that parent.
            gpSignedInPanel.transform.parent.gameObject.SetActive(false);
        }
    }
}
