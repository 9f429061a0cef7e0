using System.Collections.Generic;
using UnityEngine;

namespace Essential_Kit
{
	[AddComponentMenu("Example Creator/Essential Kit/Packs/Mesh Editor")]
	[ExecuteInEditMode]
	public class EssKIT_MeshEditor : MonoBehaviour
	{
		public MeshFilter me_TargetMeshToEdit;
		public string me_PointsName = "Point";
		public float me_PointsSize = 0.4f;
		public Color me_PointsColor = Color.red;
		public bool me_RefreshMeshCollider = true;

		[HideInInspector]
		public List<Vector3> internalme_points = new List<Vector3>();
		[HideInInspector]
		public List<Transform> internalme_pointsgm = new List<Transform>();
		[HideInInspector]
		public bool converted;

		[HideInInspector]
		public GameObject pointsRootinternal;
		Material pointsMatinternal;

		private void Awake()
		{
			//Checking for Errors
			if (!GetComponent<MeshFilter>())
			{
				Debug.LogError("Essential Kit - Mesh Editor - Object must contains MeshFilter!");
				return;
			}
			me_TargetMeshToEdit = GetComponent<MeshFilter>();
		}

		public void ConvertMeshToEditable(bool enableHideFlags = true)
		{
			// Existing handles are removed first, so converting again does not add a second set of
			// points to the lists.
			if (pointsRootinternal)
				ConvertToStatic();

			// Edits go to a copy so the shared mesh asset stays unchanged; only vertices,
			// triangles, normals and UVs are carried over.
			Mesh clonemesh = new Mesh();
			clonemesh.name = "NewEditableMesh";
			clonemesh.vertices = me_TargetMeshToEdit.sharedMesh.vertices;
			clonemesh.triangles = me_TargetMeshToEdit.sharedMesh.triangles;
			clonemesh.normals = me_TargetMeshToEdit.sharedMesh.normals;
			clonemesh.uv = me_TargetMeshToEdit.sharedMesh.uv;
			me_TargetMeshToEdit.sharedMesh = clonemesh;

			//Hiding original object in the hierarchy
			if (enableHideFlags)
				me_TargetMeshToEdit.gameObject.hideFlags = HideFlags.HideInHierarchy;

			//Generating root point of all points or nodes
			GameObject pointsRoot = new GameObject(me_TargetMeshToEdit.name + "_Editable");
			pointsRoot.transform.position = me_TargetMeshToEdit.transform.position;
			pointsRootinternal = pointsRoot;

			//Setting material to avoid built-in gizmos to be not visible; one for all points
			pointsMatinternal = new Material(Shader.Find("Diffuse"));
			pointsMatinternal.color = me_PointsColor;

			//Generating Points
			for (int i = 0; i < me_TargetMeshToEdit.sharedMesh.vertices.Length; i++)
			{
				GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				point.transform.localScale = Vector3.one * me_PointsSize;
				// Handles sit in world space through this object's transform, which matches the
				// target because Awake takes the MeshFilter from this object.
				point.transform.position = transform.TransformPoint(me_TargetMeshToEdit.sharedMesh.vertices[i]);
				point.name = me_PointsName;

				point.GetComponent<Renderer>().sharedMaterial = pointsMatinternal;

				//Setting point to root object
				point.transform.parent = pointsRoot.transform;

				//Saving for later use
				internalme_pointsgm.Add(point.transform);
				// Index i in both lists refers to vertex i, and Update relies on that pairing.
				internalme_points.Add(me_TargetMeshToEdit.sharedMesh.vertices[i]);
			}

			//Parenting points that share a position so they move together
			foreach (Transform p in internalme_pointsgm)
			{
				// Vertices at the same position, such as copies along seams, become hidden,
				// disabled children of the first shown one, so dragging one handle moves them all.
				foreach (Transform p2 in internalme_pointsgm)
				{
					if (p != p2 && p.gameObject.activeSelf)
						if (p.position == p2.position)
						{
							p2.parent = p;
							p2.gameObject.hideFlags = HideFlags.HideInHierarchy;
							p2.gameObject.SetActive(false);
						}
				}
			}

			//Setting points objects
			if (!Application.isPlaying)
				converted = true;
		}

		public void ConvertToStatic()
		{
			converted = false;
			if (me_TargetMeshToEdit)
				me_TargetMeshToEdit.gameObject.hideFlags = HideFlags.None;
			DestroyImmediate(pointsRootinternal);
			DestroyImmediate(pointsMatinternal);
			internalme_points.Clear();
			internalme_pointsgm.Clear();
		}

		private void Update()
		{
			//Checking for errors
			if (internalme_points.Count <= 0)
				return;

			//Refreshing mesh editing
			if (converted)
			{
				// Handle world positions are written straight back as vertices, which is why the
				// target transform is reset to identity below so that world and local coordinates
				// agree.
				for (int i = 0; i < internalme_points.Count; i++)
					internalme_points[i] = internalme_pointsgm[i].position;

				me_TargetMeshToEdit.transform.position = Vector3.zero;
				me_TargetMeshToEdit.transform.rotation = Quaternion.identity;
				me_TargetMeshToEdit.transform.localScale = Vector3.one;
				me_TargetMeshToEdit.sharedMesh.vertices = internalme_points.ToArray();
				// Bounds and normals go stale after the vertices change, which would affect
				// culling and lighting.
				me_TargetMeshToEdit.sharedMesh.RecalculateBounds();
				me_TargetMeshToEdit.sharedMesh.RecalculateNormals();

				if (me_RefreshMeshCollider)
				{
					if (!me_TargetMeshToEdit.GetComponent<MeshCollider>())
						me_TargetMeshToEdit.gameObject.AddComponent<MeshCollider>();
					// The collider mesh is reassigned every frame so it follows the edited shape.
					me_TargetMeshToEdit.GetComponent<MeshCollider>().sharedMesh = me_TargetMeshToEdit.sharedMesh;
				}
			}
		}
	}
}
