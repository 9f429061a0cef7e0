/*
 * Casts a ray each frame from the object along a chosen local axis and draws it with a two-point
 * LineRenderer: on a hit the line runs to the hit point, otherwise it runs 100 units out. With
 * rr_DeactivateLineAfterMissHit on, the line's GameObject is shown only while something is hit.
 */
using UnityEngine;

namespace Essential_Kit
{
    [AddComponentMenu("Cymeza Drasalio/Essential Kit/Additional Scripts/Visual Raycast")]
    public class AddEssential_Raycast : MonoBehaviour
    {
        public LineRenderer rr_GraphicalLine;
        /// <summary>
        /// Defaults to Up, the first enum member, when not set in the Inspector.
        /// </summary>
        public rrDirection rr_Direction;
        public bool rr_DeactivateLineAfterMissHit = true;

        private Ray internal_Ray;
        private RaycastHit internal_Hit;

        void Start()
        {
        }

        void Update()
        {
            //Calculate direction
            if (rr_Direction == rrDirection.Forward)
            {
                // Back, Down and Left negate the forward, up and right axes, and every axis is
                // read from the transform each frame, so the ray follows the object's rotation.
                internal_Ray = new Ray(transform.position, transform.forward);
            }
            else if (rr_Direction == rrDirection.Back)
            {
                internal_Ray = new Ray(transform.position, -transform.forward);
            }
            else if (rr_Direction == rrDirection.Up)
            {
                internal_Ray = new Ray(transform.position, transform.up);
            }
            else if (rr_Direction == rrDirection.Down)
            {
                internal_Ray = new Ray(transform.position, -transform.up);
            }
            else if (rr_Direction == rrDirection.Right)
            {
                internal_Ray = new Ray(transform.position, transform.right);
            }
            else if (rr_Direction == rrDirection.Left)
            {
                internal_Ray = new Ray(transform.position, -transform.right);
            }

            /////////Raycast
            // No max distance is passed, so the ray is unlimited and the line ends exactly at the
            // hit point.
            if (Physics.Raycast(internal_Ray, out internal_Hit))
            {
                if(internal_Hit.collider)
                {
                    INTERNAL_SetGraphicalRaycast(internal_Ray.origin, internal_Hit.point, true);
                }
                else
                {
                    INTERNAL_SetGraphicalRaycast(internal_Ray.origin, internal_Ray.origin + internal_Ray.direction * 100f, false);
                }
            }
            else
            {
                INTERNAL_SetGraphicalRaycast(internal_Ray.origin, internal_Ray.origin + internal_Ray.direction * 100f, false);
            }
        }

        //Internal
        private void INTERNAL_SetGraphicalRaycast(Vector3 startPosition, Vector3 endPosition, bool Activation = true)
        {
            // The line must hold at least two positions for index 1 to be set.
            rr_GraphicalLine.SetPosition(0, startPosition);
            rr_GraphicalLine.SetPosition(1, endPosition);

            // With this off, the line's active state is never touched, so a miss still shows the
            // 100-unit line.
            if (rr_DeactivateLineAfterMissHit)
            {
                rr_GraphicalLine.gameObject.SetActive(Activation);
            }
        }

        public enum rrDirection
        {
            Up,Down,Forward,Back,Right,Left
        }
    }
}
