/*
 * Health slider that, when changeColors is set, tints its fill image by the health fraction on
 * each SetValue. The fill image is looked up in FindComponents under the same flag.
 */
using UnityEngine;
using UnityEngine.UI;

//This is default healthSlider behaviour, no updates/mutators called in LateUpdate
public class HealthSliderScreen : HealthSlider
{
    public bool changeColors;
    private Image healthSliderUiFillImage;
    public Color MaxHealthColor = new Color(0f, 1f, 0f, 0.5f), MiddleHealthColor = new Color(1f, 1f, 0f, 0.5f), MinHealthColor = new Color(1f, 0f, 0f, 1f);
    public override void SetValue(bool show, float health, float maxHealth)
    {
        base.SetValue(show, health, maxHealth);
        // Two-segment gradient: health 75 of 100 gives 75/100*2-1 = 0.5, halfway from middle to
        // max color; 25 of 100 gives 0.5, halfway from min to middle.
        if (changeColors)
            if (health > maxHealth / 2)
                healthSliderUiFillImage.color = Color.Lerp(MiddleHealthColor, MaxHealthColor, health / maxHealth * 2 - 1); // 0.5 to 1 hp
            else
                healthSliderUiFillImage.color = Color.Lerp(MinHealthColor, MiddleHealthColor, health / maxHealth * 2); // 0 to 0.5
    }
    //applies fill image to public component
    protected override void FindComponents()
    {
        base.FindComponents();
        if (changeColors)
            foreach (Transform trans in transform.GetComponentsInChildren<Transform>(true))
            {
                {
                    // Inactive children are searched too; if several are named HealthSliderFill,
                    // the last one found wins.
                    switch (trans.name)
                    {
                        case "HealthSliderFill":
                            healthSliderUiFillImage = trans.GetComponent<Image>();
                            break;
                    }
                }
            }
    }
}
