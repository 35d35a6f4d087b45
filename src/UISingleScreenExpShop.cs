/*
 * A shop screen where crystals buy experience bonuses. On first localisation, each
 * ExpBonusButton's price and level are encrypted into prop0 and prop1, and its button is hooked to
 * UnlockExpBonus with its tier. Later purchases read these encrypted values back instead of the
 * plain fields. InstanceReinitializePanel hides every button whose level the player has already
 * reached, or that is inactive. The static ReinitializePanel lets other code request this refresh
 * through the last localised instance.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Common;
using System.Text.RegularExpressions;

public class UISingleScreenExpShop : UISingleScreenBase
{
	[SerializeField]
	public ExpBonusButton[] expBonusButtons;

	private bool expBonusInitialized = false;

	private int currentLevel;

	ExpBonusButton expBonusButton;

	public override void Localize()
	{
		base.Localize ();
		InitializePanel ();
        InstanceReinitializePanel();
        // The static instance is set only here, so ReinitializePanel does nothing until this
        // screen has been localised.
        instance = this;
	}

	public void UnlockExpBonus(int _tier)
	{
        // Tier 2 only refreshes the panel and buys nothing.
        if(_tier == 2)
        {
            InstanceReinitializePanel();
            return;
        }
        // Picks the first button whose tier matches.
        for (int i = 0; i < expBonusButtons.Length; i++)
		{
			if (expBonusButtons[i].tier == _tier)
			{
				expBonusButton = expBonusButtons[i];
				break;
			}
		}
		int price = Decrypt(expBonusButton.prop0);
		if (CrystalsManager.GetCrystalsCount() >= price)
		{
			int exp = Decrypt(expBonusButton.prop1);
			CrystalsManager.ChangeCrystalsCount(-price);
			// Passes the decoded level through ExperienceVisualizer.GetExpCount to
			// CrystalsManager.
			CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetExpCount(exp), true);

			ArmoryManager armorymanager = ObjectFinder.GetArmorymanager();
			if (armorymanager != null)
			{
				armorymanager.ReselectItem();
			}
		}
		else
		{
			// Without enough crystals, the screen for getting crystals opens instead.
			ObjectFinder.GetMenuManager().ShowGetCrystalsScreen();
		}
        InstanceReinitializePanel();
    }

	int Decrypt(string _string)
	{
		// The key joins two values, so both must match what Encrypt used.
		string s = B64X.Decrypt(_string, CrystalsManager.expPswd + MenuManager.MidState);
		// Takes the first run of digits in the decrypted text, and returns 0 if there is none.
		Match m = Regex.Match(s, @"(\d+)");
        if (m.Success)
        {
            return int.Parse(m.Groups[1].Value);
        }
        return 0;
	}

	string Encrypt(int _int)
	{
		string s = B64X.Encrypt("zF" + _int.ToString() + "@", CrystalsManager.expPswd + MenuManager.MidState);

		return s;
	}

	void InitializePanel()
	{
		// Localize can run again, and this guard stops the listeners and the text suffixes from
		// being added twice.
		if (expBonusInitialized)
		{
			return;
		}

		Button bonusButton = null;
		Text bonusCountText = null;
		for (int i = 0; i < expBonusButtons.Length; i++)
		{
			expBonusButton = expBonusButtons[i];

			expBonusButton.prop0 = Encrypt(expBonusButton.price);
			expBonusButton.prop1 = Encrypt(expBonusButton.level);

			int _tier = expBonusButton.tier;
			bonusButton = expBonusButton.bonusButton.GetComponent<Button>();
			// Copies the tier into a local so each listener captures its own value rather than the
			// loop state.
			bonusButton.onClick.AddListener(delegate {UnlockExpBonus(_tier);});

			bonusCountText = expBonusButton.bonusCountText;
			if (bonusCountText != null)
			{
				// Appends the level plus one, so the label shows a one-based level; for example,
				// level 4 shows as 5.
				bonusCountText.text += " " + (expBonusButton.level + 1).ToString();
			}

			bonusCountText = expBonusButton.priceText;
			if (bonusCountText != null)
			{
				bonusCountText.text = expBonusButton.price.ToString();
			}
		}
		expBonusInitialized = true;
	}

	void InstanceReinitializePanel()
	{
		currentLevel = ExperienceVisualizer.GetCurrentLevel();
		for (int i = 0; i < expBonusButtons.Length; i++)
		{
			expBonusButton = expBonusButtons[i];

			// Example: at current level 5, buttons with level 5 or lower are hidden, while a level
			// 6 button stays visible if it is active.
			bool disable = (currentLevel >= expBonusButton.level) || (!expBonusButton.isActive);

			expBonusButton.bonusButton.SetActive(!disable);
		}
	}

    static UISingleScreenExpShop instance;

    public static void ReinitializePanel()
    {
        if (instance != null)
        {
            instance.InstanceReinitializePanel();
        }
    }
}

[System.Serializable]
public class ExpBonusButton
{
	public bool isActive = true;

	public int tier;
	public int price;
	public int level;

	public string prop0;
	public string prop1;

	public GameObject bonusButton;
	public Text bonusCountText;
	public Text priceText;
}
