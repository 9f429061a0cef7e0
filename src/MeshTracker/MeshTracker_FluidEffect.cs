/*
 * Moves an object along its forward axis with decaying speed while shrinking it, then optionally
 * destroys it. Start looks up the required MeshTracker_Track, sets mmt_FixObjectScaleWithTrackSize
 * on each of its TrackLayer entries, and starts the motion if StartFluidOnStart is set. The
 * spawning methods clone this object, hide the clone, enable its effect and track, set its
 * rotation, clear its StartFluidOnStart, then call Start and PUBLIC_SimulateFluid directly.
 * PUBLIC_BlobEffect_Count and PUBLIC_CursorIsSender set the state that the spawning methods read.
 */
using System.Collections;
using UnityEngine;

namespace MeshTracker
{
    [RequireComponent(typeof(MeshTracker_Track))]
    [AddComponentMenu("Example Studio/Mesh Tracker/Mesh Tracker Fluid Effect")]
    public class MeshTracker_FluidEffect : MonoBehaviour
    {

        [Space]
        public bool StartFluidOnStart = true;
        [Space]
        public float FluidSpeed = 12f;
        public float FluidDrag = 2f;
        [Space]
        public float FluidLifeTime = 5f;
        public bool DestroyFluidOnLifeTimeEnd = true;
        [Space]
        public float FluidStartSize = 1f;
        public float FluidEndSize = 0f;
        /// <summary>
        /// Working speed lowered each frame. It is copied from FluidSpeed in Start and by the
        /// six-argument overload, but not by the shorter overloads.
        /// </summary>
        private float priv_fluidSpeed;
        private MeshTracker_Track priv_Track;
        /// <summary>
        /// When this is true and Location has a MeshTracker_Track, clones start 0.5 above its
        /// mmt_HitLocationHistory instead of at Location.
        /// </summary>
        private bool FromCursor;
        /// <summary>
        /// Number of clones made by the blob effect, spaced evenly around Y.
        /// </summary>
        private int blobCount = 6;

        public void Start()
        {
            priv_fluidSpeed = FluidSpeed;
            priv_Track = GetComponent<MeshTracker_Track>();
            if(!priv_Track)
            {
                Debug.LogError("Fluid Effect - Mesh Track is very required!");
                return;
            }
            foreach (var item in priv_Track.TrackLayer)
			   {
				item.mmt_FixObjectScaleWithTrackSize = true;   
			   }	
        
            if(StartFluidOnStart) StartCoroutine(FluidSimulation());
        }

        /// <summary>
        /// Each frame moves forward by speed times deltaTime, lowers speed by FluidDrag times
        /// deltaTime, and eases scale toward FluidEndSize. It stops when FluidLifeTime passes or
        /// speed reaches 0. With speed 12 and drag 2, speed would reach 0 after 6 s, so the default
        /// 5 s lifetime ends it first, with speed near 2.
        /// </summary>
        private IEnumerator FluidSimulation()
        {
            float LifeTime = 0f;
            transform.localScale = Vector3.one * FluidStartSize;
            while (LifeTime <= FluidLifeTime && priv_fluidSpeed > 0)
            {
                transform.position += transform.forward * priv_fluidSpeed * Time.deltaTime;
                priv_fluidSpeed -= Time.deltaTime * FluidDrag;
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * FluidEndSize, Time.deltaTime * FluidDrag);
                //Destroy and Life Time
                LifeTime += Time.deltaTime;
                yield return null;
            }
            // If the object is not destroyed, it stays at its final position and scale.
            if (DestroyFluidOnLifeTimeEnd)
            {
                Destroy(this.gameObject);
            }
                
            yield return null;
        }
        public void PUBLIC_SimulateFluid() { StartCoroutine(FluidSimulation()); }
        public void PUBLIC_SimulateFluid(Vector3 StartPosition, Quaternion StartRotation) { transform.position = StartPosition; transform.rotation = StartRotation; StartCoroutine(FluidSimulation()); }

        public void PUBLIC_SimulateFluid(Vector3 StartPosition, Quaternion StartRotation, float Speed, float Drag, float StartSize, float EndSize)
        {
            transform.position = StartPosition;
            transform.rotation = StartRotation;
            FluidSpeed = Speed;
            // Speed is copied into the working value as well; otherwise the loop would keep the
            // value set in Start.
            priv_fluidSpeed = FluidSpeed;
            FluidDrag = Drag;
            FluidStartSize = StartSize;
            FluidEndSize = EndSize;
            StartCoroutine(FluidSimulation());
        }

        public void PUBLIC_BlobEffect_Count(int count=6)
        {
            blobCount=count;
        }

        public void PUBLIC_CursorIsSender(bool isSender)
        {
            FromCursor=isSender;
        }
        public void PUBLIC_InstantiateFluidAndSimulateFluid_Effect_Blob(Transform Location)
        {
            Vector3 trackedPosition=Location.position;
            // A count of 0 spawns nothing.
            if (blobCount == 0)
            {
                return;
            }
            if(Location.GetComponent<MeshTracker_Track>() && FromCursor)
            {
                trackedPosition=Location.GetComponent<MeshTracker_Track>().mmt_HitLocationHistory+Vector3.up*0.5f;
            }
            float StepDivision = 0;
            // For example, 6 blobs are 60° apart, facing Y angles 0, 60, 120, 180, 240 and 300.
            float FractionRotation = 360f / blobCount;
            for (int i = 0; i < blobCount; i++)
            {
                GameObject Clone = Instantiate(this.gameObject, trackedPosition, Quaternion.identity);
                MeshTracker_FluidEffect CloneEffect = Clone.GetComponent<MeshTracker_FluidEffect>();
                Clone.hideFlags = HideFlags.HideInHierarchy;
                CloneEffect.enabled = true;
                CloneEffect.GetComponent<MeshTracker_Track>().enabled = true;
                Clone.transform.rotation = Quaternion.Euler(0, StepDivision, 0);
                StepDivision += FractionRotation;
                // The clone's simulation is started here alone, not by its Start as well.
                CloneEffect.StartFluidOnStart = false;
                CloneEffect.Start();
                CloneEffect.PUBLIC_SimulateFluid();
            }
        }
        public void PUBLIC_InstantiateFluidAndSimulateFluid_Effect_RightOffset(Transform Location)
        {
            Vector3 trackedPosition=Location.position;
            if(Location.GetComponent<MeshTracker_Track>() && FromCursor)
            {
                trackedPosition=Location.GetComponent<MeshTracker_Track>().mmt_HitLocationHistory+Vector3.up*0.5f;
            }

            GameObject Clone = Instantiate(this.gameObject, trackedPosition, Quaternion.identity);
            MeshTracker_FluidEffect CloneEffect = Clone.GetComponent<MeshTracker_FluidEffect>();
            Clone.hideFlags = HideFlags.HideInHierarchy;
            CloneEffect.enabled = true;
            CloneEffect.GetComponent<MeshTracker_Track>().enabled = true;
            // The clone faces 90° to the right of Location about Y; the left-offset method below
            // uses -90°.
            Clone.transform.rotation = Location.rotation * Quaternion.Euler(0,90,0);
            CloneEffect.StartFluidOnStart = false;
            CloneEffect.Start();
            CloneEffect.PUBLIC_SimulateFluid();
        }
        public void PUBLIC_InstantiateFluidAndSimulateFluid_Effect_LeftOffset(Transform Location)
        {
            Vector3 trackedPosition=Location.position;
            if(Location.GetComponent<MeshTracker_Track>() && FromCursor)
            {
                trackedPosition=Location.GetComponent<MeshTracker_Track>().mmt_HitLocationHistory+Vector3.up*0.5f;
            }

            GameObject Clone = Instantiate(this.gameObject, trackedPosition, Quaternion.identity);
            MeshTracker_FluidEffect CloneEffect = Clone.GetComponent<MeshTracker_FluidEffect>();
            Clone.hideFlags = HideFlags.HideInHierarchy;
            CloneEffect.enabled = true;
            CloneEffect.GetComponent<MeshTracker_Track>().enabled = true;
            Clone.transform.rotation = Location.rotation * Quaternion.Euler(0,-90,0);
            CloneEffect.StartFluidOnStart = false;
            CloneEffect.Start();
            CloneEffect.PUBLIC_SimulateFluid();
        }

        public void PUBLIC_InstantiateFluidAndSimulateFluid(Vector3 StartPosition, Quaternion StartRotation, float Speed, float Drag,float StartSize,float EndSize)
        {
            GameObject Clone = Instantiate(this.gameObject, StartPosition, StartRotation);
            MeshTracker_FluidEffect CloneEffect = Clone.GetComponent<MeshTracker_FluidEffect>();
            Clone.hideFlags = HideFlags.HideInHierarchy;
            CloneEffect.enabled = true;
            CloneEffect.GetComponent<MeshTracker_Track>().enabled = true;
            CloneEffect.FluidSpeed = Speed;
            CloneEffect.FluidDrag = Drag;
            CloneEffect.FluidStartSize = StartSize;
            CloneEffect.FluidEndSize = EndSize;
            // The settings are assigned before Start, which copies FluidSpeed into
            // priv_fluidSpeed, so the Speed passed in is the one used.
            CloneEffect.StartFluidOnStart = false;
            CloneEffect.Start();
            CloneEffect.PUBLIC_SimulateFluid();
        }
    }
}
