/*
 * Paints a four-vertex mesh with one color per corner, also in the editor. In play mode it edits
 * the object's own mesh, in the editor the shared mesh, and it leaves meshes with any other vertex
 * count untouched.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dSpriteVertexColor : MonoBehaviour {
  public Color c1, c2, c3, c4;

  public float CommonAlpha {
    set {
      c1.a = c2.a = c3.a = c4.a = value;
      applyColor();
    }
  }

  void Start() {
    applyColor();
  }

	void applyColor(){
		Mesh mesh = Application.isPlaying
			? this.GetComponent<MeshFilter>().mesh
			: this.GetComponent<MeshFilter>().sharedMesh;

		if( mesh.vertexCount == 4 ) {
			mesh.colors = new Color[] { c1, c2, c3, c4 };
			mesh.Optimize();
		}
	}

  public void UpdateColors() {
    applyColor();
  }
}
