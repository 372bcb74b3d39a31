/*
 * Builds a flat ribbon mesh along the path of a CameraPathBezier on the same object, between two
 * normalised offsets. UpdateMesh clamps the offsets and calls Init to reallocate the arrays
 * whenever Steps has changed. It then samples the curve, adding one pair of vertices per sample
 * through AddVertices, and pushes the results into the Mesh. The arrays are reused between
 * updates, so only the first vertexCount entries hold current data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BezierMesh : MonoBehaviour
{
	public float EndOffset = 1f;
	public float StartOffset = 0f;
    public int Steps = 1000;
    public float Width = 1f;
    
    CameraPathBezier bezier;
    Mesh mesh;
    Vector3[] vertices;
    int[] triangles;
    Vector2[] uvs;
    Vector3[] normals;
    
    public enum DirectionEnum
    {
        Top,Front
    }
    public DirectionEnum Direction;

    void Start()
    {
   
    }
    
    /// <summary>
    /// Creates a new Mesh each time it runs, and sizes the arrays for at most Steps samples:
    /// Steps=1000 gives 2000 vertices and 6000 triangle indices.
    /// </summary>
    void Init()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        mesh = new Mesh();
        meshFilter.mesh = mesh;
        
        bezier = GetComponent<CameraPathBezier>();
        
        vertices = new Vector3[Steps * 2];
        uvs = new Vector2[vertices.Length];
        normals = new Vector3[vertices.Length];
        triangles = new int[Steps * 2 * 3];
    }
    
	public void UpdateMesh()
	{
		if (vertices == null || vertices.Length != Steps * 2
            || normals == null || normals.Length != vertices.Length)
        {
            Init();
        }

        Bounds bounds = new Bounds();

	    EndOffset = Mathf.Clamp01(EndOffset);
	    StartOffset = Mathf.Clamp01(StartOffset);

	    int vertexCount = 0;
	    int triangleCount = 0;
        // The cap keeps the last pair free for the endpoint. For example, Steps=4 over 0..1
        // samples 0, 0.25 and 0.5 (vertexCount 6 ends the loop), then 1, for 8 vertices.
        for (float i = StartOffset; i < EndOffset && vertexCount < Steps * 2 - 2; i += 1f / Steps)
        {
			AddVertices(ref vertexCount, ref triangleCount, i, ref bounds);
		}
		AddVertices(ref vertexCount, ref triangleCount, EndOffset, ref bounds);

	    // Unused index slots all point at the last vertex, so they form zero-area triangles and
	    // stale vertices from a longer earlier update are never drawn.
	    for (int i = triangleCount; i < triangles.Length; i++)
	    {
	        triangles[i] = vertexCount - 1;
	    }

        // Vertices go in before triangles because Unity checks the indices against the current
        // vertex count.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        mesh.normals = normals;
        mesh.bounds = bounds;
    }
    
    /// <summary>
    /// Adds a top and bottom vertex at offset t, with u = t and v of 0 or 1. From the second pair
    /// on, it joins the pair to the previous one with two triangles.
    /// </summary>
    void AddVertices(ref int vertexCount, ref int triangleCount, float t, ref Bounds bounds)
    {
        Vector3 pos, dir, top;
        if (bezier.controlPoints.Length > 0)
        {
            var pathT = bezier.GetNormalisedT(t);
            pos = bezier.GetPathPosition(pathT) - transform.position;

            // The step to a point 1/Steps further on gives the local tangent, flattened into the
            // XY plane.
            Vector3 nextPos = bezier.GetPathPosition(pathT + 1f / Steps) - transform.position;
            Vector3 delta = nextPos - pos;
            delta.z = 0;
            dir = new Vector3(-delta.y, delta.x ,0);
            dir.Normalize();
            // dir and delta both lie in the XY plane, so their cross product is (0,0,-|delta|),
            // and the ribbon's width runs along -Z while the normals lie in the plane.
            var normal = Vector3.Cross(dir, delta);
            top = normal.normalized;
            if (Direction == DirectionEnum.Front)
            {
                top = Vector3.up;
                dir = Vector3.back;
            }
        }
        else
        {
            dir = top = pos = Vector3.zero;
        }
		
        vertices[vertexCount++] = pos + top * Width;
        vertices[vertexCount++] = pos - top * Width;
        // The bounds start at the first vertex, in the mesh's own space.
        if (vertexCount == 2)
            bounds = new Bounds(vertices[0], Vector3.zero);
        bounds.Encapsulate(vertices[vertexCount - 1]);
        bounds.Encapsulate(vertices[vertexCount - 2]);
		uvs[vertexCount - 2] = new Vector2(t, 0);
        uvs[vertexCount - 1] = new Vector2(t, 1);
        normals[vertexCount - 2] = dir;
        normals[vertexCount - 1] = dir;

        // With vertexCount=4 this writes triangles 3,2,0 and 3,0,1, joining bottom and top of this
        // pair with the previous pair's vertices 0 and 1.
        if (vertexCount > 3)
        {
            triangles[triangleCount++] = vertexCount - 1;
            triangles[triangleCount++] = vertexCount - 2;
            triangles[triangleCount++] = vertexCount - 4;
            triangles[triangleCount++] = vertexCount - 1;
            triangles[triangleCount++] = vertexCount - 4;
            triangles[triangleCount++] = vertexCount - 3;
        }
    }
}
