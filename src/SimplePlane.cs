using UnityEngine;

[ExecuteInEditMode]
public class SimplePlane : MonoBehaviour
{
	/// <summary>
	/// The mesh filter component.
	/// </summary>
	private MeshFilter meshFilter;

	/// <summary>
	/// The MeshRenderer component.
	/// </summary>
	private MeshRenderer meshRenderer;

	/// <summary>
	/// The Mesh instance.
	/// </summary>
	private Mesh mesh;

	/// <summary>
	/// The Collider flag.
	/// </summary>
	public bool UseCollider = true;

	/// <summary>
	/// The width of the plane.
	/// </summary>
	public int width = 1;

	/// <summary>
	/// The height of the plane.
	/// </summary>
	public int height = 1;

	/// <summary>
	/// Initialize Plane
	/// </summary>
	public void Awake()
	{
		// Make sure it has a mesh filter component.
		this.meshFilter = this.gameObject.GetComponent<MeshFilter>();
		if (null == this.meshFilter)
			this.meshFilter = this.gameObject.AddComponent<MeshFilter>();

		// Make sure it has a mesh renderer
		this.meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
		if(null == this.meshRenderer)
			this.meshRenderer = this.gameObject.AddComponent<MeshRenderer>();

		// Get the mesh instance
		this.mesh = this.meshFilter.sharedMesh;
		if(null == this.mesh)
		{
			this.mesh = new Mesh();
			this.meshFilter.sharedMesh = this.mesh;
		}
		else
		{
			// Clearing the shared mesh changes it for every filter that references it.
			this.mesh.Clear();
		}

		// Create the mesh data
		this.mesh.vertices = new Vector3[] {
			new Vector3(-this.width * 0.5f, this.height * 0.5f, 0),
			new Vector3(this.width * 0.5f, this.height * 0.5f, 0),
			new Vector3(-this.width * 0.5f, -this.height * 0.5f, 0),
			new Vector3(this.width * 0.5f, -this.height * 0.5f, 0)
		};
		// UVs follow the vertex order: top-left, top-right, bottom-left, bottom-right.
		this.mesh.uv = new Vector2[] {
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(0, 0),
			new Vector2(1, 0)
		};
		// The winding is clockwise seen from -z, so the face shows toward a camera looking down
		// +z.
		this.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		this.mesh.RecalculateNormals();
	}

	/// <summary>
	/// Resizes the plane without UV corrdinates changed.
	/// </summary>
	public void ResizePlane()
	{
		// Only vertices change, so UVs and normals are kept. The collider is not resized; call
		// UpdateCollider for that.
		this.mesh.vertices = new Vector3[] {
			new Vector3(-this.width * 0.5f, this.height * 0.5f, 0),
			new Vector3(this.width * 0.5f, this.height * 0.5f, 0),
			new Vector3(-this.width * 0.5f, -this.height * 0.5f, 0),
			new Vector3(this.width * 0.5f, -this.height * 0.5f, 0)
		};
	}

	/// <summary>
	/// Adds the collider.
	/// </summary>
	public void Start()
	{
		// This runs after Awake, so the mesh exists when the collider size is set.
		this.AddCollider();
	}

	/// <summary>
	/// Add the Box Collider component if it is not found on this game object.
	/// </summary>
	protected void AddCollider()
	{
		// Any existing collider counts. If it is not a BoxCollider, UpdateCollider leaves it
		// untouched.
		if(null == this.GetComponent<Collider>())
			this.gameObject.AddComponent(typeof(BoxCollider));

		// update the size
		this.UpdateCollider();
	}

	/// <summary>
	/// Updates the box collider.
	/// </summary>
	public void UpdateCollider()
	{
		// The mesh is null until Awake has run.
		if(null == this.mesh)
			return;

		if(!(this.GetComponent<Collider>() is BoxCollider))
			return;  // nothing to do

		BoxCollider bc = (BoxCollider)this.GetComponent<Collider>();
		// The box has zero depth, so it is flat like the plane.
		bc.size = new Vector3(this.width, this.height, 0);
		bc.center = new Vector3(0, 0, 0);
		bc.isTrigger = true;

		if (!UseCollider)
		{
			// When disabled, the component stays but is shrunk to zero size.
			bc.size = new Vector3(0, 0, 0);
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		
	}
}
