/*
 * Shows either the sign-in or the sign-out button by placing it at the world origin and parking
 * the other 1000 units below; passing true shows sign-in.
 */
using UnityEngine;

public class PGSButtonManager : MonoBehaviour {
    public RectTransform signInButton;
    public RectTransform signOutButton;
    private Vector2 hidePos = new Vector2(0f, -1000f);
    private Vector2 activePos = new Vector2(0f, 0f);
	
    public void SetSignInMode (bool signInMode)
    {
        signInButton.position = signInMode == false ? hidePos : activePos;
        signOutButton.position = signInMode == false ? activePos : hidePos;
    }
}
