/*
 * Keeps a transform within limits set relative to its state at Start. Each frame it clamps world
 * position to a cube around the starting position, local scale to a band around the starting
 * scale, and local Euler angles to the range from zero to a per-axis limit. Each limit runs only
 * while its flag is set.
 */
using UnityEngine;

namespace Essential_Kit
{
	[AddComponentMenu("Example Creator/Essential Kit/Packs/Limits")]
	public class EssKIT_Limits : MonoBehaviour
	{
		[Header("-- Basic Setup --")]
		public bool Limits_Position = true;
		public bool Limits_Rotation;
		public bool Limits_Scale;

		//Position
		public float POS_LIMITS_MaxPositionRadius = 2f;
		//Rotation
		public Vector3 ROT_LIMITS_RotationLimits = new Vector3(360f, 360f, 360f);
		//Scale
		public float SCA_LIMITS_MaxScaleRadius = 1f;

		//Starting Properties
		Vector3 StartingPosition, StartingScale;

		#region Editor Specials
		private void OnDrawGizmosSelected()
		{
			if (Limits_Position)
			{
				// Before play, StartingPosition has not been captured yet, so the cube is drawn
				// around the current position.
				if (Application.isPlaying)
					Gizmos.DrawWireCube(StartingPosition, Vector3.one * (POS_LIMITS_MaxPositionRadius * 2));
				else
					Gizmos.DrawWireCube(transform.position, Vector3.one * (POS_LIMITS_MaxPositionRadius * 2));
			}

			if (Limits_Scale)
				Gizmos.DrawWireSphere(transform.position, SCA_LIMITS_MaxScaleRadius * 2);
		}
		#endregion

		//Starting Properties Initialization
		void Start()
		{
			// Start values are captured only if the flag is set at Start; otherwise they keep the
			// default zero vector.
			if (Limits_Position)
				StartingPosition = transform.position;

			if (Limits_Scale)
				StartingScale = transform.localScale;
		}

		void Update()
		{
			// POSITION
			if (Limits_Position)
			{
				Vector3 newPos = transform.position;

				// Each axis is clamped separately, so the allowed region is a cube. For example,
				// with a radius of 2 and a starting x of 5, an x of 8 becomes 7.
				newPos.x = Mathf.Clamp(newPos.x,StartingPosition.x - POS_LIMITS_MaxPositionRadius, 
					StartingPosition.x + POS_LIMITS_MaxPositionRadius);
				newPos.y = Mathf.Clamp(newPos.y, StartingPosition.y - POS_LIMITS_MaxPositionRadius,
					StartingPosition.y + POS_LIMITS_MaxPositionRadius);
				newPos.z = Mathf.Clamp(newPos.z, StartingPosition.z - POS_LIMITS_MaxPositionRadius,
					StartingPosition.z + POS_LIMITS_MaxPositionRadius);

				transform.position = newPos;
			}

			// SCALE
			if (Limits_Scale)
			{
				Vector3 newScale = transform.localScale;

				// With a starting scale of 1 and a radius of 1, each axis is held within 0 to 2.
				newScale.x = Mathf.Clamp(newScale.x, StartingScale.x - SCA_LIMITS_MaxScaleRadius,
					StartingScale.x + SCA_LIMITS_MaxScaleRadius);
				newScale.y = Mathf.Clamp(newScale.y, StartingScale.y - SCA_LIMITS_MaxScaleRadius,
					StartingScale.y + SCA_LIMITS_MaxScaleRadius);
				newScale.z = Mathf.Clamp(newScale.z, StartingScale.z - SCA_LIMITS_MaxScaleRadius,
					StartingScale.z + SCA_LIMITS_MaxScaleRadius);

				transform.localScale = newScale;
			}

			// ROTATION
			if (Limits_Rotation)
			{
				Vector3 newRot = transform.localEulerAngles;

				// localEulerAngles returns angles from 0 to 360. A limit of 360 therefore leaves
				// an axis free. With a limit of 90, a tilt of -10 reads as 350 and is clamped to
				// 90.
				newRot.x = Mathf.Clamp(newRot.x, 0, ROT_LIMITS_RotationLimits.x);
				newRot.y = Mathf.Clamp(newRot.y, 0, ROT_LIMITS_RotationLimits.y);
				newRot.z = Mathf.Clamp(newRot.z, 0, ROT_LIMITS_RotationLimits.z);

				transform.localRotation = Quaternion.Euler(newRot);
			}
		}
	}
}
