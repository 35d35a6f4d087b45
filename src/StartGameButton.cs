/*
 * Shows or hides the start-game button, remembering its designed position in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartGameButton : MonoBehaviour {
    public GameObject sgButton;

    private Vector2 activePos;
    private Vector2 hidePos;

    private RectTransform myRectTransform;

    private void Awake() {
        myRectTransform = sgButton.GetComponent<RectTransform>();
        activePos = myRectTransform.GetComponent<RectTransform>().anchoredPosition;
        hidePos = new Vector2(0f, -1000f);
    }

    public void HideButton(bool hidden) {
        
        if (hidden) {
            myRectTransform.anchoredPosition = hidePos;
            sgButton.SetActive(false);
        }
        else if(SceneManager.GetActiveScene().name == "lobby") {
            sgButton.SetActive(true);
            myRectTransform.anchoredPosition = activePos;
        }
    }
}
