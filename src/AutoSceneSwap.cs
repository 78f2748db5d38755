using UnityEngine;
using System;

public class AutoSceneSwap : MonoBehaviour 
{
	// The name of the scene to jump to.
	public string sceneName;
	
	private void Start()
	{
		// Collects garbage left by this scene before the named scene loads.
		System.GC.Collect();
		Debug.Log("AutoSceneSwap to "+ sceneName);
		Application.LoadLevel(sceneName);
	}
}
