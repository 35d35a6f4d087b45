/*
 * Wraps every mesh, skinned-mesh and laser-sight line renderer found under the listed transforms
 * in a RenderingObject, then applies a default material, a temporary override or a reset across
 * all of them and an optional registered melee customizer. Collection runs once, on the first
 * enable, either inline or through FindComponentsCor. A default chosen before collection is only
 * flagged in changeMatAfterInit and applied when collection finishes. The renderingObjectsStatic
 * list and the renderersInitialised flag are the state every material call works over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
	public bool activateImmediately = false;

	public enum RendererType {Mesh, Line, Particle}

	[SerializeField] public int defaultMaterialId = 0;

	[SerializeField] private Material defaultMaterialMesh;
	[SerializeField] private Material defaultMaterialLaser;

	/// <summary>
	/// Counts wrappers created during collection; reset to zero on the first enable before
	/// collecting.
	/// </summary>
	[SerializeField] private int matcount;

	private List<RenderingObject> renderingObjectsStatic = new List<RenderingObject>();
	public List<Transform> renderers;

	private WeaponCustomizerMelee weaponCustomizerMelee;

	private RenderingObject ro;

	/// <summary>
	/// Starts at 0, so SetDefaultMaterial(0) on a fresh instance changes nothing and the serialized
	/// default materials stay in use.
	/// </summary>
	private int activeMaterialId;

	private bool renderersInitialised = false;
	private bool changeMatAfterInit = false;

	private int colorId;


	/// <summary>
	/// Cached here because Awake runs before OnEnable, so every wrapper built during collection
	/// receives the property id.
	/// </summary>
	void Awake()
	{
		colorId = Shader.PropertyToID("_Color");
	}

	void OnEnable()
	{
		if(!renderersInitialised)
		{
			matcount = 0;

			if(activateImmediately)
			{
				for(int i = 0; i < renderers.Count; i++)
					AddRenderersToCollection(renderers[i]);

				if(changeMatAfterInit)
					ApplyDefaultMaterial();

				changeMatAfterInit = false;
				renderersInitialised = true;
			}
			else
			{	
				// All the coroutine's work comes before its only yield, so it completes within
				// this StartCoroutine call.
				StartCoroutine(FindComponentsCor());
			}
		}
	}

	/// <summary>
	/// Material lookups happen only when the id differs from the active one: with active 2, passing
	/// 2 returns at once, passing 5 fetches both materials for 5.
	/// </summary>
	public void SetDefaultMaterial(int id)
	{
		defaultMaterialId = id;

		if(defaultMaterialId != activeMaterialId)
		{
			defaultMaterialMesh = MaterialCollectionManager.GetMaterialMesh(id);
			defaultMaterialLaser = MaterialCollectionManager.GetMaterialLaser(id);

			activeMaterialId = defaultMaterialId;

			if(renderersInitialised)
				ApplyDefaultMaterial();
			else
				changeMatAfterInit = true;
		}
	}

	/// <summary>
	/// Line-type wrappers end up with the laser material and mesh-type ones with the mesh material;
	/// the melee customizer, when registered, always gets the mesh material.
	/// </summary>
	private void ApplyDefaultMaterial()
	{
		for(int i = 0; i < renderingObjectsStatic.Count; i++)
		{
			renderingObjectsStatic[i].SetDefaultMaterial(defaultMaterialMesh);

			if(renderingObjectsStatic[i].rendererType == RendererType.Mesh)
				renderingObjectsStatic[i].SetDefaultMaterial(defaultMaterialMesh);
			else
				renderingObjectsStatic[i].SetDefaultMaterial(defaultMaterialLaser);
		}

		if(weaponCustomizerMelee != null)
			weaponCustomizerMelee.ApplyDefaultMaterial(defaultMaterialMesh);
	}

	/// <summary>
	/// Pushes a temporary override to every wrapper; ResetMaterials hands control back to each
	/// wrapper to restore its own material.
	/// </summary>
	public void ChangeMaterials(Material mat, bool forceDisableShadows)
	{
			for(int i = 0; i < renderingObjectsStatic.Count; i++)
				renderingObjectsStatic[i].ChangeMaterial(mat, forceDisableShadows);

			if(weaponCustomizerMelee != null)
				weaponCustomizerMelee.ChangeMaterials(mat, forceDisableShadows);
	}

	public void ResetMaterials()
	{
			for(int i = 0; i < renderingObjectsStatic.Count; i++)
				renderingObjectsStatic[i].ResetMaterial();

			if(weaponCustomizerMelee != null)
				weaponCustomizerMelee.ResetMaterials();
	}

	IEnumerator FindComponentsCor()
	{
		// Only this path empties the list first; the inline path in OnEnable appends to whatever
		// the list already holds.
		renderingObjectsStatic.Clear();

		for(int i = 0; i < renderers.Count; i++)
			AddRenderersToCollection(renderers[i]);

		if(changeMatAfterInit)
			ApplyDefaultMaterial();

		changeMatAfterInit = false;
		renderersInitialised = true;
		yield return null;
	}

	public void RegisterWeaponCustomizerMelee(WeaponCustomizerMelee _weaponCustomizerMelee)
	{
		weaponCustomizerMelee = _weaponCustomizerMelee;
		// Applies the current default at once, so a customizer registered after a material change
		// still matches the other renderers.
		weaponCustomizerMelee.ApplyDefaultMaterial(defaultMaterialMesh);
	}


	private void AddRenderersToCollection(Transform tr)
	{
		// Makes collection one-shot: once the flag is set, later calls add nothing.
		if(renderersInitialised)
			return;

		// The true argument includes inactive children, so renderers that are hidden now still
		// receive material changes.
		MeshRenderer[] mrs = tr.GetComponentsInChildren<MeshRenderer>(true);
		for(int i = 0; i < mrs.Length; i++)
		{	
			matcount++;

			RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
			ro.Initialize(mrs[i], null, colorId, RendererType.Mesh);
			renderingObjectsStatic.Add(ro);
		}

		SkinnedMeshRenderer[] smr = tr.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for(int i = 0; i < smr.Length; i++)
		{
			matcount++;

			RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
			ro.Initialize(smr[i], null, colorId, RendererType.Mesh);
			renderingObjectsStatic.Add(ro);
		}

		LaserSightScript[] laserSights = tr.GetComponentsInChildren<LaserSightScript>(true);		
		for(int i = 0; i < laserSights.Length; i++)
		{
			matcount++;
			
			RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
			// Takes the LineRenderer from the same object as each LaserSightScript and tags the
			// wrapper as Line, which selects the laser material.
			ro.Initialize(laserSights[i].GetComponent<LineRenderer>(), null, colorId, RendererType.Line);
			renderingObjectsStatic.Add(ro);
		}
	}
}
