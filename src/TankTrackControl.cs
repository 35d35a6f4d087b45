/*
 * Scrolls a renderer's texture horizontally and sets the engine volume from a Speed value that
 * other code assigns. Both happen in an endless coroutine started once in Start.
 */
using UnityEngine;
using System.Collections;

public class TankTrackControl : MonoBehaviour 
{
    public Renderer rend;
    public AudioSource engineAudio;

    Material mat;

    float speed = 0;
    public float Speed
    {
        get 
        { 
            return speed;
        }

        set 
        { 
            speed = value;
        }
    }


    float textureOffset = 0;
    float textureOffsetNext = 0;

    public float speedCoeff = -1;

    float startVolume;

    void Start()
    {
        // Reading Renderer.material gives this renderer its own material copy, so the scrolling
        // does not touch other renderers that share the material.
        mat = rend.material;

        if(engineAudio != null)
        {
            startVolume = engineAudio.volume;
        }

        StartCoroutine(RotateTracksCor());
    }

    IEnumerator RotateTracksCor()
    {
        if(engineAudio != null)
        {
            // Volume is 10% of the inspector volume plus speed/5. For example, a start volume of
            // 0.5 and speed 2 give 0.45.
            engineAudio.volume = startVolume * 0.1f + speed / 5;
        }

        while(true)
        {
            if(speed != 0)
            {
                // Shifting by a whole 1000 leaves a repeating texture looking the same and keeps
                // the offset bounded on the negative side.
                if(textureOffset < -1000)
                {
                    textureOffset += 1000;
                }

                textureOffsetNext = textureOffset + speed * speedCoeff;
                // Lerp(a, a + d, t) equals a + d·t, so the offset moves about speed·speedCoeff
                // units per second.
                textureOffset = Mathf.Lerp(textureOffset, textureOffsetNext, Time.deltaTime);

                mat.mainTextureOffset = new Vector2(textureOffset, 0);
            }

            if(engineAudio != null)
            {
                engineAudio.volume = startVolume * 0.1f + speed / 5;
            }

            yield return null;
        }
    }
}
