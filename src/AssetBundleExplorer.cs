using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds only public fields, which Unity serializes and shows in the Inspector; this class neither
/// fills nor clears the lists, so whatever fills them keeps them in step with bundle.
/// </summary>
public class AssetBundleExplorer:MonoBehaviour {
	
	// A list of the scripts that were found and tested for a 'GetName' method
	public List<UnityEngine.Object> searchedScripts = new List<UnityEngine.Object>();
	// A list of all objects (and their children) that have been instantiated from the assetBundle.
	public List<UnityEngine.Object> instantiatedObjects = new List<UnityEngine.Object>();
	// A list of the objects in the bundle.
	public List<UnityEngine.Object> bundleObjects = new List<UnityEngine.Object>();
	// The most recent object that was instantiated as a child of this GameObject
	public GameObject instantiatedBundleGO;
	// The most recent object that was instantiated
	public UnityEngine.Object instantiatedBundleObject;
	// The asset bundle being manipulated.
	public AssetBundle bundle;
	// The objects for the current bundle.
	public UnityEngine.Object[] bundleAllObjects;
}
