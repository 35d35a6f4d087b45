using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/* This is another HealthSlider implementation(alternative to BattleController) that can be used if you still want to see enemy health and name
 * but want to ensure correct slider behaviour for 3d third-person mode. Also can be used by instantiate when tank created.
 * It uses instantiated UI gameobjects same as BattleController so also use LoadPlayerStats.LifeBarOffset.
 * Main differences here lie in transforming WorldSpace position to ScreenSpacePosition (Camera.main.WorldToScreenPoint) on each 
 * frame and applying to RectTransform.position. This allows to convert any world space position to screen space one.
 * Diadvantage here that this way is: you have to manually guard your screen borders perimeters to prevent health slider go out of screen*/
public class HealthSliderHover : HealthSlider
{
    /// <summary>
    /// Multipliers on one twelfth of the screen height, applied in FindComponents; with a 1080 px
    /// screen, 1 gives 90 px and 1.05 gives 94.5 px.
    /// </summary>
    public float baseHealthBarOffset = 1f, baseNameOffset = 1.05f, thirdPersonOffset = 1f;
    /// <summary>
    /// Seconds a shown slider stays visible; above zero the slider starts hidden and is shown by
    /// SetValue, at zero it follows the owner from Initialize on.
    /// </summary>
    public float maxLifeTime = 2f;
    /// <summary>
    /// These hold the timing of the current Show run; lifeTime is reset to zero whenever a new
    /// value arrives while it runs.
    /// </summary>
    private float lifeTime, fadeTime, stayTime; //determine behaviour of slider when it fade out due to inactivity of tank
    public Text nameText;
    public Color allyColor = new Color(0f, 1f, 0f, 0.5f), enemyColor = new Color(1f, 0f, 0f, 0.5f);
    public Image sliderImage, targetFrameImage, rankImage;
    private Vector3 thirdPersonNameOffset; //offset vector3 for name for third-person mode
    //used for correct slider behaviour (no jitter) and to not clutter transform.position for slider if it is located outside screen borders 
    private float screenLeftBorder, screenRightBorder, screenTopBorder, screenBottomBorder;

    private Transform ownerTransform, myTransform, textTransform, cameraTransform;
    private CanvasGroup canvasGroup;

    private Vector3 thirdPersonOffsetV3, healthBarOffset, nameOffset; //offset vector3
    private Vector3 worldPos, screenPos, directionToTarget; //some temp vectors for computations    
    //coroutines running in runtime should be cached to safely start/stop them
    private Coroutine followOwnerCor, showCor;
    //hm.. some odd things with HUD - it requires initialization from different objects and each OnEnable is launching 1-2 frames delay  
    //this checks should be used to prevent unwanted behaviour
    private bool initialized, showCorRunning, followCorRunning, sliderParked, thirdPersonMode; //this is for optimization
    private Camera mainCamera;
    private float coeff; //used for alpha lerp transition
    /// <summary>
    /// Upper bound for the fade; SetInvisible sets it to zero or one, so an invisible owner's
    /// slider fades from zero and stays hidden.
    /// </summary>
    private float maxAlpha = 1f; //used for invisiblity module

    /*Initialize acquires all needed data on each HealthSlider creation. _owner is parent Tank, _isAlly to determine color, _headOffset is another
     * value used for health slider offset over tank's head. Can be fetched from PlayerStats api value*/
    public override void Initialize(Transform _owner, string _ownerName, bool _isAlly, float _healthBarOffset, int _ownerRank)
    {
        ownerTransform = _owner;

        Transform hudCanvasTr = ObjectFinder.GetHealthBarCanvasTransform(); //finds ClientMain HUD UI
        Transform textCanvasTr = ObjectFinder.GetTextCanvasTransform(); //finds text UI canvas

        mainCamera = ObjectFinder.GetCamera(); //get main camera
        cameraTransform = mainCamera.transform;

        //if no HUD Canvae found - this object (health slider) is useless
        if (hudCanvasTr == null)
        {
            // Destroy only takes effect at the end of the frame, so the code below still runs here
            // with a null parent.
            Destroy(gameObject);
        }

        // Requires FindComponents to have run before Initialize, since myTransform is assigned
        // there.
        myTransform.SetParent(hudCanvasTr); //set parent to initial position under canvae
        //reset the local scale to one as it turns to very tiny or very big without this operation
        myTransform.localScale = new Vector3(1f, 1f, 1f);

        // Parking before the first FollowOwner pass keeps the slider from flashing at the canvas
        // origin.
        ParkSlider(); //initial positioning - slider goes to negative zone

        //setup names for tanks
        if (nameText != null)
        {
            textTransform = nameText.transform;
            // The name moves to a separate canvas, so it is no longer a child and has to be
            // parked, hidden and positioned separately from the slider.
            textTransform.SetParent(textCanvasTr);
            nameText.text = _ownerName;
        }
        sliderImage.color = _isAlly ? allyColor : enemyColor; //color

        //if finite live timer - disable slider new, else just start the coroutine
        if (maxLifeTime > 0)
        {
            DisableHealthSlider(); //gameObject SetActive(false), pool ready
        }
        else
        {
            // Marks the slider as shown so FollowOwner tracks the owner without a Show coroutine
            // ever running.
            showCorRunning = true;
            StartCoroutine(FollowOwner());
        }

        //third person mode changed
        SetThirdPersonMode(SettingsManager.enableThirdPersonMode);
        // Built after the owner's offset is known, so a third-person world position is computed
        // with one addition per frame.
        thirdPersonOffsetV3 = new Vector3(0f, thirdPersonOffset + _healthBarOffset, 0f); //set offset Vector3.. To not compute each time

        if (rankImage != null)
            rankImage.sprite = ExperienceVisualizer.GetLevelSprite(_ownerRank);

        initialized = true;
    }

    private void SetThirdPersonMode(bool _thirdPersonMode)
    {
        thirdPersonMode = _thirdPersonMode;
    }

    //necessary for periodical on/off of health slider - parks it away
    private void ParkSlider()
    {
        // Adding the same offsets as FollowOwner keeps the slider and name spaced as usual while
        // far off screen.
        myTransform.position = new Vector3(-5000f, -5000f, 0) + healthBarOffset;
        if (textTransform != null)
            textTransform.position = new Vector3(-5000f, -5000f, 0) + nameOffset;
        sliderParked = true;
    }

    //update ally/enemy which can be changed, also can be used for updating of rankIcon
    public override void UpdateProps(bool _isAlly, int _rank)
    {
        sliderImage.color = _isAlly ? allyColor : enemyColor;
        if (targetFrameImage != null)
            targetFrameImage.color = _isAlly ? allyColor : enemyColor; //this is not quite the best - but at least some signs of what team player on in BF
        if (rankImage != null)
            rankImage.sprite = ExperienceVisualizer.GetLevelSprite(_rank);
    }

    //some mal-invoked start-stops
    void OnEnable()
    {
        // OnDisable stops every coroutine, so following, and a Show it cut short, restart here when
        // the object is enabled again; before Initialize there is no owner to follow.
        if (!followCorRunning && initialized)
        {
            followOwnerCor = StartCoroutine(FollowOwner());
        }
        if (showCorRunning && maxLifeTime > 0)
        {
            showCor = StartCoroutine(Show());
        }
        SettingsManager.OnThirdPersonModeChange += SetThirdPersonMode;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        followCorRunning = false;
        SettingsManager.OnThirdPersonModeChange -= SetThirdPersonMode;
    }

    //same as BattleController approach - starts lifeTime countdown with specific slider animation (fade out/ transition)
    public override void SetValue(bool show, float health, float maxHealth)
    {
        base.SetValue(show, health, maxHealth);
        // With no life time the slider is always shown, so only timed sliders are switched on and
        // given a fade.
        if (show && maxLifeTime > 0)
        {
            //enabled by getting critical hit
            if (!myTransform.gameObject.activeSelf)
            {
                myTransform.gameObject.SetActive(true);
                // DisableHealthSlider hid the name too, on its own canvas.
                if (nameText != null)
                    textTransform.gameObject.SetActive(true);
            }

            //to prevent multiple starts
            if (!showCorRunning)
            {
                showCor = StartCoroutine(Show());
            }
            else //restart anim if value to show is changed again but on frames when it's running - restart fade out
            {
                // Restarts the countdown in place instead of starting a second Show coroutine.
                canvasGroup.alpha = maxAlpha;
                lifeTime = 0;
            }
        }
    }

    //this method updates maximum available aplha, if invisible - zero, else - one, also checks if Health Bar uses nameText, and if yes -disables/enables it
    public override void SetInvisible(bool invisible)
    {
        if (invisible)
        {
            maxAlpha = 0;
            // Timed sliders take their alpha from Show, so only the always-shown ones are set
            // directly.
            if (maxLifeTime == 0)
            {
                canvasGroup.alpha = 0;
            }
        }
        else
        {
            maxAlpha = 1;
            if (maxLifeTime == 0)
            {
                canvasGroup.alpha = 1;
            }
        }

        if (nameText != null)
            nameText.enabled = !invisible;
    }

    IEnumerator Show() 
    {
        showCorRunning = true;

        lifeTime = 0;
        // One third fades and two thirds stay; with maxLifeTime 2 the alpha is full up to about
        // 1.33 s, then falls to zero by 2 s.
        fadeTime = maxLifeTime / 3; //the last 30% of time
        stayTime = maxLifeTime - fadeTime;
        canvasGroup.alpha = maxAlpha;

        // Waits two frames before counting down, matching the one or two frame delay after
        // OnEnable.
        yield return null;
        yield return null;

        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;
            if (lifeTime > maxLifeTime - fadeTime)
            {
                // At lifeTime = stayTime this gives maxAlpha and at lifeTime = maxLifeTime it
                // gives maxAlpha - 1.
                canvasGroup.alpha = maxAlpha - (lifeTime - stayTime) / fadeTime; //fade Out effectss
            }
            yield return null;
        }

        showCorRunning = false;
        // Stops this coroutine too, since DisableHealthSlider calls StopAllCoroutines.
        DisableHealthSlider();
    }

    /*I'm sure this thing is not microptimized and made totally in hurry
     * But hey - it works - and even better than I expected! Huh*/
    /*Idea of coroutine is quite simply: if coroutines has run counter (showCorRunning) is true - start following
     * First - get world position of owner Tank (worldPos), then convert it to screenPosition with built-in camera
     * get directionToTarget and dot product of it's normalized version and main camera forward vector
     * to determine - if owner tank is behind camera - to hide HUD. Else -
     * if screenPos is in bounding box of screen space given in variables (giving some leftRight, topBottom offsets) - updates slider position
     * else - park it*/
    IEnumerator FollowOwner()
    {
        followCorRunning = true;
        while (true)
        {
            if (showCorRunning)
            {
                worldPos = !thirdPersonMode ? ownerTransform.position : ownerTransform.position + thirdPersonOffsetV3; //get world pos
                // WorldToScreenPoint also projects points behind the camera, so the dot test below
                // rejects those.
                screenPos = mainCamera.WorldToScreenPoint(worldPos);
                directionToTarget = (worldPos - cameraTransform.position); //gets direction for vec3

                //checks out of bounds and in-bounds
                if (Vector3.Dot(cameraTransform.forward, directionToTarget) > 0 &&
                    (screenPos.x < screenRightBorder && screenPos.x > screenLeftBorder) &&
                    (screenPos.y < screenBottomBorder && screenPos.y > screenTopBorder))
                {
                    sliderParked = false;

                    if (thirdPersonMode)
                    {
                        // In third-person mode the height comes from the world offset, so no
                        // screen offset is added to the slider.
                        myTransform.position = screenPos;   //apply slider position to hp bar
                        if (textTransform != null)
                            textTransform.position = screenPos + thirdPersonNameOffset; //apply position to name
                    }
                    else
                    {
                        myTransform.position = screenPos + healthBarOffset;
                        if (textTransform != null)
                            textTransform.position = screenPos + nameOffset; //same ^
                    }
                }
                else if (!sliderParked)
                {
                    ParkSlider();
                }
            }
            yield return null;
        }

    }

    //stops all running coroutines, hides slider and name and parks them away
    public override void DisableHealthSlider()
    {
        base.DisableHealthSlider();
        if (followOwnerCor != null)
            StopCoroutine(followOwnerCor);
        if (showCor != null)
            StopCoroutine(showCor);
        // Also ends a FollowOwner started from Initialize, which is not held in followOwnerCor.
        StopAllCoroutines();
        followCorRunning = false;
        myTransform.gameObject.SetActive(false);
        // Checks nameText but uses textTransform; both are set together in Initialize.
        if (nameText != null)
            textTransform.gameObject.SetActive(false);
        ParkSlider();
    }

    //brings the name back under the slider so both are destroyed together
    public override void DestroyHealthSlider()
    {
        base.DestroyHealthSlider();
        StopAllCoroutines();
        if (textTransform != null)
            textTransform.SetParent(myTransform);
        Destroy(gameObject);
    }

    //Applies offset values depending on Screen size (here - x15 and x12 for Names and HealthBars respectively)
    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = transform;
        canvasGroup = GetComponent<CanvasGroup>();
        healthBarOffset = new Vector3(0, Screen.height / 12f * baseHealthBarOffset, 0);
        nameOffset = new Vector3(0, Screen.height / 12f * baseNameOffset, 0);
        // The name sits this far above the slider in third-person mode; with baseNameOffset 1.05
        // on a 1080 px screen that is 4.5 px.
        thirdPersonNameOffset = new Vector3(0, Screen.height / 12f * (baseNameOffset - 1), 0);
        //screen space edge adjustments to chop off clutter
        screenLeftBorder = -Screen.width / 8.3f;
        screenRightBorder = Screen.width * 1.2f;
        screenTopBorder = -Screen.height / 8.3f;
        screenBottomBorder = Screen.height * 1.2f;
    }
}
