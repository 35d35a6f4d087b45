/*
 * Keeps the list of material sets, each with a mesh and a laser material, and tracks the player's
 * chosen set. The chosen id comes from PlayerPrefs under ArmoryManager.matSetKey and defaults to
 * 0. Awake and UpdateActiveMaterial cache the active set and both of its materials. The active
 * getters return that cache, so UpdateActiveMaterial must run after the saved choice changes for
 * the getters to reflect it. Static methods forward to the singleton, which is found in the scene
 * or instantiated from Resources.
 */
using UnityEngine;


public class MaterialCollectionManager : MonoBehaviour
{
    public MaterialSet[] materialSets;

    private int activePlayerMaterialSetId;
    private MaterialSet activePlayerMaterialSet;
    private Material activePlayerMaterialMesh;
    private Material activePlayerMaterialLaser;
    
    #region Singleton
    // Singleton
    private static MaterialCollectionManager _instance;

    void Awake()
    {
        // Caches the active set at load, before any other script can ask for the active materials.
        this.UpdateActiveMaterialIns();
    }

    public static MaterialCollectionManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (MaterialCollectionManager)FindObjectOfType(typeof(MaterialCollectionManager));

                if (_instance == null)
                {
                    GameObject autoSingleton = (GameObject)Instantiate(Resources.Load("MaterialCollectionManager"));
                    _instance = autoSingleton.GetComponent<MaterialCollectionManager>();
                    autoSingleton.name = "(singleton) " + typeof(MaterialCollectionManager).ToString();
                    DontDestroyOnLoad(autoSingleton);
                }
            }

            return _instance;
        }
    }
    #endregion

    #region static Function Aliases

    //For readability and use of static calls
    public static void UpdateActiveMaterial()
    {
        instance.UpdateActiveMaterialIns();
    }
    public void UpdateActiveMaterialIns()
    {
        // With no saved choice, the default 0 selects the first set. A saved id of 2 with four
        // sets caches materialSets[2] and both of its materials.
        this.activePlayerMaterialSetId = PlayerPrefs.GetInt(ArmoryManager.matSetKey, 0);
        // The id must point to an existing, non-null set, because the next two lines read its
        // fields.
        activePlayerMaterialSet = GetMaterialSet(this.activePlayerMaterialSetId);
        activePlayerMaterialMesh = activePlayerMaterialSet.materialMesh;
        activePlayerMaterialLaser = activePlayerMaterialSet.materialLaser;
    }

    public static Material GetActiveMaterialMesh()
    {
        return instance.GetActiveMaterialMeshIns();
    }
    public Material GetActiveMaterialMeshIns()
    {
        return this.activePlayerMaterialMesh;
    }

    public static Material GetActiveMaterialLaser()
    {
        return instance.GetActiveMaterialLaserIns();
    }
    public Material GetActiveMaterialLaserIns()
    {
        return this.activePlayerMaterialLaser;
    }

    public static Material GetMaterialMesh(int id)
    {
        return instance.GetMaterialMeshIns(id);
    }
    public Material GetMaterialMeshIns(int id)
    {
        // The bounds and null check make a missing or empty slot give null rather than a material.
        if( id < materialSets.Length && materialSets[id] != null)
        {
            return materialSets[id].materialMesh;
        }

        return null;
    }

    public static Material GetMaterialLaser(int id)
    {
        return instance.GetMaterialLaserIns(id);
    }
    public Material GetMaterialLaserIns(int id)
    {
        if (id < materialSets.Length && materialSets[id] != null)
        {
            return materialSets[id].materialLaser;
        }

        return null;
    }







    public static int GetActiveMaterialSetId()
    {
        return instance.GetActiveMaterialSetIdIns();
    }
    public int GetActiveMaterialSetIdIns()
    {
        // Re-reads the saved id but does not refresh the cached set, so this can differ from
        // GetActiveMaterialSet until UpdateActiveMaterial runs.
        this.activePlayerMaterialSetId = PlayerPrefs.GetInt(ArmoryManager.matSetKey, 0);
        return this.activePlayerMaterialSetId;
    }

    public static MaterialSet GetActiveMaterialSet()
    {
        return instance.GetActiveMaterialSetIns();
    }
    public MaterialSet GetActiveMaterialSetIns()
    {
        return this.activePlayerMaterialSet;
    }

    public static MaterialSet GetMaterialSet(int id)
    {
        return instance.GetMaterialSetIns(id);
    }
    public MaterialSet GetMaterialSetIns(int id)
    {
        // Unlike the material getters, this does no null check and can return an empty slot as
        // null.
        if (id < materialSets.Length)
        {
            return materialSets[id];
        }

        return null;
    }

    #endregion

}
