/*
 * Keeps the local hero inside a polygon built from areaPoints on the XZ plane. When enabled it
 * builds the polygon, a wall mesh hanging areaHeight below the points and, at the end of the
 * frame, a large ceiling quad whose material gets a mask of outside cells. The hero's position is
 * checked each checkInterval seconds. Leaving the polygon sends the hero back past its last inside
 * position, shows a message and locks input for lockInputTime seconds. Disabling destroys both
 * generated objects.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Manager;
using Assets.gui;
using Assets.utils;
using UnityEngine;

public class RestrictedArea : MonoBehaviour
{
	public List<Transform> areaPoints;
	public float checkInterval = 0.5f;
	public float lockInputTime = 2;
	public string message = "Dont go out of you way!";
	public Material areaCeilMat;
	public Material areaWallMat;
	public float ceilDensity = 1.0f;
	public float areaHeight = 10;

	private Texture2D ceilMask;

	private void OnEnable()
	{
		Reset();
	}

	private void OnDisable()
	{
		if (areaWallGo)
		{
			Destroy(areaWallGo);
		}

		if (areaCeilGo)
		{
			Destroy(areaCeilGo);
		}
	}

	private Vector2[] poly;

	private Vector3 lastHeroPos;
	private float lastCheck;

	private GameObject areaWallGo;
	private GameObject areaCeilGo;

	private Vector3 minAreaRow;
	private Vector3 maxAreaRow;
	private Vector3 areaSize;


	private void Update()
	{

		// A check is skipped only if one ran recently and input is on, so while input is locked
		// the check runs every frame.
		if (lastCheck + checkInterval > Time.time && InputManager.instance.enabled) return;

		lastCheck = Time.time;
		CheckHeroPosition();
	}


	private void CheckHeroPosition()
	{
		IHeroControllable hero = PlayerManager.instance.LocalHero;
		Vector2 pos = new Vector2(hero.Position.x, hero.Position.z);

		if (!MathSupport.IsInPoly(poly, pos))
		{
			// The target is the last inside position pushed further from the hero by MoveSpeed.
			// With last (0,0,0), hero at (2,0,0) and speed 3, the target is (-3,0,0).
			PlayerManager.InputDispatcher.MoveToPositionOnMap(lastHeroPos + (lastHeroPos - hero.Position).normalized * hero.MoveSpeed);
			// While the input is locked only the move back is sent again (turning the joystick off
			// stops the hero and cancels the first one); no other message or lock starts.
			if (!InputManager.instance.enabled) return;
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(lockInputTime, message);
			StartCoroutine(LockInput());
		}
		else
		{
			lastHeroPos = hero.Position;
		}
	}

	private IEnumerator LockInput()
	{
		// The joystick state is saved so the joystick is turned back on only if it was on before
		// the lock.
		bool joystickControllerOn = InputManager.Controller.Joystick.IsEnabled;
		InputManager.Controller.Joystick.Disable();
		InputManager.instance.enabled = false;

		yield return new WaitForSeconds(lockInputTime);

		InputManager.instance.enabled = true;
		if (joystickControllerOn)
			InputManager.Controller.Joystick.Enable();

		// Checking again right after unlocking starts a new lock if the hero is still outside.
		CheckHeroPosition();
	}

	public void Reset()
	{
		poly = new Vector2[areaPoints.Count];

		for (int i = 0; i < poly.Length; i++)
		{
			poly[i] = new Vector2(areaPoints[i].position.x, areaPoints[i].position.z);
		}

		lastHeroPos = PlayerManager.instance.LocalHero.Position;
		GenerateWall();
		// The ceiling is built at the end of the frame and reads the bounds that GenerateWall has
		// just set.
		StartCoroutine(GenerateCeil());
	}

	private void GenerateWall()
	{
		if (areaWallGo)
			Destroy(areaWallGo);

		areaWallGo = new GameObject("AreaWallGO " + name);
		MeshFilter filter = areaWallGo.AddComponent<MeshFilter>();
		MeshRenderer renderer = areaWallGo.AddComponent<MeshRenderer>();

		Mesh mesh = new Mesh();

		// Each point gives two vertices: the top one at the point at an even index, and the bottom
		// one areaHeight lower at the next odd index.
		Vector3[] vertices = new Vector3[areaPoints.Count * 2];
		Vector2[] coords = new Vector2[areaPoints.Count * 2];

		int indCounter = 0;

		minAreaRow = areaPoints[0].position;
		maxAreaRow = areaPoints[0].position;

		for (int i = 0; i < areaPoints.Count; i++)
		{
			Transform point = areaPoints[i];

			Vector3 pos = point.position;

			vertices[indCounter] = pos;

			for (int j = 0; j < 3; j++)
			{
				if (pos[j] < minAreaRow[j])
				{
					minAreaRow[j] = pos[j];
				}

				if (pos[j] > maxAreaRow[j])
				{
					maxAreaRow[j] = pos[j];
				}
			}

			// U runs from 0 to 1 across the points, so with 3 points the top vertices get 0, 0.5
			// and 1.
			float xCoord = i / ((float)(areaPoints.Count - 1));
			coords[indCounter++] = new Vector2(xCoord, 1.0f);

			pos.y -= areaHeight;
			vertices[indCounter] = pos;
			coords[indCounter++] = new Vector2(xCoord, 0.0f);
		}

		areaSize = maxAreaRow - minAreaRow;

		indCounter = 0;

		// Each point gets two triangles joining its column to the next one, and the modulo wraps
		// the last column back to the first to close the wall. With 3 points (6 vertices), the
		// last pair is 4, 0, 5 and 5, 0, 1.
		int[] indices = new int[areaPoints.Count * 6];

		for (int i = 0; i < indices.Length; i++)
		{
			// Five i++ here plus the loop's own i++ move i forward by exactly six per pass.
			indices[i++] = indCounter;
			indices[i++] = (indCounter + 2) % vertices.Length;
			indices[i++] = indCounter + 1;

			indices[i++] = indCounter + 1;
			indices[i++] = (indCounter + 2) % vertices.Length;
			indices[i] = (indCounter + 3) % vertices.Length;

			indCounter = (indCounter + 2) % vertices.Length;
		}

		mesh.vertices = vertices;
		mesh.uv = coords;
		mesh.triangles = indices;

		mesh.RecalculateBounds();

		filter.mesh = mesh;

		renderer.material = new Material(areaWallMat);
	}

	private IEnumerator GenerateCeil()
	{
		yield return new WaitForEndOfFrame();
		// One texel covers ceilDensity world units, rounded up: a 10 by 4 area at density 1 gives
		// a 10 by 4 mask.
		int texWidth = Mathf.CeilToInt(areaSize.x / ceilDensity);
		int texHeight = Mathf.CeilToInt(areaSize.z / ceilDensity);
		ceilMask = new Texture2D(texWidth, texHeight, TextureFormat.Alpha8, false);

		// Inside cells get alpha 0 and outside cells alpha 1; Alpha8 stores only alpha.
		Color allowedC = Color.clear;
		Color notAllowedC = Color.white;

		for (int x = 0; x < texWidth; x++)
		{
			float worldX = ((float)x / (float)texWidth) * areaSize.x + minAreaRow.x;

			for (int y = 0; y < texHeight; y++)
			{
				float worldZ = ((float)y / (float)texHeight) * areaSize.z + minAreaRow.z;

				if (MathSupport.IsInPoly(poly, new Vector2(worldX, worldZ)))
				{
					ceilMask.SetPixel(x, y, allowedC);
				}
				else
				{
					ceilMask.SetPixel(x, y, notAllowedC);
				}
			}
		}

		ceilMask.Apply();

		if (areaCeilGo)
			Destroy(areaCeilGo);

		areaCeilGo = new GameObject("AreaCeilGO " + name);
		MeshFilter filter = areaCeilGo.AddComponent<MeshFilter>();
		MeshRenderer renderer = areaCeilGo.AddComponent<MeshRenderer>();

		Mesh mesh = new Mesh();

		Vector3[] vertices = new Vector3[4];
		Vector2[] coords = new Vector2[4];

		Vector3 pos = transform.position;

		// The quad is 1000 by 1000 units, centered on this object, at the lower of its height and
		// the lowest point.
		pos.y = Mathf.Min(minAreaRow.y, pos.y);
		vertices[0] = new Vector3(pos.x - 500.0f, pos.y, pos.z - 500.0f);
		vertices[1] = new Vector3(pos.x + 500.0f, pos.y, pos.z - 500.0f);
		vertices[2] = new Vector3(pos.x + 500.0f, pos.y, pos.z + 500.0f);
		vertices[3] = new Vector3(pos.x - 500.0f, pos.y, pos.z + 500.0f);

		coords[0] = new Vector2(0, 0);
		coords[1] = new Vector2(1, 0);
		coords[2] = new Vector2(1, 1);
		coords[3] = new Vector2(0, 1);

		int[] indices = new int[] { 0, 2, 1, 0, 3, 2 };

		mesh.vertices = vertices;
		mesh.uv = coords;
		mesh.triangles = indices;

		mesh.RecalculateBounds();

		filter.mesh = mesh;

		Material mat = new Material(areaCeilMat);
		mat.SetTexture("_Mask", ceilMask);
		// _Params carries the bounding box origin (x, z) and size (x, z), the same region the mask
		// was sampled over.
		Vector4 p = new Vector4(MinAreaRow.x, MinAreaRow.z, AreaSize.x, AreaSize.z);
		mat.SetVector("_Params", p);

		renderer.material = mat;
	}

	private void OnDrawGizmosSelected()
	{
		if (areaPoints != null && areaPoints.Count > 0)
		{
			Gizmos.color = Color.red;

			// Starting from the last point makes the first line close the outline. The green box
			// shows the points' bounds.
			Transform lastPoint = areaPoints[areaPoints.Count - 1];

			Vector3 max = lastPoint.position;
			Vector3 min = lastPoint.position;

			for (int i = 0; i < areaPoints.Count; i++)
			{
				Transform point = areaPoints[i];
				Vector3 pos = point.position;

				for (int j = 0; j < 3; j++)
				{
					if (pos[j] < min[j])
					{
						min[j] = pos[j];
					}

					if (pos[j] > max[j])
					{
						max[j] = pos[j];
					}
				}

				Gizmos.DrawSphere(pos, 0.1f);
				Gizmos.DrawLine(pos, lastPoint.position);
				lastPoint = point;
			}

			Gizmos.color = Color.green;

			Vector3 size = max - min;
			Gizmos.DrawWireCube(min + size * 0.5f, size);
		}
	}

	public Vector3 MinAreaRow
	{
		get { return minAreaRow; }
	}

	public Vector3 MaxAreaRow
	{
		get { return maxAreaRow; }
	}

	public Vector3 AreaSize
	{
		get { return areaSize; }
	}
}
