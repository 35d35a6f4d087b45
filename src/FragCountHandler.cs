/*
 * Keeps a frag limit between 5 and 50 in PlayerPrefs under FragLimit and mirrors it in an input
 * field. Enabling loads and clamps the stored value, and SetFragsCount parses, clamps, shows and
 * saves the typed value.
 */
using UnityEngine;

public class FragCountHandler : MonoBehaviour 
{
    public UnityEngine.UI.Text fragCountText;

    private UnityEngine.UI.InputField inputField;
    private int fragCount;
    private int defaultFragCount = 5;

    // Use this for initialization
    void OnEnable ()
    {
        inputField = GetComponent<UnityEngine.UI.InputField>();
        fragCount = PlayerPrefs.GetInt("FragLimit");

        // A missing key reads as 0, so a first run stores 5; a stored 80 is cut to 50 below.
        if (fragCount < defaultFragCount)
        {
            fragCount = defaultFragCount;
            PlayerPrefs.SetInt("FragLimit", fragCount);
        }

        if (fragCount > 50)
        {
            fragCount = 50;
            PlayerPrefs.SetInt("FragLimit", fragCount);
        }

        inputField.text = PlayerPrefs.GetInt("FragLimit").ToString();
    }

    public void  SetFragsCount ()
    {
        if (int.TryParse(fragCountText.text, out fragCount))
        {
            if (fragCount < defaultFragCount)
            {
                fragCount = defaultFragCount;
            }

            if (fragCount > 50)
            {
                fragCount = 50;
            }
        }
        else
        {
            // Text that is not a whole number, such as empty input, falls back to 5.
            fragCount = defaultFragCount;
        }


        print("save text " + fragCount);
        inputField.text = fragCount.ToString();
        PlayerPrefs.SetInt("FragLimit", fragCount);
        PlayerPrefs.Save();
    }


}
