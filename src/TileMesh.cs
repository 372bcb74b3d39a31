/*
 * In the editor only, rebuilds a row of Tiles unit quads centred on the origin on every frame.
 * Each quad gets its own submesh and the full 0 to 1 UV range, and the mesh goes on the object's
 * MeshFilter, which is added if missing. In play mode Update returns at once and builds nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TileMesh : MonoBehaviour {

	public int Tiles = 3;
	Mesh built;

    private void Update() {
        if (Application.isPlaying) {
            return;
        }

        int vertex = 0;
        Vector3[] vertices = new Vector3[Tiles * 4];
        Vector2[] uv = new Vector2[vertices.Length];

        List<int[]> triangles = new List<int[]>();

        // Centring offset: with Tiles 3, the quads span x from -1.5 to 1.5 and y from -0.5 to 0.5.
        var offset = new Vector3(Tiles * .5f, .5f, 0);

        for (var i = 0; i < Tiles; ++i) {
            vertices[vertex++] = new Vector3(i, 0, 0) - offset;
            vertices[vertex++] = new Vector3(i, 1, 0) - offset;
            vertices[vertex++] = new Vector3(i + 1, 0, 0) - offset;
            vertices[vertex++] = new Vector3(i + 1, 1, 0) - offset;

            uv[vertex - 4] = new Vector2(0, 0);
            uv[vertex - 3] = new Vector2(0, 1);
            uv[vertex - 2] = new Vector2(1, 0);
            uv[vertex - 1] = new Vector2(1, 1);

            // Two triangles per quad that share the diagonal from its top-right to its bottom-left
            // corner.
            triangles.Add(new int[] { vertex - 1, vertex - 2, vertex - 4, vertex - 1, vertex - 4, vertex - 3 });
        }

        // The mesh built on the previous editor frame is released before its replacement.
        if (built != null) {
            DestroyImmediate(built);
        }
        var mesh = built = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;

        var subMesh = 0;
        mesh.subMeshCount = Tiles;
        foreach (var tri in triangles) {
            mesh.SetTriangles(tri, subMesh++);
        }

        var meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null) {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        meshFilter.mesh = mesh;
    }
}
