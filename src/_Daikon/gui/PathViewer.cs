using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace _Daikon.gui
{
	/// <summary>Shows the way to walk: a line through its waypoints on the ground (nothing is drawn here).</summary>
	public class PathViewer : MonoBehaviour
	{
		public List<Vector3> waypoints = new List<Vector3>();

		public Vector3[] Path { get; private set; }

		public void Reset()
		{
			Path = waypoints.Select(HeightMap.CalcPositionWithHeight).ToArray();
		}
	}
}
