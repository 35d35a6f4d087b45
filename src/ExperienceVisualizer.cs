/*
 * Turns the player's experience total into a level and drives the rank icons, texts, progress
 * slider and bonus pop-up that show it. A table of cumulative thresholds is built from a start
 * amount and a growth factor read from PlayerPrefs, with defaults when these are missing. Entry i
 * is the experience at which level index i ends. Static wrappers send every query through a scene
 * instance that is found on first use, and its FindComponents builds the table before any lookup.
 * UpdateExperienceVisualisation takes new totals, detects level changes and feeds the bonus
 * display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceVisualizer : MonoBehaviour {

	public static ExperienceVisualizer _instance;

	public Sprite[] rankSprites;
	public Image rankImage1;
	public Image rankImage2;
	public Slider expSlider;
	public Text xpText;
	public Text rankText1;
	public Text rankText2;
	public Text expBonusText;
	public Color flashEfectColor;
	
	public static int maxLevel = 40;
	/// <summary>
	/// Last table entry; totals above it are clamped to it.
	/// </summary>
	public static int maxExperience;
	
	int 	currentExperince,  newLevel;

	float 	effectMaxShowTime = 1.5f,
			bonusExperiance,
			currentLevelExperinceStart,
			currentLevelExperinceEnd,
			currentLevelExperinceCount,
			effectShowTime,
			bonusAccumulated;

	bool componentsFound;
	
	bool effectCorRunning;
	Color startSliderColor;
	Image sliderImage;
	Coroutine expEffectCoroutine;
	GameObject expEffectGameObject;
	Animator expEffectAnimator;

	/// <summary>
	/// Stays -1 until FindComponents works out the first level.
	/// </summary>
	int currentLevel = -1;

	Sprite rankSprite;
	//For RemoteSettings
	int startLevelExp = 5000;
	float levelRiseSpeed = 1.08f;

	/// <summary>
	/// Cumulative thresholds rebuilt by GenerateExpTable; with 5000 and 1.08 they begin 5000,
	/// 10400, 16232.
	/// </summary>
	[SerializeField]
	List<int> levelsTable = new List<int> ();

	void Start () {
		if (!componentsFound) {
			FindComponents ();
		}
	}

	public int CurrentLevel{
		get{ return currentLevel;}
	}

	void FindComponents(){
		
		if (componentsFound) {
			return;
		}
		// The table must exist before maxExperience and the level are read below.
		GenerateExpTable (maxLevel);
		if (expBonusText != null) {
			expEffectGameObject = expBonusText.transform.parent.gameObject;
			expEffectGameObject.SetActive (false);
			expEffectAnimator = expEffectGameObject.GetComponent<Animator> ();
		}
		
		maxExperience = levelsTable [maxLevel - 1];
		currentExperince = CrystalsManager.GetExperienceCount ();
		currentExperince = currentExperince <= maxExperience ? currentExperince : maxExperience;
		currentLevel = GetLevelInstance ();
		UpdateVisualisation (true);
		componentsFound = true;
		if (expSlider != null) {
			sliderImage = expSlider.GetComponentInChildren<Image> ();
			startSliderColor = sliderImage.color;
		}
	}

	void GenerateExpTable(int _levelCap){
		string prefValue;
		bool isParsed;
		float tempLevFloat = 0;
		float tempRiseFloatVal = 0;
		int tempInt = 0;
		float tempFloat = 0;

		// When this flag shows the progression settings changed, a table is first built from the
		// previous constants to capture the player's fractional level under the old curve. The
		// flag is then cleared, so this block runs once per change.
		if (PlayerPrefs.GetInt (RemoteSettingsManager.levSettingsUpdatedK,0) == 1) {
			prefValue = PlayerPrefs.GetString (RemoteSettingsManager.prevProgrConstCountK);
			prefValue = Assets.Scripts.Common.B64X.Decrypt (prefValue,CrystalsManager.expPswd);
			isParsed = int.TryParse (prefValue, out startLevelExp);
			if (isParsed == false) {
				startLevelExp = RemoteSettingsManager.defaultStartExpCount;
			}
			prefValue = PlayerPrefs.GetString (RemoteSettingsManager.prevProgrConstSpeedK);
			prefValue = Assets.Scripts.Common.B64X.Decrypt (prefValue,CrystalsManager.expPswd);
			isParsed = float.TryParse (prefValue, out levelRiseSpeed);
			if (isParsed == false) {
				levelRiseSpeed = RemoteSettingsManager.defaultLevelRiseSpeed;
			}
			Debug.Log ("ExperienceVisualizer: Building TEMP EXP table. StartXP: " + startLevelExp + " Rise Speed: " + levelRiseSpeed);

			tempInt = 0;
			tempFloat = 0;
			levelsTable.Clear ();
			for (int i = 0; i < _levelCap; i++) {
				// Each step grows by levelRiseSpeed, is truncated to int and added to the running
				// total: 5000, then 5000 + 5400 = 10400, then + 5832 = 16232.
				tempFloat = (i == 0) ? startLevelExp : tempFloat * levelRiseSpeed;
				tempInt += (int)tempFloat;
				levelsTable.Add (tempInt);
			}
			tempLevFloat = GetLevelFloat ();
			Debug.Log ("ExperienceVisualizer:  tempLevFloat " + tempLevFloat);
			PlayerPrefs.SetInt (RemoteSettingsManager.levSettingsUpdatedK,0);
			PlayerPrefs.Save ();

		}

		// Current constants are decrypted with the experience key; a missing or unparsable value
		// falls back to the RemoteSettingsManager default.
		if (PlayerPrefs.HasKey (RemoteSettingsManager.progrConstCountK)) {
			prefValue = PlayerPrefs.GetString (RemoteSettingsManager.progrConstCountK);
			prefValue = Assets.Scripts.Common.B64X.Decrypt (prefValue,CrystalsManager.expPswd);
			isParsed = int.TryParse (prefValue, out startLevelExp);
			if (isParsed == false) {
				startLevelExp = RemoteSettingsManager.defaultStartExpCount;
			}
		} else {
			startLevelExp = RemoteSettingsManager.defaultStartExpCount;
		}
		if (PlayerPrefs.HasKey (RemoteSettingsManager.progrConstSpeedK)) {
			prefValue = PlayerPrefs.GetString (RemoteSettingsManager.progrConstSpeedK);
			prefValue = Assets.Scripts.Common.B64X.Decrypt (prefValue,CrystalsManager.expPswd);
			isParsed = float.TryParse (prefValue, out levelRiseSpeed);
			if (isParsed == false) {
				levelRiseSpeed = RemoteSettingsManager.defaultLevelRiseSpeed;
			}
		} else {
			levelRiseSpeed = RemoteSettingsManager.defaultLevelRiseSpeed;
		}
		Debug.Log ("ExperienceVisualizer: Building EXP table. StartXP: " + startLevelExp + " Rise Speed: " + levelRiseSpeed);
		levelsTable.Clear ();
		tempInt = 0;
		tempFloat = 0;
		for (int i = 0; i < _levelCap; i++) {
			tempFloat = (i == 0) ? startLevelExp : tempFloat * levelRiseSpeed;
			tempInt += (int)tempFloat;
			levelsTable.Add (tempInt);
		}
		// If the old-curve level was above 0 and differs under the new table, the experience total
		// is rewritten so the player keeps the same fractional level, for example 2.274 stays
		// 2.274.
		if (tempLevFloat > 0) {
			tempRiseFloatVal = GetLevelFloat ();
			Debug.Log ("ExperienceVisualizer: Check updated level value: Old value " + tempLevFloat + " New value: " + tempRiseFloatVal);
			if (tempLevFloat != tempRiseFloatVal) {
				int expCount = GetExpCount (tempLevFloat);
				CrystalsManager.SetExperienceCount (expCount, false);
			}
		}
	}

	Sprite GetLevelSpriteInstance(int _level){
		// Levels past the last sprite reuse the final one.
		if (rankSprites.Length > _level) {
			return rankSprites [_level];
		} else {
			return rankSprites [rankSprites.Length - 1];
		}
	}

	int GetLevelInstance(){
		var xp = CrystalsManager.GetExperienceCount ();
		xp = xp <= maxExperience ? xp : maxExperience;

		// Returns the index of the first threshold above the total: 12000 with the table above
		// gives 2, shown as level 3. A total at the cap gives maxLevel - 1.
		for (int i = 0; i < levelsTable.Count; i++) {
			if (xp < levelsTable [i]) {
				return i;
			}
		}
		return maxLevel - 1;
	}

	float GetLevelFloatInstance(){

		var exp = CrystalsManager.GetExperienceCount ();
		maxExperience = levelsTable [maxLevel - 1];
		
		// At or above the cap the result is exactly maxLevel.
		if(exp >= maxExperience){
			exp = maxExperience;
			return maxLevel;
		}

		int startLevelExp;
		int endLevelExp;

		for (int i = 0; i < levelsTable.Count; i++) {
			if (exp < levelsTable [i]) {
				endLevelExp = levelsTable [i];
				startLevelExp = i <= 0 ?  0: levelsTable[i-1] ;
				
				// Progress within the band is rounded to three decimals and added to the index:
				// 12000 gives (12000 - 10400) / 5832 ≈ 0.274, so 2.274.
				float tempLevProgress = (float)(exp - startLevelExp) / (float)(endLevelExp - startLevelExp);
				tempLevProgress = Mathf.Round (tempLevProgress * 1000)/1000;
				tempLevProgress = i + tempLevProgress;
				
				tempLevProgress = Mathf.Clamp (tempLevProgress, 0, maxLevel);
				return tempLevProgress;
			}
		}

		return 0f;
	}
	
	/// <summary>
	/// Reverses GetLevelFloatInstance: 2.274 gives index 2 and fraction 0.274, so 10400 +
	/// (int)(5832 × 0.274) = 11997, and truncation can lose a few points. An input of maxLevel
	/// becomes index maxLevel - 1 with fraction 1, which gives the full cap. It also overwrites the
	/// shared band start and end fields.
	/// </summary>
	int GetExpCountInstance(float _levProp){

		_levProp = Mathf.Clamp (_levProp, 0, maxLevel);
		int indexLev = Mathf.FloorToInt (_levProp);
		indexLev = Mathf.Clamp (indexLev, 0, maxLevel - 1);
		float fractLev =  _levProp - indexLev;

		currentLevelExperinceStart = (indexLev <= 0 ? 0 : levelsTable [indexLev - 1]);
		currentLevelExperinceEnd = levelsTable [indexLev];

		var fractExp = (int)((currentLevelExperinceEnd - currentLevelExperinceStart) * fractLev);
		var exp = (int)currentLevelExperinceStart + fractExp;
		exp = Mathf.Clamp (exp, 0, GetMaxExpCountInstance());

		return exp;
	}
	
	int GetMaxExpCountInstance(){
		// Builds the table on demand if it is called before the table exists.
		if(levelsTable.Count == 0){
			GenerateExpTable (maxLevel);
		}
		currentLevelExperinceEnd = levelsTable [levelsTable.Count-1];
		return (int)currentLevelExperinceEnd;
	}

	void UpdateExperienceVisualisationInstance(int _currentExperience, bool _localData = true){
		// The bonus is the change since the last total seen; a drop gives no pop-up because
		// UpdateVisualisation only reacts to a positive bonus.
		bonusExperiance = _currentExperience - currentExperince;
		currentExperince = _currentExperience;
		currentExperince = currentExperince <= maxExperience ? currentExperince : maxExperience;

		newLevel = GetLevelInstance ();

		// On a level change this does a full refresh, shows a new-level notification with the
		// 1-based number, asks for a score counter update, and syncs to the cloud only when
		// _localData is true.
		if (newLevel != currentLevel) {
			currentLevel = newLevel;
			UpdateVisualisation (true, bonusExperiance);
			NotificationsManager.ShowNotification(NotificationsManager.NotificationType.NewLevel, (currentLevel + 1).ToString());
			PlayerSpawner spawner = ObjectFinder.GetPlayerSpawner();
			if(spawner != null)
			{
				spawner.RequestScoreCpunterUpdate();
			}
			if (_localData == true) {
				GooglePGSHelper.CloudSynchronise (false);
			}
		} else {
			UpdateVisualisation (false, bonusExperiance);
		}
	}

	void UpdateVisualisation(bool _updateLevel, float _bonus = 0f){
		if (_updateLevel) {
			// The slider spans only the current level's band, from the previous threshold to the
			// current one.
			currentLevelExperinceStart = (currentLevel <= 0 ? 0 : levelsTable [currentLevel - 1]);
			currentLevelExperinceEnd = levelsTable [currentLevel];
			currentLevelExperinceCount = currentLevelExperinceEnd - currentLevelExperinceStart;
			currentExperince = CrystalsManager.GetExperienceCount ();

			if (expSlider != null) {
				expSlider.minValue = currentLevelExperinceStart;
				expSlider.maxValue = currentLevelExperinceEnd;
			}
			if (rankText1 != null) {
				rankText1.text = (currentLevel + 1).ToString ();
			}
			if (rankText2 != null) {
				rankText2.text = (currentLevel + 1).ToString ();
			}
			rankSprite = GetLevelSpriteInstance (currentLevel);
			if (rankImage1 != null) {
				rankImage1.sprite = rankSprite;
			}
			if (rankImage2 != null) {
				rankImage2.sprite = rankSprite;
			}
		}

		if (xpText != null) {
			currentLevelExperinceStart = (currentLevel <= 0 ? 0 : levelsTable [currentLevel - 1]);
			currentLevelExperinceEnd = levelsTable [currentLevel];
			currentLevelExperinceCount = currentLevelExperinceEnd - currentLevelExperinceStart;
			currentExperince = CrystalsManager.GetExperienceCount ();

			// Shows progress inside the band, for example 1600/5832 at 12000 experience.
			xpText.text = (int)(currentExperince - currentLevelExperinceStart) + "/"
			+ (int)currentLevelExperinceCount;
		}
		if (expSlider != null) {
			expSlider.value = currentExperince;
		}

		if (_bonus > 0f) {
			// While the pop-up runs, resetting effectShowTime keeps it up for another full 1.5 s,
			// and the shown bonus adds up every gain in that time.
			if (effectCorRunning) {
				// Extend the effect and add more bonus
				effectShowTime = 0f;
				bonusAccumulated += _bonus;
				if (expBonusText != null) {
					expBonusText.text = "+" + ((int)bonusAccumulated).ToString ();
				}
			} else {
				// The pop-up starts only when a bonus text exists, since the coroutine writes to
				// it and to its parent object.
				if (expBonusText != null) {
					bonusAccumulated = _bonus;
					expEffectCoroutine = StartCoroutine (ExpVisCoroutine(_bonus));
				}

			}
			if (expEffectAnimator != null) { 
				expEffectAnimator.Play ("PopUpSh", 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Fades the slider color from flashEfectColor back to its original color over
	/// effectMaxShowTime, then hides the pop-up and clears the running flag.
	/// </summary>
	protected System.Collections.IEnumerator ExpVisCoroutine(float _bonus){
		effectCorRunning = true;
		expEffectGameObject.SetActive (true);
		expBonusText.text = "+" + ((int)_bonus).ToString ();
		effectShowTime = 0f;
		while (effectShowTime < effectMaxShowTime) {
			effectShowTime += Time.deltaTime;
			if (sliderImage != null) {
				sliderImage.color = Color.Lerp (flashEfectColor, startSliderColor, effectShowTime / effectMaxShowTime);
			}
			yield return null;
		}
		expEffectGameObject.SetActive (false);
		effectCorRunning = false;
	}

	void OnDisable(){
		if (expEffectCoroutine != null) {
			StopAllCoroutines ();
			// The stopped pop-up cannot end itself, so it is ended here as it would end.
			expEffectGameObject.SetActive (false);
			effectCorRunning = false;
			if (sliderImage != null) {
				sliderImage.color = startSliderColor;
			}
		}
	}



	public static void UpdateExperienceVisualisation(int _expCount, bool _localData = true){
		instance.UpdateExperienceVisualisationInstance (_expCount,_localData);
	}
	public static Sprite GetLevelSprite(int _level){
		return instance.GetLevelSpriteInstance (_level);
	}

	public static int GetLevel(){
		return instance.GetLevelInstance ();
	}
	public static int GetCurrentLevel(){
		return instance.CurrentLevel;
	}
	public static float GetLevelFloat(){
		return instance.GetLevelFloatInstance ();
	}
	public static int GetExpCount(float _levProp){
		return instance.GetExpCountInstance (_levProp);
	}
	public static int GetMaxExpCount(){
		return instance.GetMaxExpCountInstance ();
	}
	/// <summary>
	/// Finds the scene instance on first use and sets it up, so static queries work even before
	/// Start runs.
	/// </summary>
	public static ExperienceVisualizer instance{
		get { 
			if (_instance == null) { 
				_instance = (ExperienceVisualizer)FindObjectOfType (typeof(ExperienceVisualizer));
				_instance.FindComponents ();

			} 
			return _instance; }
	}
}
