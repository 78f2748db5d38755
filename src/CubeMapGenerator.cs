/*
 * The component removes itself from its GameObject as soon as it wakes.
 */
using UnityEngine;

public class CubeMapGenerator : MonoBehaviour {

	public Cubemap cubemap;
	
	public Camera cam;
	
	void Awake() {
        Destroy(this);
	}
}
