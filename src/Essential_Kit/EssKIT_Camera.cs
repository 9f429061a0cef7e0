/*
 * Drives a camera in one of three modes: first person, third person, or orbiting a target. Input
 * is applied to a separate helper GameObject that holds the wanted pose, and the camera then
 * copies that pose or eases toward it. Update does the orbit when TargetIsUsingRigidbody is false,
 * and FixedUpdate does it when it is true; the first- and third-person rotation in Update runs in
 * both cases. Awake can replace the orbit control key with one read from saved options, and Start
 * seeds the orbit angles from the starting rotation. In first person, the mouse wheel eases the
 * main camera's field of view through a coroutine.
 */
using UnityEngine;

namespace Essential_Kit
{
    [AddComponentMenu("Cymeza Drasalio/Essential Kit/Packs/Camera")]
    public class EssKIT_Camera : MonoBehaviour
    {
        #region Settings
        /// <summary>
        /// Update reads only MouseXAndY, and only in first person; FixedUpdate's first-person
        /// branch handles all three values.
        /// </summary>
        public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
        public RotationAxes axes = RotationAxes.MouseXAndY;
        public enum _CameraType { ThirdPerson, FirstPerson, Orbital }
        public _CameraType CameraType = _CameraType.FirstPerson;
        public bool SmoothMovement = true;
        public bool SmoothRotation = true;
        public float SmoothMovementSpeed = 3f;
        public float SmoothRotationSpeed = 4f;
        public GameObject zoomPos;
        public float ZoomMultiplier;
        Camera cam;
        /// <summary>
        /// Read in Awake as "prefsKey=keyName". Once resolved, it is the key name passed to
        /// Input.GetKey(string) for orbit control.
        /// </summary>
        public string KeyRegistryToControl = "GAME.KeyboardSettings=Mouse";
        #region Attachment
        /// <summary>
        /// Chooses where the orbit runs: FixedUpdate when true, Update when false. FixedUpdate does
        /// nothing at all while this is false.
        /// </summary>
        public bool TargetIsUsingRigidbody;
        public bool AttachMovement = true;
        public bool AttachRotation = true;
        /// <summary>
        /// Used as a world-space offset from TargetSource in the third-person follow, so it does
        /// not turn with the target. With the default, the camera sits 5 units along world +z.
        /// </summary>
        public Vector3 AttachMovementOffset = new Vector3(0, 0, 5);
        public bool ControlByKeys;
        public bool KeyToUseFromOptionsRegistry;
        public KeyCode KeyToControl;
        public Transform TargetSource;
        #endregion
        #region Free Look
        public float sensitivityX = 8f;
        public float sensitivityY = 8f;
        public float minimumX = -360f;
        public float maximumX = 360f;
        public float minimumY = -75f;
        public float maximumY = 75f;
        #endregion
        #region Orbit
        public Transform target;
        public float distance = 5.0f;
        public float xSpeed = 120.0f;
        public float ySpeed = 120.0f;
        public float yMinLimit = -20f;
        public float yMaxLimit = 80f;
        public float distanceMin = .5f;
        public float distanceMax = 15f;
        #endregion
        /// <summary>
        /// Orbit yaw (x) and pitch (y) in degrees. Start seeds them from the starting rotation, and
        /// both orbit branches accumulate mouse input into them.
        /// </summary>
        private float x = 0.0f;
        private float y = 0.0f;
        public bool IgnoreObstacles = false;
        #endregion
        private bool cave;
        /// <summary>
        /// Sets the follow speed to 10 and zeroes the x and y of AttachMovementOffset while keeping
        /// its z.
        /// </summary>
        public void SetCaveMode() { cave = true; SmoothMovementSpeed = 10; AttachMovementOffset = new Vector3(0, 0, AttachMovementOffset.z); }
        private void Awake()
        {
            // Zoom acts on the scene's main camera, which need not be the camera on this object.
            cam = Camera.main;

            if (ControlByKeys && KeyToUseFromOptionsRegistry)
            {
                // KeyRegistryToControl must hold "prefsKey=keyName" with at least one '='.
                // Without '=', IndexOf gives -1 and Substring throws here. prefsKey is the text
                // before the first '=' and keyName everything after it.
                string prefsKey = KeyRegistryToControl.Substring(0, KeyRegistryToControl.IndexOf('='));
                // For the default "GAME.KeyboardSettings=Mouse", prefsKey is 21 characters long,
                // so this is Substring(22, 5), which gives "Mouse".
                string keyName = KeyRegistryToControl.Substring(prefsKey.Length + 1, KeyRegistryToControl.Length - prefsKey.Length - 1);
                // PlayerPrefs returns an empty string for a missing key, so the configured value
                // stays in place unless saved options exist and resolve keyName to a non-empty key
                // name. That name is later passed to Input.GetKey(string).
                if (PlayerPrefs.GetString(prefsKey) != "")
                    if (EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(',')) != "")
                        KeyRegistryToControl = EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(','));
            }
        }
        /// <summary>
        /// Copying yaw and pitch from the current rotation starts the orbit at the pose already set
        /// in the scene. 60 is the widest zoom, the same value ResetZoom uses.
        /// </summary>
        void Start() { var angles = transform.eulerAngles; x = angles.y; y = angles.x; camZoom = 60; }

        /// <summary>
        /// Accumulated pitch, clamped to minimumY..maximumY. Update's third-person branch adds
        /// -Mouse Y to it, while FixedUpdate's first-person branch adds +Mouse Y.
        /// </summary>
        private    float rotationY = 0f;
        /// <summary>
        /// Separate scene-root object that holds the wanted pose. The camera eases toward its
        /// rotation, and in orbit mode toward its position too.
        /// </summary>
        GameObject RotationHelper;
        float camZoom; bool zooming;
        /// <summary>
        /// A wheel step moves the target FOV by 5 within 25..60. For example, 60 + 5 stays at 60
        /// after the clamp, and 30 - 5 gives 25. A coroutine starts only if none is running; a
        /// running one reads camZoom on every pass, so it picks up the new target.
        /// </summary>
        void ZoomCam(bool add)
        {
            if (add) camZoom += 5; else { camZoom -= 5; }
            camZoom = Mathf.Clamp(camZoom, 25, 60);
            if (!zooming) { StartCoroutine(zoomCam()); }
        }
        System.Collections.IEnumerator zoomCam()
        {
            zooming = true;
            float currentZoom = cam.fieldOfView;
            float lapsedTime = 0;
            // The first pass makes no change because lapsedTime is 0. Once lapsedTime reaches 2, t
            // clamps to 1, so currentZoom equals camZoom exactly and the loop ends after about two
            // seconds.
            while (currentZoom != camZoom)
            {
                currentZoom = Mathf.Lerp(currentZoom, camZoom, lapsedTime / 2);
                lapsedTime += Time.deltaTime;
                cam.fieldOfView = currentZoom;
                // Places the zoomPos UI element from the target zoom. camZoom 60 gives y = 1 - 240
                // + 120 = -119, and camZoom 25 gives y = 21.
                zoomPos.GetComponent<RectTransform>().localPosition = new Vector3(-zoomPos.GetComponent<RectTransform>().sizeDelta.x / 2, 1 - camZoom * 4 + 120, 0);
                yield return null;
            }
            zooming = false;
        }
        public void ResetZoom() { camZoom = 60; if (!zooming) { StartCoroutine(zoomCam()); } }
        /// <summary>
        /// Clears the helper's rotation. The first-person camera then eases back to identity
        /// through the Lerp in Update.
        /// </summary>
        public void RESET() { if (RotationHelper) { RotationHelper.transform.localRotation = Quaternion.identity; } }
        // The helper sits at the scene root, so it goes with the camera.
        private void OnDestroy() { if (RotationHelper) Destroy(RotationHelper); }
        void Update()
        {
            // Created lazily on the first Update. FixedUpdate has the same check because it may
            // run before any Update.
            if (!RotationHelper) RotationHelper = new GameObject(this.name + "_RotHelper");

            if (CameraType == _CameraType.FirstPerson)
            {
                // The Lerp fraction is SmoothRotationSpeed × deltaTime. At 4 and 60 fps that is
                // about 0.067 of the remaining angle per frame, so the camera keeps easing even
                // when no button is held.
                if (RotationHelper) { transform.localRotation = Quaternion.Lerp(transform.localRotation, RotationHelper.transform.localRotation, SmoothRotationSpeed * Time.deltaTime); }

                // Scrolling down widens the FOV (zooms out), and scrolling up narrows it.
                if (Input.GetAxis("Mouse ScrollWheel") < 0) { ZoomCam(true); }
                else if (Input.GetAxis("Mouse ScrollWheel") > 0) { ZoomCam(false); }

                // Without the right mouse button, Update ends here. Smoothing and zoom above it
                // have already run.
                if (!Input.GetMouseButton(1)) return;

                // Pitch and yaw are applied in world space, so rolls do not build up from the yaw
                // axis.
                if (axes == RotationAxes.MouseXAndY) { RotationHelper.transform.Rotate(new Vector3(-Input.GetAxis("Mouse Y") * sensitivityY, Input.GetAxis("Mouse X") * sensitivityX, 0f), Space.World); }
            }

            if (CameraType == _CameraType.ThirdPerson)
            {
                // localEulerAngles.y is reported in 0..360, so the ±360 clamp below seldom limits
                // this value.
                float rotationX = RotationHelper.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

                rotationY += -Input.GetAxis("Mouse Y") * sensitivityY;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
                rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);

                RotationHelper.transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, RotationHelper.transform.localRotation, SmoothRotationSpeed * Time.deltaTime);
            }

            // A rigidbody target is orbited in FixedUpdate alone.
            if (CameraType == _CameraType.Orbital && !TargetIsUsingRigidbody)
            {
                if (!target) { Debug.Log("Essential Kit - Camera: no target source"); return; }
                if (!RotationHelper) RotationHelper = new GameObject(this.name + "_RotHelper");

                // With ControlByKeys on, mouse turning applies only while the configured key is
                // held. Without it, the mouse always turns the orbit.
                bool turnByMouse = true;
                if (ControlByKeys)
                {
                    if (KeyToUseFromOptionsRegistry)
                    {
                        if (Input.GetKey(KeyRegistryToControl))
                        {
                            turnByMouse = true;
                        }
                        else turnByMouse = false;
                    }
                    else
                    {
                        if (Input.GetKey(KeyToControl))
                        {
                            turnByMouse = true;
                        }
                        else turnByMouse = false;
                    }
                }

                if (turnByMouse)
                {
                    // Yaw scales with distance. Mouse X of 1 with xSpeed 120 at distance 5 gives 1
                    // × 120 × 5 × 0.02 = 12°, while pitch with Mouse Y of 1 gives 2.4°.
                    x += Input.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
                    y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
                }

                // Only the pitch is clamped; yaw keeps accumulating without bound.
                y = ClampAngle(y, yMinLimit, yMaxLimit);

                Quaternion rotation = Quaternion.Euler(y, x, 0);

                // A wheel step of 0.1 pulls the camera in by 0.5 units, within
                // distanceMin..distanceMax.
                distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

                RaycastHit hit;
                // Tests the line from the target to where the helper stood last frame. A hit
                // replaces the distance after the clamp, so it can fall below distanceMin.
                if (!IgnoreObstacles)
                    if (Physics.Linecast(target.position, RotationHelper.transform.position, out hit))
                    {
                        distance = hit.distance;
                    }

                Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
                // Rotating (0, 0, -distance) and adding the target position puts the helper
                // distance units behind the target along the orbit direction.
                Vector3 position = rotation * negDistance + target.position;

                RotationHelper.transform.rotation = rotation;
                RotationHelper.transform.position = position;
                // Each frame moves a fraction SmoothMovementSpeed × deltaTime of the way. At 3 and
                // 60 fps that is about 0.05.
                if (!SmoothMovement) transform.position = RotationHelper.transform.position; else { transform.position = Vector3.Slerp(transform.position, RotationHelper.transform.position, SmoothMovementSpeed * Time.deltaTime); }
                if (!SmoothRotation) { transform.rotation = RotationHelper.transform.rotation; } else { transform.rotation = Quaternion.Lerp(transform.rotation, RotationHelper.transform.rotation, SmoothRotationSpeed * Time.deltaTime); }
            }
        }

        private void FixedUpdate()
        {
            // With TargetIsUsingRigidbody set, this method and Update both turn a first- or
            // third-person camera. Update has no ThirdPerson follow and skips the orbit, so
            // following or orbiting a target only happens here.
            if (!TargetIsUsingRigidbody) return;
            if (CameraType == _CameraType.FirstPerson)
            {
                if (!RotationHelper) RotationHelper = new GameObject(this.name + "_RotHelper");

                if (axes == RotationAxes.MouseXAndY)
                {
                    // Yaw builds on the helper's current angle, while pitch comes from the shared
                    // rotationY accumulator.
                    float rotationX = RotationHelper.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;

                    rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
                    rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

                    RotationHelper.transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
                    if (!SmoothRotation) { transform.localRotation = RotationHelper.transform.localRotation; } else { transform.localRotation = Quaternion.Lerp(transform.localRotation, RotationHelper.transform.localRotation, SmoothRotationSpeed * Time.deltaTime); }
                }
                else if (axes == RotationAxes.MouseX)
                {
                    // Yaw only: the helper turns around its local up axis, and its pitch is left
                    // alone.
                    RotationHelper.transform.Rotate(0f, Input.GetAxis("Mouse X") * sensitivityX, 0f);
                    if (!SmoothRotation) { transform.localRotation = RotationHelper.transform.localRotation; } else { transform.localRotation = Quaternion.Lerp(transform.localRotation, RotationHelper.transform.localRotation, SmoothRotationSpeed * Time.deltaTime); }
                }
                else
                {
                    rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
                    rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

                    // Pitch only: the helper's current yaw is kept.
                    RotationHelper.transform.localEulerAngles = new Vector3(-rotationY, RotationHelper.transform.localEulerAngles.y, 0);
                    if (!SmoothRotation) { transform.localRotation = RotationHelper.transform.localRotation; } else { transform.localRotation = Quaternion.Lerp(transform.localRotation, RotationHelper.transform.localRotation, SmoothRotationSpeed * Time.deltaTime); }
                }
            }
            if (CameraType == _CameraType.ThirdPerson)
            {
                // The third-person follow needs TargetSource; without it, the method logs and
                // stops for this step.
                if (!TargetSource) { Debug.Log("Essential Kit - Camera: no target source"); return; }
                if (AttachMovement)
                {
                    // The camera tracks the target's position plus the world-space offset, either
                    // snapping to it or easing by SmoothMovementSpeed × deltaTime.
                    if (!SmoothMovement) { transform.position = TargetSource.position + AttachMovementOffset; } else { transform.position = Vector3.Slerp(transform.position, TargetSource.position + AttachMovementOffset, SmoothMovementSpeed * Time.deltaTime); }
                }
                if (AttachRotation)
                {
                    // The camera copies the target's full rotation, so the offset above does not
                    // turn with it.
                    if (!SmoothRotation) { transform.rotation = TargetSource.rotation; } else { transform.rotation = Quaternion.Lerp(transform.rotation, TargetSource.rotation, SmoothRotationSpeed * Time.deltaTime); }
                }
            }
            if (CameraType == _CameraType.Orbital)
            {
                if (!target) { Debug.Log("Essential Kit - Camera: no target source"); return; }
                if (!RotationHelper) RotationHelper = new GameObject(this.name + "_RotHelper");

                bool turnByMouse = true;
                if (ControlByKeys)
                {
                    if (KeyToUseFromOptionsRegistry)
                    {
                        if (Input.GetKey(KeyRegistryToControl))
                        {
                            turnByMouse = true;
                        }
                        else turnByMouse = false;
                    }
                    else
                    {
                        if (Input.GetKey(KeyToControl))
                        {
                            turnByMouse = true;
                        }
                        else turnByMouse = false;
                    }
                }

                if (turnByMouse)
                {
                    x += Input.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
                    y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
                }

                y = ClampAngle(y, yMinLimit, yMaxLimit);

                Quaternion rotation = Quaternion.Euler(y, x, 0);

                distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

                RaycastHit hit;
                if (!IgnoreObstacles)
                    if (Physics.Linecast(target.position, RotationHelper.transform.position, out hit))
                    {
                        distance = hit.distance;
                    }

                Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
                Vector3 position = rotation * negDistance + target.position;

                RotationHelper.transform.rotation = rotation;
                RotationHelper.transform.position = position;
                if (!SmoothMovement) transform.position = RotationHelper.transform.position; else { transform.position = Vector3.Slerp(transform.position, RotationHelper.transform.position, SmoothMovementSpeed * Time.deltaTime); }
                if (!SmoothRotation) { transform.rotation = RotationHelper.transform.rotation; } else { transform.rotation = Quaternion.Lerp(transform.rotation, RotationHelper.transform.rotation, SmoothRotationSpeed * Time.deltaTime); }
            }
        }

        #region Math
        /// <summary>
        /// Wraps a value below -360 or above 360 by a single turn, then clamps it. For example,
        /// with the limits -20..80, -380 becomes -20 and then stays -20, and 100 becomes 80.
        /// </summary>
        static float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360F)
                angle += 360F;
            if (angle > 360F)
                angle -= 360F;
            return Mathf.Clamp(angle, min, max);
        }
        #endregion
    }
}
