/*
 * Keeps a registry that groups character transforms under a string tag. The registry lives on a
 * single scene component that is found or created on demand. Callers use the static
 * AddToActiveCharacters, which goes through the instance property, so the component need not be
 * placed in the scene beforehand. After each add, a static list of the current tags is rebuilt
 * from the dictionary keys.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class ActiveCharactersHelper : MonoBehaviour
{
    private static ActiveCharactersHelper _instance;
    /// <summary>
    /// Each tag maps to the transforms added under it in call order; adding the same transform
    /// twice stores it twice.
    /// </summary>
    Dictionary<string, List<Transform>> activeCharacters = new Dictionary<string, List<Transform>>();

    private void Awake()
    {
        // Makes this component the one the instance property returns, replacing any earlier cached
        // one.
        _instance = this;
    }

    private void Update()
    {
    }

    public static void AddToActiveCharacters ( string charTag, Transform charTransform )
    {
        // A Dictionary rejects null keys, so a null tag is dropped before any lookup.
        if(charTag == null)
        {
            return;
        }

        if(!instance.activeCharacters.ContainsKey(charTag))
        {
            List<Transform> newList = new List<Transform>();
            instance.activeCharacters.Add(charTag, newList);
            newList.Add(charTransform);
        }
        else
        {
            List<Transform> currList;
            if(instance.activeCharacters.TryGetValue(charTag, out currList))
            {
                instance.activeCharacters[charTag].Add(charTransform);
            }
        }

        // Rebuilt as a new copy of the keys after every add, so it holds each tag once.
        activeCharacterTags = new List<string>(instance.activeCharacters.Keys);
    }

    static List<string> activeCharacterTags = new List<string>();

    public static ActiveCharactersHelper instance
    {
        get
        {
            // Lookup order is the cached reference, then a scene search, then a newly created
            // object.
            if (_instance != null)
            {
                return _instance;
            }
            else
            {
                _instance = GameObject.FindObjectOfType<ActiveCharactersHelper>();
            }

            if (_instance != null)
            {
                return _instance;
            }
            else
            {
                GameObject newGO = new GameObject("ActiveCharactersHelper");
                newGO.transform.localPosition = Vector3.zero;
                newGO.transform.localRotation = Quaternion.identity;
                newGO.transform.localScale = Vector3.one;

                // AddComponent runs Awake, which also assigns _instance; the assignment here gives
                // the same result.
                _instance = newGO.AddComponent<ActiveCharactersHelper>();

                return _instance;
            }
        }
    }
}
