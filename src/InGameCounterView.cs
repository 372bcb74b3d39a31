/*
 * Draws a course map for a level: ResetMap samples the heights of every Cannon in the current
 * scene's sections into Steps points. It smooths those points, fits them into MapBounds, builds a
 * ribbon mesh along them and places the start and end markers. SetDistance then moves the progress
 * marker along the same points and writes the distance into the counter text. The points array is
 * shared state, so ResetMap has to run before SetDistance can place the marker meaningfully. In
 * endless mode every map part is hidden and only the endless counter is used.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class InGameCounterView : Gui2View {
	public int Steps = 100;
	public BoundingBox MapBounds;
	public GameObject MapMesh;
	public GameObject Marker;
	public GameObject StartMarker;
	public GameObject EndMarker;
	public TextMeshPro Counter;
	public TextMeshPro EndlessCounter;
	public float Width;

	/// <summary>
	/// Offset added to every marker after its position is mapped onto the map mesh.
	/// </summary>
	private Vector3 MarkerDelta = new Vector3(0, 0.04485f, 0);
	private string counterFormat;
	private Mesh mesh;
	private Vector2[] points;
	private Vector3[] vertices;
	private int[] triangles;
	private Vector2[] uvs;
	private float markerZ;
	private float endMarkersZ;
	
	private int lastDistance = -1;

	protected override void Start() {
		markerZ = Marker.transform.position.z;
		endMarkersZ = StartMarker.transform.position.z;
		// The label's authored text becomes a format template by swapping its sample "83m" for
		// "{0}m"; both counters are filled from this one template.
		counterFormat = Counter.text.Replace("83m", "{0}m");
		base.Start();
		
		MeshFilter filter = MapMesh.GetComponent<MeshFilter>();
		if (filter == null) filter = MapMesh.gameObject.AddComponent<MeshFilter>();
		mesh = new Mesh();
		filter.mesh = mesh;

		// Buffers are sized once: two vertices per point (upper and lower edge) and six indices
		// per point, which covers Steps-1 quads plus one spare quad's worth of indices.
		points = new Vector2[Steps];
		vertices = new Vector3[Steps * 2];
		uvs = new Vector2[vertices.Length];
		triangles = new int[Steps * 2 * 3];
	}
	
	public void ResetMap() {

		bool endless = Runner.Instance.CurrentScene.EndlessMode;
		
		Counter.gameObject.SetActive(!endless);
		Marker.SetActive(!endless);
		StartMarker.SetActive(!endless);
		EndMarker.SetActive(!endless);
		MapMesh.SetActive(!endless);
		
		EndlessCounter.gameObject.SetActive(endless);

		if (endless) return;

		// Find positions
		List<Vector3> cannonPositions = new List<Vector3>();
		foreach (RunnerScene.SectionInstance sectionInstance in Runner.Instance.CurrentScene.SectionSequence) {
			foreach (Cannon cannon in sectionInstance.Section.GetComponentsInChildren<Cannon>(true)) {
				cannonPositions.Add(cannon.transform.position);
			}
		}
		cannonPositions.Sort(delegate(Vector3 a, Vector3 b) {
			return a.x.CompareTo(b.x);
		});
		
		// Span from the leftmost to the rightmost cannon; its y part is recomputed after
		// smoothing.
		Vector3 bounds = cannonPositions[cannonPositions.Count-1] - cannonPositions[0];
		
		float px = cannonPositions[0].x;
		int section = 0;
		// The inner while advances to the cannon segment containing px and stops at Count-2 so
		// section+1 stays in range, which needs at least two cannons.
		for (int i=0; i<points.Length; i++) {
			while (section < (cannonPositions.Count-1) && px >= cannonPositions[section+1].x) section++;
			// Linear height between the two surrounding cannons, e.g. cannons at (0,2) and (10,6)
			// give y=4 at px=5.
			float py = Mathf.Lerp(cannonPositions[section].y, cannonPositions[section+1].y, (px-cannonPositions[section].x) / (cannonPositions[section+1].x-cannonPositions[section].x));
			points[i] = new Vector2(px, py);
			// Each step is span/Steps, so the last sample lands one step short of the rightmost
			// cannon.
			px += bounds.x / points.Length;
		}
		 
		// Smooth
		for (int smoothCount=0; smoothCount<3; smoothCount++) {
			// Three passes of a 5-tap kernel whose weights sum to 1, so a flat line stays flat;
			// points are overwritten in place, so each sample already sees smoothed values to its
			// left, and indices past either end clamp to the end point.
			float[] filter = new float[] {
				0.1f, 0.2f, 0.4f, 0.2f, 0.1f
			};

			for (int i=0; i<points.Length; i++) {
				float py = 0;
				for (int k=0; k<filter.Length; k++) {
				
					int index = (i+k-(filter.Length-1)/2);
					if (index < 0) index = 0;
					if (index >= points.Length) index = points.Length-1;
					
					py += points[index].y * filter[k];
				}
				points[i] = new Vector2(points[i].x, py);
			}
		}
		
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		for (int i=0; i<points.Length; i++) {
			float y = points[i].y;
			if (y > maxY) maxY = y;
			if (y < minY) minY = y;
		}	
		bounds.y = maxY - minY;
		
		// A flat course (zero height range) keeps a y scale of 1 instead of dividing by zero.
		Vector2 scale = new Vector2(MapBounds.Bounds.size.x / bounds.x, bounds.y != 0 ? MapBounds.Bounds.size.y / bounds.y : 1);

		Vector2 ps = points[0];
		for (int i=0; i<points.Length; i++) {
			Vector2 p = points[i] - ps;
			p.x *= scale.x;
			p.y *= scale.y;
			p.x -= MapBounds.Bounds.extents.x;
			// x starts at the left edge of MapBounds, and y is centred on zero via the midpoint of
			// the height range relative to the first point, e.g. minY 2, maxY 6, first y 3 shifts
			// by 1 before scaling.
			p.y -= ((maxY-ps.y) + (minY-ps.y)) / 2 * scale.y;
			points[i] = p;
		}

		Bounds meshBounds = new Bounds(transform.position, Vector3.zero);

		int vertCount = 0;
		int triangleCount = 0;
		for (int i=0; i<points.Length; i++) {
			Vector2 point = points[i];
			
			Vector2 normal;
			// Interior points take the bisector of the directions to both neighbours; on a
			// straight stretch those cancel, and the perpendicular of the backward direction is
			// used instead.
			if (i > 0 && i < points.Length-1) {
				Vector2 n0 = (points[i-1] - points[i]).normalized;
				Vector2 n1 = (points[i+1] - points[i]).normalized;
				Vector2 n = n0+n1;
				float l = n.magnitude;
				if (l < 0.00001f) normal = new Vector2(-n0.y, n0.x);
				else normal = n / l;
			} else if (i == 0) {
				Vector2 n = (points[i+1] - points[i]).normalized;
				normal = new Vector2(-n.y, n.x);
			} else {
				Vector2 n = (points[i-1] - points[i]).normalized;
				normal = new Vector2(-n.y, n.x);
			}
			// Normals are turned upward, so the first vertex of each pair is the upper edge, which
			// the uv v values and triangle winding below rely on.
			if (normal.y < 0) normal = -normal;
			
			vertices[vertCount++] = point + normal * Width;
			vertices[vertCount++] = point - normal * Width;
			meshBounds.Encapsulate(vertices[vertCount-1]);
			meshBounds.Encapsulate(vertices[vertCount-2]);

			// u is 0.5 along the middle and ramps over 2*Width at each end so the texture ends
			// form caps, e.g. d=Width gives u=0.25.
			float u = 0.5f;
			float d = point.x - points[0].x;
			float bx = points[points.Length-1].x-points[0].x;
			if (d < Width * 2) u = d / (Width * 4);
			else if (d > bx-Width * 2) u = 1 - (bx - d) / (Width * 4);
			uvs[vertCount-2] = new Vector2(u, 1);
			uvs[vertCount-1] = new Vector2(u, 0);
			
			// From the second pair on, two triangles join the previous pair (vertCount-4 upper, -3
			// lower) to the current one (-2 upper, -1 lower).
			if (vertCount > 3) {
				triangles[triangleCount++] = vertCount - 4;
				triangles[triangleCount++] = vertCount - 2;
				triangles[triangleCount++] = vertCount - 1;
				triangles[triangleCount++] = vertCount - 3;
				triangles[triangleCount++] = vertCount - 4;
				triangles[triangleCount++] = vertCount - 1;
			}
		}
		// The spare indices all point at the last vertex, forming zero-area triangles that draw
		// nothing.
		for (int i=triangleCount; i<triangles.Length; i++) {
			triangles[i] = vertCount-1;
		}
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.bounds = meshBounds;
		
		// The x scale is made positive first so repeated resets don't flip it twice, then mirrored
		// for InvertCameraX levels.
		MapMesh.transform.localScale = new Vector3(Mathf.Abs(MapMesh.transform.localScale.x), MapMesh.transform.localScale.y, MapMesh.transform.localScale.z);
		if (Runner.Instance.LoadLevel >= 0) {
			RunnerLevel level = RunnerLevels.GetLevel(Runner.Instance.LoadLevel);
			if (level.InvertCameraX) {
				MapMesh.transform.localScale = new Vector3(-MapMesh.transform.localScale.x, MapMesh.transform.localScale.y, MapMesh.transform.localScale.z);
			}
		}

		// Markers are placed after mirroring, so TransformPoint gives the ends as shown.
		Vector2 mp = points[0];
		Vector3 mps = MapMesh.transform.TransformPoint(mp);
		StartMarker.transform.position = new Vector3(mps.x, mps.y, endMarkersZ) + MarkerDelta;
		mp = points[points.Length-1];
		mps = MapMesh.transform.TransformPoint(mp);
		EndMarker.transform.position = new Vector3(mps.x, mps.y, endMarkersZ) + MarkerDelta;
	}
	
	
	public void SetDistance(int distance, float normalizedDistance) {
		if (distance != lastDistance) {
			// The endless counter is used in endless mode, with fewer than two points, or when
			// progress is zero or NaN; otherwise the map marker moves as well.
			if (Runner.Instance.CurrentScene.EndlessMode || points.Length < 2 || normalizedDistance == 0 || float.IsNaN(normalizedDistance)) {
				EndlessCounter.SetText(counterFormat, distance);
			} else {		
				Counter.SetText(counterFormat, distance);
	
				// Progress becomes a fractional point index, e.g. Steps 100 and 0.5 give 49.5,
				// halfway between points 49 and 50; out-of-range values clamp to the ends.
				float f = (points.Length-1) * normalizedDistance;
				Vector2 p;
				if (f < 0) p = points[0];
				else if (f >= points.Length-1) p = points[points.Length - 1];
				else p = Vector2.Lerp(points[(int)f], points[(int)f + 1], f-Mathf.Floor(f));
				Vector3 pp = MapMesh.transform.TransformPoint(p);
				Marker.transform.position = new Vector3(pp.x, pp.y, markerZ) + MarkerDelta;
			}
		}
	}
	
	public void PlayNearEnd() {
	}

	public void PlayNearestEnd() {
	}
}
