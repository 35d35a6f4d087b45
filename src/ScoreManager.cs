/*
 * Keeps the running score as a B64X-encoded string of the form "scr:<n>" instead of a plain
 * integer, and mirrors every change into the on-screen score text and the game-over text.
 * Initialise must run first. It finds the texts, using ObjectFinder's GameManager, and resets the
 * score to 0. ChangeScore decodes the stored string, adds the change, encodes the new value and
 * updates the texts.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Common;
using System;
using System.Text.RegularExpressions;
public class ScoreManager : MonoBehaviour
{ 
    private string scoreStringEncrypted;
    private string scoreStringDecrypted;
    private Text scoreText;
    private Text gameOverScoreText;
    private GameManager gameManager;

    #region Public Static Methods
    private static ScoreManager _instance;

    public static ScoreManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
                if (_instance == null)
                {
                    GameObject autoSingleton = (GameObject)Instantiate(Resources.Load("ScoreManager"));
                    _instance = autoSingleton.GetComponent<ScoreManager>();
                    autoSingleton.name = "(singleton) " + typeof(ScoreManager).ToString();
                    DontDestroyOnLoad(autoSingleton);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Takes the first run of digits and ignores any sign; for example "a-12b" gives 12, and a
    /// string with no digits gives 0.
    /// </summary>
    private int ReadString(string stringVal)
    {
        Match match = Regex.Match(stringVal, @"(\d+)");
        if (match.Success)
        {
            return Int32.Parse(match.Groups[1].Value);
        }
        return 0;
    }
    private string MakeString(int count)
    {
        return "CrystalsCount:" + count;
    }

    public static void Initialise()
    {
        ScoreManager.instance.FindElements();
    }

    public static void ChangeScore(int count)
    {
        instance.InstanceChangeScore(count);
    }

    public static int GetScore()
    {
        return instance.InstanceGetScore();
    }
    #endregion

    private void FindElements()
    {
        // Requires an object named "ScoreText" with a Text component in the scene.
        this.scoreText = GameObject.Find("ScoreText").GetComponent<Text>();
        this.gameManager = ObjectFinder.GetGameManager();
        // Includes inactive children, so the game-over text is found while its panel is hidden.
        // Matching is a case-insensitive substring check, and the first match wins.
        Text[] localText = this.gameManager.transform.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < localText.Length; i++)
        {
            if (localText[i].name.IndexOf("GameOverScoreText", StringComparison.OrdinalIgnoreCase) != -1)
            {
                this.gameOverScoreText = localText[i];
                break;
            }
        }
        this.InstanceResetScore();
    }
    public void InstanceResetScore()
    {
        this.scoreStringEncrypted = B64X.Encode("scr:0");
        VisualiseScore(0);
    }
    public void InstanceChangeScore(int plusScore)
    {
        // For example, with a stored score of 10, a change of 5 decodes 10, then stores the
        // encoded "scr:15" and shows 15.
        int score = GetScore() + plusScore;
        this.scoreStringDecrypted = "scr:" + score;
        this.scoreStringEncrypted = B64X.Encode(this.scoreStringDecrypted);
        VisualiseScore(score);
    }
    public int InstanceGetScore()
    {
        this.scoreStringDecrypted = B64X.Decode(this.scoreStringEncrypted);
        // A leading minus sign is kept, so a score of -5 reads back as -5.
        Match match = Regex.Match(this.scoreStringDecrypted, @"(-?\d+)");
        if (match.Success)
        {
            return Int32.Parse(match.Groups[1].Value);
        }
        else return 0;
    }

    private void VisualiseScore(int score)
    {
        // Either text may be missing; each is written only when it was found.
        if (this.scoreText != null)
        {
            this.scoreText.text = score.ToString();
        }
        if (this.gameOverScoreText != null)
        {
            this.gameOverScoreText.text = score.ToString();
        }
        else
        {
            Debug.Log("CANT FOND gameOverScoreText. FIx!");
        }
    }
}
