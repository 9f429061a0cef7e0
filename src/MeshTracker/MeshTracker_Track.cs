/*
 * Each frame casts a ray straight down in world space from this object, passing over colliders
 * that belong to itself or its children. At the first other collider it presses every layer into
 * the MeshTracker_Object on that collider or one of its parents. Because that object only ever
 * deepens vertices, pressing the same spot every frame leaves the dent at each layer's depth.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeshTracker
{
    [AddComponentMenu("Example Studio/Mesh Tracker/Mesh Tracker Track")]
    public class MeshTracker_Track : MonoBehaviour
    {

        [System.Serializable]
        public class mmt_TrackLayer
        {
            /// <summary>
            /// Size is the dent radius in world units and Depth is the push at the centre; when the
            /// scale flag is set, size is multiplied by this object's x scale.
            /// </summary>
            public float mmt_Size = 0.5f;
            public float mmt_Depth = 0.1f;
            public bool mmt_FixObjectScaleWithTrackSize = false;
        }

        [Space]
        public List<mmt_TrackLayer> TrackLayer = new List<mmt_TrackLayer>() { new mmt_TrackLayer() };
        [Space]
        public float mmt_RaycastDistance = 1f;
        [Space]
        public Vector3 mmt_HitLocationHistory;
        // The cast starts this far above the track, so a track resting on a surface still hits it.
        private const float priv_RaycastBackOffset = 0.01f;

        private void Update()
        {
            Vector3 dir = Vector3.down;
            Vector3 origin = transform.position - dir * priv_RaycastBackOffset;
            // For the hole template, a reach of 0.03 plus the 0.01 offset gives 0.04 of ray,
            // starting 0.01 above the centre.
            float distance = mmt_RaycastDistance + priv_RaycastBackOffset;
            RaycastHit hit;
            // At most eight casts per frame. The loop ends early when nothing is hit, when another
            // object's collider is hit or when the reach runs out.
            for (int i = 0; i < 8; i++)
            {
                if (!Physics.Raycast(origin, dir, out hit, distance))
                {
                    return;
                }
                if (!priv_IsOwnCollider(hit.collider))
                {
                    priv_Press(hit, dir);
                    return;
                }
                // Passes over its own collider and casts again from just past that hit.
                float step = hit.distance + 0.001f;
                // A hit at 0.012 moves the origin 0.013 down and leaves 0.027 of a 0.04 reach.
                origin += dir * step;
                distance -= step;
                if (distance <= 0f)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// True when the walk up from the collider's transform passes this transform, so colliders
        /// on any descendant also count as its own.
        /// </summary>
        private bool priv_IsOwnCollider(Collider col)
        {
            for (Transform t = col.transform; t != null; t = t.parent)
            {
                if (t == transform)
                {
                    return true;
                }
            }
            return false;
        }

        private void priv_Press(RaycastHit hit, Vector3 dir)
        {
            MeshTracker_Object obj = hit.collider.GetComponentInParent<MeshTracker_Object>();
            if (!obj)
            {
                return;
            }
            mmt_HitLocationHistory = hit.point;
            // All layers are pressed in list order at the same point; since a press only deepens,
            // overlapping layers leave the deepest of their profiles at each vertex.
            foreach (mmt_TrackLayer layer in TrackLayer)
            {
                float size = layer.mmt_Size;
                if (layer.mmt_FixObjectScaleWithTrackSize)
                {
                    size *= transform.lossyScale.x;
                }
                obj.PUBLIC_PressMesh(hit.point, dir, size, layer.mmt_Depth);
            }
        }
    }
}
