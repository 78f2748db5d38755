/*
 * Declares a callback that receives a bullet's position as a Vector3.
 */
using UnityEngine;

namespace Assets.PrefabScripts
{
	public delegate void BulletPosEvent(Vector3 pos);
}
