/*
 * Fills the MeshFilter's mesh with a quad of width by height centered on the origin, with UVs 0 to
 * 1 across its corners. Start caches the filter and the starting size.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class WaterMesh : MonoBehaviour {

	private float _width;
	private float _height;
	private MeshFilter mf;
	public float width = 10f;
	public float height = 10f;

	void Start () {
		mf = GetComponent<MeshFilter>();
		_width = width;
		_height = height;
	}
	
	void Update () {
	}

	void SetMesh () {
		Mesh m = mf.mesh;
		// With the default 10 by 10, the corners sit at ±5 on each axis.
		m.vertices = new Vector3[] {
			new Vector3( -0.5f * width, -0.5f * height, 0 ),
			new Vector3( 0.5f * width, -0.5f * height, 0 ),
			new Vector3( -0.5f * width, 0.5f * height, 0 ),
			new Vector3( 0.5f * width, 0.5f * height, 0 )
		};

		m.uv = new Vector2[] {
			new Vector2( 0, 0 ),
			new Vector2( 1, 0 ),
			new Vector2( 0, 1 ),
			new Vector2( 1, 1 )
		};

		// The two triangles share the edge from vertex 1 to vertex 2, which splits the quad along
		// its diagonal.
		m.triangles = new int[] {
			0, 2, 1,
			1, 2, 3
		};
		m.Optimize ();
	}
}
