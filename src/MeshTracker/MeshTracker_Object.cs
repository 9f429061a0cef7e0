/*
 * Presses smooth dents into this object's mesh at world points supplied by MeshTracker_Track. The
 * first press swaps the shared mesh for a private copy and reads its vertices twice: one array
 * keeps the undented shape and the other is edited and written back. A MeshCollider on the object
 * is pointed at the copy, so collisions follow the dents.
 */
using UnityEngine;

namespace MeshTracker
{
    [AddComponentMenu("Example Studio/Mesh Tracker/Mesh Tracker Object")]
    public class MeshTracker_Object : MonoBehaviour
    {

        [Space]
        public Vector3 startRot;
        private MeshFilter priv_Filter;
        private Mesh priv_Mesh;
        private Vector3[] priv_OriginalVertices;
        private Vector3[] priv_Vertices;

        /// <summary>
        /// Returns false, so the press does nothing, when there is no MeshFilter or no mesh. If
        /// anything else has replaced the filter's mesh, a fresh copy is made and both arrays are
        /// read again, which drops earlier dents.
        /// </summary>
        private bool priv_PrepareMesh()
        {
            if (!priv_Filter)
            {
                priv_Filter = GetComponent<MeshFilter>();
            }
            if (!priv_Filter || !priv_Filter.sharedMesh)
            {
                return false;
            }
            if (priv_Mesh && priv_Filter.sharedMesh == priv_Mesh)
            {
                return true;
            }
            // Works on its own copy, so the shared mesh (prefab and other clones) stays untouched.
            priv_Mesh = Instantiate(priv_Filter.sharedMesh);
            priv_Filter.sharedMesh = priv_Mesh;
            priv_OriginalVertices = priv_Mesh.vertices;
            priv_Vertices = priv_Mesh.vertices;
            MeshCollider col = GetComponent<MeshCollider>();
            if (col)
            {
                col.sharedMesh = priv_Mesh;
            }
            return true;
        }

        public void PUBLIC_PressMesh(Vector3 worldPoint, Vector3 worldDirection, float size, float depth)
        {
            if (size <= 0f || depth <= 0f || !priv_PrepareMesh())
            {
                return;
            }
            Vector3 dir = worldDirection.normalized;
            bool changed = false;
            for (int i = 0; i < priv_Vertices.Length; i++)
            {
                Vector3 current = transform.TransformPoint(priv_Vertices[i]);
                float dist = Vector3.Distance(current, worldPoint);
                if (dist >= size)
                {
                    continue;
                }
                float t = dist / size;
                // Smoothstep falloff, full depth at the centre and none at the edge: with depth
                // 0.01 and size 0.03, a vertex 0.015 away has t = 0.5 and a target of 0.005.
                float target = depth * (1f - t * t * (3f - 2f * t));
                // The sink is measured from the original vertex, so repeated presses never pass the depth.
                float sunk = Vector3.Dot(current - transform.TransformPoint(priv_OriginalVertices[i]), dir);
                // A vertex already at or past its target stays where it is; otherwise it moves
                // only by the shortfall, so a vertex sunk 0.002 with a target of 0.005 moves 0.003
                // further.
                if (target <= sunk)
                {
                    continue;
                }
                priv_Vertices[i] = transform.InverseTransformPoint(current + dir * (target - sunk));
                changed = true;
            }
            // Nothing is written once no vertex moves, which is the case when a track keeps
            // pressing the same spot every frame.
            if (!changed)
            {
                return;
            }
            priv_Mesh.vertices = priv_Vertices;
            priv_Mesh.RecalculateBounds();
            priv_Mesh.RecalculateNormals();
            MeshCollider col = GetComponent<MeshCollider>();
            if (col)
            {
                // Clearing the collider's mesh before setting it again makes the collider rebuild
                // from the moved vertices.
                col.sharedMesh = null;
                col.sharedMesh = priv_Mesh;
            }
        }
    }
}
