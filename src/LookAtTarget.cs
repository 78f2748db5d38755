/*
 * Faces an assigned transform every update, also in the editor, and draws a fixed label.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtTarget : MonoBehaviour {

	public Transform lookAtTarget;

	void OnGUI () 
	{
		GUI.Label(new Rect(0, 0, 100, 50), "LABEL");
	}

	void Update () 
	{
		if(lookAtTarget) {
			transform.LookAt(lookAtTarget.position);
		}
	}
}
