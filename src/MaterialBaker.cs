/*
 * Only holds inspector settings: material, optional mesh, texture size, a color and save path.
 */
using UnityEngine;


public class MaterialBaker : MonoBehaviour
{
	public Material mat;

	[Tooltip("Optional")]
	public Mesh mesh;
	public Vector2 texSize = new Vector2(1024,1024);
	public Color emptyMeshPlaceColor = new Color(0.5f,0.5f,1.0f);
	public string pathToSave = string.Empty;
}
