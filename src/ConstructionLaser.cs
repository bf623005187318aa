/*
 * Draws one flat quad per construction head in a single mesh, moving each quad's four vertices to
 * span a beam between two world points. LaserRay objects write into the shared vertices array, and
 * each public call pushes that array back into the mesh; a hidden ray collapses its quad to zero.
 * Audio volume follows the number of active rays, and Update emits particles at active beam ends
 * while visible. Init must run before Cast, Hide or Stop, since it builds the mesh and rays.
 */
using UnityEngine;

public class ConstructionLaser : AObject
{
	private class LaserRay
	{
		private Vector3 normal;
		private int[] indexes;
		private Transform transform;
		private float width;

		public LaserRay (int[] indexes, Transform transform, Vector3 normal, float width)
		{
			this.indexes = indexes;
			this.transform = transform;
			this.normal = normal;
			this.width = width;
		}

		public bool active
        {
			get;
			private set;
        }

		public Vector3 startPoint
        {
			get;
			private set;
        }

		public Vector3 endPoint
        {
			get;
			private set;
        }

		/// <summary>
		/// The side offset is the cross product of the fixed normal and the beam direction, so the
		/// quad is widened across the beam and faces along normal. Points are converted into the
		/// laser's local space because the mesh is drawn there.
		/// </summary>
		public void Cast (Vector3 pointA, Vector3 pointB, Vector3[] vertices)
		{
			active = true;
			startPoint = pointA;
			endPoint = pointB;
			
			Vector3 direction = (pointB - pointA).normalized;
			Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
			vertices [indexes [0]] = worldToLocal.MultiplyPoint (CalculateVertex (pointA, direction, -width / 2, normal));
			vertices [indexes [1]] = worldToLocal.MultiplyPoint (CalculateVertex (pointA, direction, width / 2, normal));
			vertices [indexes [2]] = worldToLocal.MultiplyPoint (CalculateVertex (pointB, direction, -width / 2, normal));
			vertices [indexes [3]] = worldToLocal.MultiplyPoint (CalculateVertex (pointB, direction, width / 2, normal));
		}

		public void Hide (Vector3[] vertices)
		{
			active = false;
			vertices [indexes [0]] = Vector3.zero;
			vertices [indexes [1]] = Vector3.zero;
			vertices [indexes [2]] = Vector3.zero;
			vertices [indexes [3]] = Vector3.zero;
		}

		Vector3 CalculateVertex (Vector3 location, Vector3 direction, float offset, Vector3 normal)
		{
			return location + Vector3.Cross (normal, direction).normalized * offset;
		}
	}

	private const float MIN_PITCH = 0.8f;
	private const float MAX_PITCH = 1.2f;
	private const float VOLUME_PER_RAY = 0.25f;
	
	public float particlesRate = 20;
	public float width = 0.1f;	
	public MeshFilter meshFilter;
	public MeshRenderer meshRendere;
	public LocalParticleSystem effect;
	public Bounds bounds;
	public AudioSource audioSource;

	private Mesh mesh;
	private Vector3[] vertices;
	private LaserRay[] rays;
	private float timer;
	private bool visible;

	public void SetVisible (bool value)
	{
		if (value != visible) {
			visible = value;
			meshRendere.enabled = value;
			audioSource.enabled = value;
		}
	}

	public void Init (int raysCount)
	{
		timer = 0;
		effect.Clear ();
		// An existing mesh with the same ray count is reused with its rays hidden; any other count
		// builds a new mesh.
		if (rays != null && rays.Length == raysCount) {
			for (int i=0; i < rays.Length; i++) {
				rays [i].Hide (vertices);
			}
			mesh.vertices = vertices;
		} else {
			GenerateMesh (raysCount);
		}
		audioSource.pitch = Random.Range (MIN_PITCH, MAX_PITCH);
		audioSource.volume = 0;
	}

	void GenerateMesh (int raysCount)
	{
		mesh = new Mesh ();

		vertices = new Vector3[4 * raysCount];
		// Ray i owns vertices 4i to 4i+3, with 4i and 4i+1 at the start point and 4i+2 and 4i+3 at
		// the end; for example, ray 1 uses vertices 4 to 7 and triangles (4,6,5) and (6,7,5).
		int[] triangles = new int[6 * raysCount];
		for (int i=0; i < raysCount; i++) {
			int triangleIndex = i * 6;
			int vertexIndex = i * 4;
			triangles [triangleIndex] = vertexIndex;
			triangles [triangleIndex + 1] = vertexIndex + 2;
			triangles [triangleIndex + 2] = vertexIndex + 1;
			triangles [triangleIndex + 3] = vertexIndex + 2;
			triangles [triangleIndex + 4] = vertexIndex + 3;
			triangles [triangleIndex + 5] = vertexIndex + 1;
		}
		Vector2[] uv = new Vector2[4 * raysCount];
		for (int i=0; i < raysCount; i++) {
			int j = i * 4;
			uv [j] = new Vector2 (0, 0);
			uv [j + 1] = new Vector2 (0, 1);
			uv [j + 2] = new Vector2 (1, 0);
			uv [j + 3] = new Vector2 (1, 1);
		}
		// The normal is taken from the main camera once, when the mesh is built, and is shared by
		// every vertex and every ray.
		Vector3 normal = -Camera.main.transform.forward;
		Vector3[] normals = new Vector3[vertices.Length];
		for (int i=0; i < normals.Length; i++) {
			normals [i] = normal;
		}

		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.colors = new Color[vertices.Length];
		mesh.bounds = bounds;
		mesh.normals = normals;
		meshFilter.mesh = mesh;
				
		rays = new LaserRay[raysCount];
		for (int i=0; i < raysCount; i++) {
			int[] rayIndexes = new int[4];
			int id = i * 4;
			rayIndexes [0] = id;
			rayIndexes [1] = id + 1;
			rayIndexes [2] = id + 2;
			rayIndexes [3] = id + 3;		
			rays [i] = new LaserRay (rayIndexes, goTransform, normal, width);
		}
	}

	public void Cast (int rayId, Vector3 pointA, Vector3 pointB)
	{
		rays [rayId].Cast (pointA, pointB, vertices);
		mesh.vertices = vertices;
		int count = 0;
		for (int i=0; i < rays.Length; i++) {
			if (rays [i].active) {
				count++;
			}
		}
		// With four rays active the volume is 4 × 0.25 = 1.
		audioSource.volume = VOLUME_PER_RAY * count;
	}

	public void Hide (int rayId)
	{
		rays [rayId].Hide (vertices);
		mesh.vertices = vertices;
		int count = 0;
		for (int i=0; i < rays.Length; i++) {
			if (rays [i].active) {
				count++;
			}
		}
		audioSource.volume = VOLUME_PER_RAY * count;
	}

	public void Stop ()
	{
		for (int i=0; i < rays.Length; i++) {
			rays [i].Hide (vertices);
		}
		mesh.vertices = vertices;
		audioSource.volume = 0;
	}

	public void Clear ()
	{
		Stop ();
		effect.Clear ();
	}

	void Update ()
	{
		if (visible) {
			float deltaTime = Time.deltaTime;
			if (deltaTime > 0) {
				// One particle per active ray is emitted once timer reaches 1/particlesRate, which
				// is 0.05 s at the default 20; the timer then resets to zero and drops any excess.
				if ((timer += deltaTime) >= 1 / particlesRate) {
					for (int i=0; i < rays.Length; i++) {
						if (rays [i].active) {
							effect.Emit (rays [i].endPoint, 1);
						}
					}
					timer = 0;
				}
			}
		}
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube (position + bounds.center, bounds.size);
	}
}
