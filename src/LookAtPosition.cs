/*
 * Turns this object every frame to face the world point targetPos.
 */
using UnityEngine;

public class LookAtPosition : MonoBehaviour
{
	public Vector3 targetPos;
	private Transform trans;

	void Awake () 
	{
		trans = transform;	
	}

	void Update ()
	{
		trans.LookAt(targetPos, Vector3.up);
	}
}
