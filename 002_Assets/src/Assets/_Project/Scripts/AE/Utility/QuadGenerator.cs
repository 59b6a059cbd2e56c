/*
 * Builds, in edit mode only, a flat rectangle centred on this object from a grid of hidden child
 * quads that all use the chosen material. Update calls init every editor frame. init compares the
 * public size and grid fields with private copies and returns at once unless one of them changed.
 * On a change it grows or shrinks the serialized sections list to one child per cell. It then
 * positions each child and gives it a new mesh whose UVs cover that cell's share of the whole
 * texture.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class QuadGenerator : MonoBehaviour {

    public Material useMaterial;
    public float width = 1f;
    public float height = 1f;
    public int sectionsByWidth = 1;
    public int sectionsByHeight = 1;
    [HideInInspector] // Optional, but you may not want to see this stuff because you may feel tempted to change it.
    [SerializeField] private List<GameObject> sections = new List<GameObject>();

    /// <summary>
    /// Values from the last rebuild, which init compares against so unchanged frames do no work.
    /// </summary>
    private float _width = 1f;
    private float _height = 1f;
    private int _sectionsByWidth = 1;
    private int _sectionsByHeight = 1;
    
	/// <summary>
	/// The isPlaying check keeps the grid from being rebuilt while the game runs.
	/// </summary>
	void Update () {
        if (!Application.isPlaying)
            init();
    }

    void init()
    {
        if (this._width  == width && this._height == height &&
            this._sectionsByWidth == sectionsByWidth  && this._sectionsByHeight == sectionsByHeight )
        {
            return;
        }

        // The values are cached before the Abs below, so a negative count is stored as entered. On
        // the next frame the now-positive public value differs from it, and one more rebuild
        // follows.
        _width = width;
        _height = height;
        _sectionsByWidth = sectionsByWidth;
        _sectionsByHeight = sectionsByHeight;

        sectionsByWidth = Mathf.Abs(sectionsByWidth);
        sectionsByHeight = Mathf.Abs(sectionsByHeight);

        // With zero sections on either axis, requiredObjects is 0, every child is destroyed, and
        // the layout loops do not run.
        var requiredObjects = sectionsByWidth * sectionsByHeight;
        var sectionWidth = width / (float)sectionsByWidth;
        var sectionHeight = height / (float)sectionsByHeight;

        while (sections.Count < requiredObjects)
        {
            var sectionObject = new GameObject();
            sectionObject.AddComponent<MeshFilter>();
            sectionObject.AddComponent<MeshRenderer>();
            sectionObject.transform.parent = this.transform;
            sections.Add(sectionObject);
        }
        while(sections.Count > requiredObjects)
        {
            // Surplus children are taken from the front of the list. The survivors shift down and
            // are reassigned to cells by index below.
            var sectionObject = sections[0];
            sections.RemoveAt(0);
            DestroyImmediate(sectionObject);
        }

        for (var y = 0; y < sectionsByHeight; y++)
        {
            for (var x = 0; x < sectionsByWidth; x++)
            {
                // The list is row-major. With 3 columns, cell x=1, y=2 is index 7.
                var quad = sections[y * sectionsByWidth + x];
                quad.name = "quad_" + y + "_" + x;
                quad.hideFlags = HideFlags.HideInHierarchy;
                
                var meshFilter = quad.GetComponent<MeshFilter>();
                var meshRenderer = quad.GetComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = useMaterial;
                // This centres the cell inside the full rectangle. With width 4 and 2 columns,
                // sectionWidth is 2, so x=0 sits at 0.5*2-2 = -1 and x=1 sits at 1.5*2-2 = 1.
                quad.transform.localPosition = new Vector3(((float)x + .5f) * sectionWidth - width * .5f, ((float)y + 0.5f) * sectionHeight - height * .5f, 0);
                
                var vertices = new Vector3[] {
                    new Vector3(-sectionWidth * .5f, -sectionHeight * 0.5f, 0),
                    new Vector3( sectionWidth * .5f, -sectionHeight * 0.5f, 0),
                    new Vector3(-sectionWidth * .5f,  sectionHeight * 0.5f, 0),
                    new Vector3( sectionWidth * .5f,  sectionHeight * 0.5f, 0)
                };

                // The UVs map this cell's corners onto its slice of the texture. With 2 columns,
                // x=1 spans u from 0.5 to 1.
                var uv = new Vector2[] {
                    new Vector2((float)x * sectionWidth / width, (float)y * sectionHeight / height),
                    new Vector2((float)(x + 1) * sectionWidth / width, (float)y * sectionHeight / height),
                    new Vector2((float)x * sectionWidth / width, (float)(y + 1) * sectionHeight / height),
                    new Vector2((float)(x + 1) * sectionWidth / width, (float)(y + 1) * sectionHeight / height)
                };
                
                // Both triangles wind clockwise as seen from the negative z side, which Unity
                // treats as the front face.
                int[] triangles = new int[] { 0, 2, 1, 1, 2, 3 };

                // A new mesh is created for every cell on every rebuild.
                var mesh = new Mesh();
                mesh.vertices = vertices;
                mesh.uv = uv;
                mesh.triangles = triangles;
                mesh.Optimize();
                
                meshFilter.sharedMesh = mesh;
            }
        }
    }
}
