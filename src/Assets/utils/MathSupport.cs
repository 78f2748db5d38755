using UnityEngine;

namespace Assets.utils
{
	public static class MathSupport
	{
		/// <summary>Whether p lies inside the polygon (its points in outline order), by the even-odd rule.</summary>
		public static bool IsInPoly(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				if ((poly[i].y > p.y) != (poly[j].y > p.y)
					&& p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}
}
