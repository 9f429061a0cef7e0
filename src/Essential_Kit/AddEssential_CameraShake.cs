/*
 * Jitters the object's local rotation around its Start pose, easing each frame toward a random
 * nearby target and picking a new one once that target is reached. It runs while CameraShake_Shake
 * is true, either endlessly or, with looping off, until a timer that PUBLIC_ShakeCamera resets
 * passes duration.
 */
using UnityEngine;

namespace Essential_Kit
{
    [AddComponentMenu("Cymeza Drasalio/Essential Kit/Additional Scripts/Camera Shake")]
    public class AddEssential_CameraShake : MonoBehaviour
    {
        [Space]
        public float CameraShake_Amount = 0.25f;
        public float CameraShake_Rate = 2f;
        public bool CameraShake_Loop = true;

        [Space]
        public bool CameraShake_ShakeAtStart;

        [Space]
        public bool CameraShake_Shake;

        private Quaternion shakerot;
        private Quaternion startrot;

        private float duration;
        private float currentTimeDur;

        void Start()
        {
            shakerot = transform.localRotation;
            startrot = transform.localRotation;
            CameraShake_Shake = CameraShake_ShakeAtStart;
            duration = 2f;
        }

        void Update()
        {
            if (CameraShake_Shake)
            {
                // This is also true on the first shaking frame, since shakerot starts out equal to
                // the current rotation.
                if (transform.localRotation == shakerot)
                {
                    shakerot = startrot;
                    // The target is built from startrot, so targets never drift, and each Euler
                    // angle stays within plus or minus CameraShake_Amount degrees.
                    shakerot *= Quaternion.Euler(Random.insideUnitSphere * CameraShake_Amount);
                }

                // At rate 2 and 60 fps, t is about 0.033, which closes roughly 3% of the remaining
                // gap each frame.
                transform.localRotation = Quaternion.Lerp(transform.localRotation, shakerot, CameraShake_Rate * Time.deltaTime);
                if (!CameraShake_Loop)
                {
                    currentTimeDur += Time.deltaTime;

                    if(currentTimeDur >= duration)
                    {
                        CameraShake_Shake = false;
                    }
                }
            }
        }

        public void PUBLIC_ShakeCamera(float Duration)
        {
            CameraShake_Shake = true;
            duration = Duration;
            currentTimeDur = 0f;
        }
    }
}
