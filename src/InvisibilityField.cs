/*
 * Makes its owning player invisible for a limited time after a short prewarm. The object must sit
 * under a root that holds CharacterStats, whose searchable character supplies the player id on
 * each enable. The lifetime coroutine waits prewarmTime, then SetInvisibility flags each
 * registered character with that id, hides its health slider and force field, and swaps its
 * materials. After the remaining time the object deactivates, and OnDisable reverses all of it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InvisibilityField : MonoBehaviour {
    public Material invisibleMaterial;
    public float totalLifeTime = 5f;
    public float prewarmTime = 0.3f;
    
    private MaterialManager mm;
    
    private ComponentFinder cf;
    private CharacterStats cs;
    private HealthSlider hs;
    private Transform forceFieldTransform;
    private SearchableCharacter searchableCharacter;
    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter> ();
    
    private Transform myTransform;
    private ForceFieldNetworked ffn;
    private float lifetime;
    
    private ulong myPlayerId;
    
    private void Awake() {
        myTransform = transform;
        mm = myTransform.root.GetComponent<MaterialManager>();
        cs = myTransform.root.GetComponent<CharacterStats>();
    }

    private void OnEnable() {
        StartCoroutine(ForceFieldLifetime());
        // The coroutine reads this id only after its prewarm wait yields, so when prewarmTime is
        // above zero the id is set before it is used.
        myPlayerId = cs.MySearchableCharacter.scPlayerId;
    }
    
    protected IEnumerator ForceFieldLifetime() {
        lifetime = 0f;
        while (lifetime < prewarmTime) {
            lifetime += Time.deltaTime;
            yield return null;
        }

        SetInvisibility(true);
        lifetime = 0f;
        
        // Subtracting the prewarm keeps the whole effect near totalLifeTime: a 0.3 s prewarm plus
        // 4.7 s of invisibility makes 5 s.
        while (lifetime < totalLifeTime - prewarmTime) {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    private void SetInvisibility(bool isInvisible) {
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++) {
            searchableCharacter = searchableCharacters[i];
            if (searchableCharacter.scPlayerId == myPlayerId) {
                searchableCharacter.IsInvisible = isInvisible;
                
                hs = searchableCharacter.GetComponent<CharacterStats>().HealthSlider;
                if (hs != null) {
                    hs.SetInvisible(isInvisible);
                }
                cf = searchableCharacter.GetComponent<ComponentFinder>();
                if (cf != null) {
                    forceFieldTransform = cf.ForceField();
                    if (forceFieldTransform != null) {
                        ffn = forceFieldTransform.GetComponent<ForceFieldNetworked>();
                        if (ffn != null) {
                            ffn.SetInvisible(isInvisible);   
                        }
                    }
                }
                
                mm = searchableCharacter.GetComponent<MaterialManager>();
                // A character without a MaterialManager keeps the flag, slider and force-field
                // changes but skips the material swap.
                if (mm == null) continue;

                if (isInvisible) {
                    mm.ChangeMaterials(invisibleMaterial, true);
                }
                else {
                    mm.ResetMaterials();
                }
            }
        }
    }

    private void OnDisable() {
        StopAllCoroutines();
        // Restores visibility on every disable, whether from expiry or from outside, and even when
        // the object is disabled during the prewarm.
        SetInvisibility(false);
    }
}
