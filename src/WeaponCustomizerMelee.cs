using UnityEngine;

/// <summary>
/// Объкт хранящий информацию об окрашиваемых и не окрашиваемых компонентах рендеринга для холодного оружия и его параметров окраски.
/// </summary>
public class WeaponCustomizerMelee : MonoBehaviour {
    /// <summary>
    /// Массив окрашиваемых рендереров мешей.
    /// </summary>
    public MeshRenderer[] meshRenderers;
    
    /// <summary>
    /// ДОбавочный рендерер для реализации полупрозрачности.
    /// </summary>
    public MeshRenderer tempMeshRenderer;

    /// <summary>
    /// Массив окрашиваемых партикл систем.
    /// </summary>
    public ParticleSystem[] psRenderers;

    /// <summary>
    /// Цвет окраски.
    /// </summary>
    public Color targetPsColor;

    /// <summary>
    /// Цвет окраски альфа-канала.
    /// </summary>
    Color tempColor = Color.green;

    /// <summary>
    /// Id для идентификации параметра материала _Color.
    /// </summary>
    int colorId;

    /// <summary>
    /// Режим отбрасывания тени.
    /// </summary>
    UnityEngine.Rendering.ShadowCastingMode initialShadowCasting;

    /// <summary>
    /// Стандартный материал.
    /// </summary>
    Material defaultMaterial;

    /// <summary>
    /// Стандартный цвет.
    /// </summary>
    Color defaultColor;

    /// <summary>
    /// Скрыт ли основной меш.
    /// </summary>
    bool mainMeshHidden;


    /// <summary>
    /// meshRenderers must hold at least one element; Awake and ApplyDefaultMaterial read index 0.
    /// </summary>
    void Awake()
    {
        colorId = Shader.PropertyToID("_Color");

        // Captured once so a forced shadow-off change can be undone by ResetMaterials.
        initialShadowCasting = meshRenderers[0].shadowCastingMode;
    }

    /// <summary>
    /// Смена материала.
    /// </summary>
    /// <param name="_material">Материал на который меняем.</param>
    /// <param name="_forceDisableShadows">Принудительно отключить тени.</param>
    public void ChangeMaterials(Material _material, bool _forceDisableShadows)
    {
        // With shadows forced off, particles and the extra mesh are tinted black whatever the
        // material colour; otherwise a material without the colour property keeps the previous
        // tint.
        if (_forceDisableShadows)
            targetPsColor = Color.black;

        else if(_material.HasProperty(colorId))
            targetPsColor = _material.GetColor(colorId);

        SetPsColor(targetPsColor);
        SetMeshMaterials(_material, _forceDisableShadows ? UnityEngine.Rendering.ShadowCastingMode.Off : initialShadowCasting);
    }

    /// <summary>
    /// Смена материала альфа-канала.
    /// </summary>
    /// <param name="_coeff">Альфа-канал.</param>
    public void SetVisibilityCoeff(float _coeff)
    {
        // Without the extra translucent mesh, visibility changes are ignored entirely and the main
        // meshes stay as they are.
        if (tempMeshRenderer == null)
            return;

        //Если оружие видимо
        if (_coeff >= 1f)
        {
            // The flag makes renderer toggling happen only on a switch between visible and hidden,
            // not every call.
            if (mainMeshHidden)
            {
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    meshRenderers[i].enabled = true;
                }

                if(tempMeshRenderer != null)
                    tempMeshRenderer.enabled = false;

                mainMeshHidden = false;
            }
        }
        //Если оружие невидимо
        else
        {
            if(!mainMeshHidden)
            {
                for(int i = 0; i < meshRenderers.Length; i++)
                {
                    meshRenderers[i].enabled = false;
                }

                if (tempMeshRenderer != null)
                    tempMeshRenderer.enabled = true;

                mainMeshHidden = true;
            }

            // Any coefficient below 1 hides the solid meshes and shows the extra mesh tinted with
            // the last default colour at this alpha, e.g. 0.3 gives 30% opacity.
            tempColor.a = _coeff;
            tempMeshRenderer.material.color = tempColor;
            
            mainMeshHidden = true;
        }
    }

    /// <summary>
    /// Сброс материалов на дефолтные.
    /// </summary>
    public void ResetMaterials()
    {
        SetMeshMaterials(defaultMaterial, initialShadowCasting);
        SetPsColor(defaultColor);
    }

    /// <summary>
    /// Установка нового дефолтного материала.
    /// </summary>
    /// <param name="_material">Новый дефолтный материал.</param>
    public void ApplyDefaultMaterial(Material _material)
    {
        if (_material == null)
        {
            // With no material given, the current instance on the first mesh becomes the default
            // and nothing is reapplied; defaultColor keeps its previous value.
            defaultMaterial = meshRenderers[0].material;
            return;
        }

        defaultMaterial = _material;

        if (_material.HasProperty(colorId))
        {
            // tempColor follows the default colour so the translucent mesh matches the weapon
            // tint.
            defaultColor = _material.GetColor(colorId);
            tempColor = defaultColor;
        }

        SetMeshMaterials(defaultMaterial, initialShadowCasting);
        SetPsColor(defaultColor);
    }

    /// <summary>
    /// Установка цвета парт.систем.
    /// </summary>
    /// <param name="_color">Задаваемый цвет.</param>
    void SetPsColor(Color _color)
    {
        for (int i = 0; i < psRenderers.Length; i++)
        {
            // The main module is a struct view over the particle system, so writing startColor
            // through the copy still changes the system.
            var main = psRenderers[i].main;
            main.startColor = _color;
        }

        if (tempMeshRenderer != null)
        {
            // Reading .material here creates a per-renderer instance of the extra mesh's material.
            tempMeshRenderer.material.color = _color;
        }
    }

    /// <summary>
    /// Установка цвета рендеров.
    /// </summary>
    /// <param name="_material">Задаваемый материал.</param>
    /// <param name="shadowCastingMode">Режим ведения тени.</param>
    void SetMeshMaterials(Material _material, UnityEngine.Rendering.ShadowCastingMode shadowCastingMode)
    {
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].material = _material;
            meshRenderers[i].shadowCastingMode = shadowCastingMode;
        }
    }
}
