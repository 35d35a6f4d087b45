using UnityEngine;

/// <summary>
/// Объект хранящий информацию о том, с какими параметрами должен быть отображен рендерер этого объекта.
/// </summary>
public class RenderingObject : ScriptableObject {
    /// <summary>
    /// Тип рендерера.
    /// </summary>
    public MaterialManager.RendererType rendererType;

    /// <summary>
    /// Материал рендерера до инициализации.
    /// </summary>
    Material initialMaterial;
    
    /// <summary>
    /// Текущий материал объекта.
    /// </summary>
    Material myMat;

    /// <summary>
    /// Рендерер объекта.
    /// </summary>
    Renderer myRend;

    /// <summary>
    /// Режим отбрасывания тени.
    /// </summary>
    UnityEngine.Rendering.ShadowCastingMode scm;

    /// <summary>
    /// Цвет лазерного прицела.
    /// </summary>
    Color laserSightColor;

    /// <summary>
    /// Градиент для окраски рендеров в виде линии.
    /// </summary>
    Gradient gradient;

    /// <summary>
    /// Рендерер в виде линии.
    /// </summary>
    LineRenderer lineRenderer;

    /// <summary>
    /// Id для идентификации параметра материала _Color.
    /// </summary>
    int colorId;

    /// <summary>
    /// Задавание параметров рендереру.
    /// </summary>
    /// <param name="rend">Рендерер.</param>
    /// <param name="defaultMaterial">По умолчанию используемый материал.</param>
    /// <param name="_colorId">Id для идентификации параметра материала _Color.</param>
    /// <param name="_rendererType">Тип рендерера.</param>
    public void Initialize(Renderer rend, Material defaultMaterial, int _colorId, MaterialManager.RendererType _rendererType)
    {
        myRend = rend;
        // sharedMaterial is read here so no per-renderer material instance is created just to
        // remember the starting material.
        myMat = myRend.sharedMaterial;
        
        initialMaterial = myMat;
        
        rendererType = _rendererType;

        // The shadow mode at initialisation is what ChangeMaterial and ResetMaterial restore
        // whenever shadows are not forced off.
        scm = myRend.shadowCastingMode;

        // Only line renderers get a gradient and LineRenderer reference; SetDefaultMaterial
        // dereferences both for this type, so the order of these steps matters.
        if (rendererType == MaterialManager.RendererType.Line)
        {
            gradient = new Gradient();
            lineRenderer = rend.GetComponent<LineRenderer>();
        }

        colorId = _colorId;

        // With no default given, initialMaterial was just copied from myMat, so the else branch
        // cannot fire on this call.
        if (defaultMaterial != null)
            SetDefaultMaterial(defaultMaterial);
        
        
        else if (myMat != initialMaterial)
            SetDefaultMaterial(initialMaterial);
    }

    /// <summary>
    /// Изменение материала рендереру.
    /// </summary>
    /// <param name="mat">Новый материал.</param>
    /// <param name="forceDisableShadows">Принудительно отключить тени.</param>
    public void ChangeMaterial(Material mat, bool forceDisableShadows)
    {
        myRend.material = mat;

        myRend.shadowCastingMode = forceDisableShadows ? UnityEngine.Rendering.ShadowCastingMode.Off : scm;
    }

    /// <summary>
    /// Сброс материала рендерера.
    /// </summary>
    public void ResetMaterial()
    {
        // Assigning .material makes Unity use a per-renderer instance, so later tint changes do
        // not reach other objects sharing the asset.
        myRend.material = myMat;

        myRend.shadowCastingMode = scm;
    }
    
    /// <summary>
    /// Устновка нового дефолтного материала.
    /// </summary>
    /// <param name="mat">Новый дефолтный материал.</param>
    public void SetDefaultMaterial(Material mat)
    {
        // A null argument falls back to the material the renderer had before Initialize, never to
        // null.
        if(mat == null)
            myMat = initialMaterial;
        
        else
            myMat = mat;

        if (rendererType == MaterialManager.RendererType.Line)
        {
            myRend.material = myMat;

            // Materials without the colour property leave the previous gradient on the line
            // unchanged.
            if (myMat.HasProperty(colorId))
            {
                laserSightColor = myMat.GetColor(colorId);

                // Solid colour along the whole line, with alpha held at 1 up to 95% of its length
                // and fading to 0 at the end, e.g. a 10 m laser fades only over its last 0.5 m.
                gradient.SetKeys(
                    new GradientColorKey[]
                    {
                        new GradientColorKey(laserSightColor, 0f),
                        new GradientColorKey(laserSightColor, 1f)
                    },
                    new GradientAlphaKey[]
                    {
                        new GradientAlphaKey(1f, 0.95f),
                        new GradientAlphaKey(0f, 1f)
                    }
                );

                lineRenderer.colorGradient = gradient;
            }
        }

        else if (rendererType == MaterialManager.RendererType.Mesh)
        {
            myRend.material = myMat;
        }
    }
}
