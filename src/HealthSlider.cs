/*
 * A base health bar that maps health onto a slider with a maximum of 1; the other virtual members
 * do nothing here and are left for subclasses to fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSlider : MonoBehaviour {

    protected Slider slider;

    private void Awake()
    {
        FindComponents();
    }

    public virtual void Initialize(Transform _owner, string _ownerName, bool _isAlly, float _healthBarOffset, int _ownerRank)
    {
        
    }

    public virtual void UpdateProps(bool _isAlly, int _rank)
    {

    }

    public virtual void SetInvisible(bool invisible)
    {

    }

    protected virtual void FindComponents() {
        slider = GetComponentInChildren<Slider>();
        slider.maxValue = 1;
    }

    /// <summary>
    /// Shows the ratio health / maxHealth and ignores show. For example, 30 of 120 gives 0.25.
    /// </summary>
    public virtual void SetValue(bool show, float health, float maxHealth) {
        slider.value = health / maxHealth;
    }

    public virtual void DisableHealthSlider()
    {
    }

    public virtual void DestroyHealthSlider()
    {
    }
}
