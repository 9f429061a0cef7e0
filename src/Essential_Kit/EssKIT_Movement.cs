/*
 * Moves and turns an object each frame from keyboard or mouse input, using the mode chosen by
 * MovementType. Awake fills SourceTarget and takes the CharacterController or Rigidbody that the
 * mode needs, or disables the component if it is missing. When options-registry input is on, Awake
 * also copies the "path=key" strings into Store fields and calls Action__RefreshControls, which
 * replaces them with key names read from PlayerPrefs. Update runs transform, character-controller
 * or cursor movement and then rotation, while FixedUpdate runs the rigidbody mode; all key-driven
 * modes share CreateMovementDirection. MoveDirection persists between frames and carries the
 * character's vertical speed, and RefreshEvent invokes UnityEvents only when the event id differs
 * from the last one it dispatched.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Essential_Kit
{
    [AddComponentMenu("Sample Studio/Essential Kit/Packs/Movement")]
	public class EssKIT_Movement : MonoBehaviour
    {
		//Object
		public GameObject SourceTarget;
		/// <summary>
		/// Selects the branch in Update or FixedUpdate; None moves nothing, but the rotation part
		/// of Update still runs.
		/// </summary>
		public _MovementType MovementType;
		/// <summary>
		/// World uses the key vector as it is. Self turns it by SourceTarget's rotation and Object
		/// by MoveToDirectionObject's, so a forward key follows that object's facing.
		/// </summary>
		public _MoveToDirection MoveToDirection;
		/// <summary>
		/// Read only when MoveToDirection is Object, and it must then be assigned, because its
		/// TransformDirection is called every frame.
		/// </summary>
		public Transform MoveToDirectionObject;
		//2D
		public bool Dimension2D; 
		public _LockDimension LockDimension;
		//Character Controller
		public bool FreeMovement;
		public _CharacterController Character_Controller;
		//Rigidbody Controller
		public _Rigidbody Rigidbody_Controller;	
		//Cursor Movement
		public float CUR_MovementSpeed = 12f;
		/// <summary>
		/// Distance in front of the camera at which the cursor's screen point is turned into a
		/// world position.
		/// </summary>
		public float CUR_Depth = 5f;
		//Rotation Manager
		public _RotationManager RotationManager;
		//Input Keyboard
		public _InputKeyboard InputKeyboard;
        //Events
        public bool EnableEvents = true;
        /// <summary>
        /// Holds the four UnityEvents that RefreshEvent invokes.
        /// </summary>
        public _Events EventsSystems;
        //Move Direction
        Vector3 MoveDirection;
        /// <summary>
        /// Set by CreateMovementDirection and true only while left or right input is held; forward,
        /// back, jump and down leave it false.
        /// </summary>
        public bool Moving;
        /// <summary>
        /// True while the character is off the ground with downward speed, so the falling event
        /// fires once per fall.
        /// </summary>
        bool Falling;
        //Prev and current indexes
        int previousEvent = 10;
        /// <summary>
        /// Starts at 5, with previousEvent at 10; both are outside ids 0 to 3, so the first
        /// RefreshEvent call always counts as a change.
        /// </summary>
        int currentEvent = 5;
		
		#region Classes

		/// <summary>
		/// Settings for the CharacterController mode; CHAR_Speed is also the speed of the
		/// DefaultTransform mode.
		/// </summary>
		[System.Serializable]
		public class _CharacterController
		{
			/// <summary>
			/// Filled by Awake from SourceTarget, which overwrites any value set in the inspector.
			/// </summary>
			public CharacterController CHAR_Controller;
			public float CHAR_Speed = 5f;
			/// <summary>
			/// Units per second taken off the vertical speed each second; for example, 20 removes
			/// 0.4 per 0.02 s frame.
			/// </summary>
			public float CHAR_Gravity = 20f;
			public bool CHAR_EnableJump = true;
			/// <summary>
			/// Upward speed set on the frame a jump starts, which gravity then reduces.
			/// </summary>
			public float CHAR_JumpForce = 8f;
		}
		/// <summary>
		/// Settings for the RigidbodyController mode, applied in FixedUpdate.
		/// </summary>
		[System.Serializable]
		public class _Rigidbody
		{
			/// <summary>
			/// Filled by Awake from SourceTarget.
			/// </summary>
			public Rigidbody RIG_Controller;
			public bool RIG_AlwaysJump;
			public float RIG_Speed = 5f;
			public _RIG_ForceMode RIG_ForceMode = _RIG_ForceMode.Fluent;
			/// <summary>
			/// Fluent moves the transform directly by speed per second. Acceleration and Impulse
			/// pass the scaled vector to AddForce with that ForceMode on every physics step.
			/// </summary>
			public enum _RIG_ForceMode { Acceleration, Impulse, Fluent };  
			public bool RIG_EnableJump = true;
			/// <summary>
			/// Multiplied by the argument of JumpOn to give the upward force.
			/// </summary>
			public float RIG_JumpForce = 3f;
		}
		/// <summary>
		/// Settings for turning the object toward a target, toward the cursor, or by keys.
		/// </summary>
		[System.Serializable]
		public class _RotationManager
		{
			public enum _RotationType { Disabled, TargetObject, Keys };
			public enum _AllowedDirections { UpDown, LeftRight };
			/// <summary>
			/// Used only by the Target branch of target rotation, where each set flag keeps the
			/// object's current Euler angle on that axis.
			/// </summary>
			public bool IgnoreAxis_X;
			public bool IgnoreAxis_Y;
			public bool IgnoreAxis_Z;
			public _RotationType RotationType;
			/// <summary>
			/// Turns the object around Z toward the mouse on screen instead of toward Target.
			/// </summary>
			public bool UseCursorAsTarget;
			public Transform Target;
			/// <summary>
			/// With a Target, adds 180 degrees of yaw. With the cursor, flips the Y and Z scale as
			/// the cursor crosses the object horizontally.
			/// </summary>
			public bool Reversed;
			/// <summary>
			/// When set, target rotation runs only while the rotate key is held.
			/// </summary>
			public bool RotateAfterKeyClick;
			public KeyCode KeyToRotate = KeyCode.Mouse0;
			public bool KeyFromOptionsRegistry;
			/// <summary>
			/// "path=key" string: the text before '=' is the PlayerPrefs key and the text after it
			/// is the name looked up there. After a successful refresh, this field holds only the
			/// resolved key name, which Input.GetKey uses.
			/// </summary>
			public string KeyToRotateFromOptionsRegistry = "GAME.KeyboardSettings=MouseHold";
			/// <summary>
			/// Copy made in Awake, so the refresh can parse the original string again after it has
			/// overwritten the field above.
			/// </summary>
			public string KeyToRotateFromOptionsRegistryStore;
			/// <summary>
			/// Lerp factor per second for target rotation, and degrees per second for key rotation
			/// when RotateImmediately is off.
			/// </summary>
			public float RotationSpeed = 8f;
			/// <summary>
			/// Flips the object's scale on a key press instead of rotating it gradually.
			/// </summary>
			public bool RotateImmediately = true;
			/// <summary>
			/// Object flipped when RotateImmediately is on; if left empty, the first key-rotation
			/// frame fills it with SourceTarget.
			/// </summary>
			public Transform RotateSpecificObject;
			/// <summary>
			/// LeftRight turns around Y and flips X scale; UpDown turns around X and flips Y scale.
			/// In both, RightKey and LeftKey give the two directions.
			/// </summary>
			public _AllowedDirections AllowedDirections = _AllowedDirections.LeftRight;
			public KeyCode RightKey = KeyCode.D;
			public KeyCode LeftKey = KeyCode.A;
			/// <summary>
			/// Same "path=key" format as KeyToRotateFromOptionsRegistry, resolved by
			/// Action__RefreshControls in Keys mode.
			/// </summary>
			public string RightKeyCustom = "GAME.KeyboardSettings=Right";
			public string LeftKeyCustom = "GAME.KeyboardSettings=Left";
			/// <summary>
			/// Originals kept by Awake, so the refresh can parse them again.
			/// </summary>
			public string RightKeyCustomStore;
			public string LeftKeyCustomStore;
		}
		/// <summary>
		/// Movement bindings, given either as fixed KeyCodes or as "path=key" strings resolved from
		/// PlayerPrefs.
		/// </summary>
		[System.Serializable]
		public class _InputKeyboard
        {
			/// <summary>
			/// Switches CreateMovementDirection to the string keys, of which only RightCustom,
			/// LeftCustom and JumpCustom are read.
			/// </summary>
			public bool LoadInputFromOptionsRegistry;
			public KeyCode Forward = KeyCode.W;
			public KeyCode Right = KeyCode.D;
			public KeyCode Back = KeyCode.S;
			public KeyCode Left = KeyCode.A;
			public KeyCode Jump = KeyCode.Space;
			public KeyCode Down = KeyCode.C;
			/// <summary>
			/// The refresh replaces RightCustom, LeftCustom and JumpCustom with the names it
			/// resolves; the other three entries are left as they are.
			/// </summary>
			public string ForwardCustom = "GAME.KeyboardSettings=Forward";
			public string RightCustom = "GAME.KeyboardSettings=Right";
			public string BackCustom = "GAME.KeyboardSettings=Back";
			public string LeftCustom = "GAME.KeyboardSettings=Left";
			public string JumpCustom = "GAME.KeyboardSettings=Jump";
			public string DownCustom = "GAME.KeyboardSettings=Down";
			/// <summary>
			/// Filled in Awake before the refresh, which parses these copies rather than the Custom
			/// fields.
			/// </summary>
			public string ForwardCustomStore;
			public string RightCustomStore;
			public string BackCustomStore;
			public string LeftCustomStore;
			public string JumpCustomStore;
			public string DownKeyCustomStore;
		}
		/// <summary>
		/// RefreshEvent invokes these by id: 0 idle, 1 moving, 2 jump, 3 falling.
		/// </summary>
		[System.Serializable]
		public class _Events
        {
			public UnityEvent Event_OnStartMoving;
			public UnityEvent Event_OnStartIdle;
            public UnityEvent Event_OnJump;
            public UnityEvent Event_OnStartFalling;
        }
        /// <summary>
        /// Axis zeroed when Dimension2D is on.
        /// </summary>
        public enum _LockDimension { X , Z };
		public enum _MovementType { None, DefaultTransform, CharacterController, RigidbodyController, FollowCursor };
		public enum _MoveToDirection { World, Self, Object };

        #endregion

        #region Executes
        /// <summary>
        /// Must run before the first Update, because the movement branches need the controller
        /// reference and the resolved key names. A missing required component logs an error and
        /// disables the component before any key strings are stored.
        /// </summary>
        void Awake()
		{
            //Auto source
			if(SourceTarget == null)
            {
				SourceTarget = this.gameObject;
			}
			//Rigidbody Controller
			if (MovementType == _MovementType.RigidbodyController)
            {
                if (!SourceTarget.GetComponent<Rigidbody>())
                {
					Debug.LogError("Essential Kit - Movement: rigidbody is required for RigidbodyController movevement type");
					this.enabled = false;
					return;
				}
				else
                {
					Rigidbody_Controller.RIG_Controller = SourceTarget.GetComponent<Rigidbody>();
                }
			}
            //Character Controller
            else if (MovementType == _MovementType.CharacterController) 
            {
				if (!SourceTarget.GetComponent<CharacterController>())
				{
					Debug.LogError("Essential Kit - Movement: character controller is required for CharacterController movevement type");
					this.enabled = false;
					return;
				}
				else
				{
					Character_Controller.CHAR_Controller = SourceTarget.GetComponent<CharacterController>();
				}
			}

			// Rotation paths are copied unconditionally; the movement paths below are copied only
			// when one of the registry flags is set.
			RotationManager.RightKeyCustomStore = RotationManager.RightKeyCustom;
			RotationManager.LeftKeyCustomStore = RotationManager.LeftKeyCustom;
			RotationManager.KeyToRotateFromOptionsRegistryStore = RotationManager.KeyToRotateFromOptionsRegistry;
			//Load inputs from registry
			if (InputKeyboard.LoadInputFromOptionsRegistry)
			{
				InputKeyboard.ForwardCustomStore = InputKeyboard.ForwardCustom;
				InputKeyboard.RightCustomStore = InputKeyboard.RightCustom;
				InputKeyboard.BackCustomStore = InputKeyboard.BackCustom;
				InputKeyboard.LeftCustomStore = InputKeyboard.LeftCustom;
				InputKeyboard.JumpCustomStore = InputKeyboard.JumpCustom;
				InputKeyboard.DownKeyCustomStore = InputKeyboard.DownCustom;
				Action__RefreshControls();
			}
            else
            {
				if (RotationManager.KeyFromOptionsRegistry)
				{
					// Movement copies are filled here too, because the refresh parses the movement
					// entries first. A null copy would throw there, and the catch would end the
					// refresh before it reaches the rotation keys.
					InputKeyboard.ForwardCustomStore = InputKeyboard.ForwardCustom;
					InputKeyboard.RightCustomStore = InputKeyboard.RightCustom;
					InputKeyboard.BackCustomStore = InputKeyboard.BackCustom;
					InputKeyboard.LeftCustomStore = InputKeyboard.LeftCustom;
					InputKeyboard.JumpCustomStore = InputKeyboard.JumpCustom;
					InputKeyboard.DownKeyCustomStore = InputKeyboard.DownCustom;
					Action__RefreshControls();
				}
			}
		}

		//Action - refresh controls
		public void Action__RefreshControls()
        {
			// Each entry is split at its first '=': "GAME.KeyboardSettings=Right" gives the
			// PlayerPrefs key "GAME.KeyboardSettings" and the name "Right". The stored pref is
			// split on commas and passed with the name to EssKIT_Options.Action__OPTIONS_GetKey. A
			// non-empty result replaces the Custom field; an empty or missing pref, or an empty
			// result, keeps the current value.
			try
			{
				//Get custom input used for movement
				string prefsKey = InputKeyboard.RightCustomStore.Substring(0, InputKeyboard.RightCustomStore.IndexOf('='));
				// Takes the rest of the string after '='. A string with no '=' makes the first
				// Substring throw, and the catch below then ends the whole refresh, leaving all
				// later entries unchanged.
				string keyName = InputKeyboard.RightCustomStore.Substring(prefsKey.Length + 1, InputKeyboard.RightCustomStore.Length - prefsKey.Length - 1);
				if (PlayerPrefs.GetString(prefsKey) != "")
				{
					if (EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(',')) != "")
					{
						InputKeyboard.RightCustom = EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(','));
					}
				}
				string prefsKey2 = InputKeyboard.LeftCustomStore.Substring(0, InputKeyboard.LeftCustomStore.IndexOf('='));
				string keyName2 = InputKeyboard.LeftCustomStore.Substring(prefsKey2.Length + 1, InputKeyboard.LeftCustomStore.Length - prefsKey2.Length - 1);
				if (PlayerPrefs.GetString(prefsKey2) != "")
				{
					if (EssKIT_Options.Action__OPTIONS_GetKey(keyName2, PlayerPrefs.GetString(prefsKey2).Split(',')) != "")
					{
						InputKeyboard.LeftCustom = EssKIT_Options.Action__OPTIONS_GetKey(keyName2, PlayerPrefs.GetString(prefsKey2).Split(','));
					}
				}
				string prefsKey3 = InputKeyboard.JumpCustomStore.Substring(0, InputKeyboard.JumpCustomStore.IndexOf('='));
				string keyName3 = InputKeyboard.JumpCustomStore.Substring(prefsKey3.Length + 1, InputKeyboard.JumpCustomStore.Length - prefsKey3.Length - 1);
				if (PlayerPrefs.GetString(prefsKey3) != "")
				{
					if (EssKIT_Options.Action__OPTIONS_GetKey(keyName3, PlayerPrefs.GetString(prefsKey3).Split(',')) != "")
					{
						InputKeyboard.JumpCustom = EssKIT_Options.Action__OPTIONS_GetKey(keyName3, PlayerPrefs.GetString(prefsKey3).Split(','));
					}
				}

				//Rotation custom
				if (RotationManager.RotationType == _RotationManager._RotationType.Keys)
                {
					// Rotation keys are resolved only in Keys mode with the rotation registry flag
					// on.
					if (RotationManager.KeyFromOptionsRegistry)
					{
						// As for movement, the paths are read from the Store copies, since the
						// refresh overwrites the Custom fields with plain key names.
						string prefsKey4 = RotationManager.RightKeyCustomStore.Substring(0, RotationManager.RightKeyCustomStore.IndexOf('='));
						string keyName4 = RotationManager.RightKeyCustomStore.Substring(prefsKey4.Length + 1, RotationManager.RightKeyCustomStore.Length - prefsKey4.Length - 1);
						if (PlayerPrefs.GetString(prefsKey4) != "")
						{
							if (EssKIT_Options.Action__OPTIONS_GetKey(keyName4, PlayerPrefs.GetString(prefsKey4).Split(',')) != "")
							{
								RotationManager.RightKeyCustom = EssKIT_Options.Action__OPTIONS_GetKey(keyName4, PlayerPrefs.GetString(prefsKey4).Split(','));
							}
						}
						string prefsKey5 = RotationManager.LeftKeyCustomStore.Substring(0, RotationManager.LeftKeyCustomStore.IndexOf('='));
						string keyName5 = RotationManager.LeftKeyCustomStore.Substring(prefsKey5.Length + 1, RotationManager.LeftKeyCustomStore.Length - prefsKey5.Length - 1);
						if (PlayerPrefs.GetString(prefsKey5) != "")
						{
							if (EssKIT_Options.Action__OPTIONS_GetKey(keyName5, PlayerPrefs.GetString(prefsKey5).Split(',')) != "")
							{
								RotationManager.LeftKeyCustom = EssKIT_Options.Action__OPTIONS_GetKey(keyName5, PlayerPrefs.GetString(prefsKey5).Split(','));
							}
						}
					}
				}
				else if (RotationManager.RotationType == _RotationManager._RotationType.TargetObject && RotationManager.KeyFromOptionsRegistry)
				{
					// TargetObject mode resolves only the hold-to-rotate key.
					string prefsKey6 = RotationManager.KeyToRotateFromOptionsRegistryStore.Substring(0, RotationManager.KeyToRotateFromOptionsRegistryStore.IndexOf('='));
					string keyName6 = RotationManager.KeyToRotateFromOptionsRegistryStore.Substring(prefsKey6.Length + 1, RotationManager.KeyToRotateFromOptionsRegistryStore.Length - prefsKey6.Length - 1);
					if (PlayerPrefs.GetString(prefsKey6) != "")
					{
						if (EssKIT_Options.Action__OPTIONS_GetKey(keyName6, PlayerPrefs.GetString(prefsKey6).Split(',')) != "")
						{
							RotationManager.KeyToRotateFromOptionsRegistry = EssKIT_Options.Action__OPTIONS_GetKey(keyName6, PlayerPrefs.GetString(prefsKey6).Split(','));
						}
					}
				}
			}
			catch
            {
				//ignore
			}
				
		}

		//Action - set null parent while playing
		public void SetNullParent()
        {
			// Detaches this component's own transform, not SourceTarget, to the scene root; the
			// parent setter keeps its world position.
			this.transform.parent = null;
        }

		/// <summary>
		/// Runs the movement branch for the current mode and then rotation; the rigidbody mode is
		/// handled in FixedUpdate instead. Any return in the rotation part skips only the rest of
		/// rotation, because rotation comes last.
		/// </summary>
		void Update()
		{
			//1) Character Controller -- PREFERRED
			if (MovementType == _MovementType.CharacterController)
            {
                // Returning here also skips the rotation below.
                if (!Character_Controller.CHAR_Controller) { return; }
                // Without FreeMovement, MoveDirection.y keeps the vertical speed from the last frame and the
                // input moves the controller only sideways.
                float VerticalSpeed = MoveDirection.y;
                MoveDirection = CreateMovementDirection();
                // Jump comes from the Y value of +1 that the jump key sets. With keyboard input,
                // Jump checked after Down wins. With registry input and FreeMovement off, Y is
                // never set, so Jump stays false.
                bool Jump = MoveDirection.y > 0;
                if (!FreeMovement) MoveDirection.y = 0;
                //Move to specific direction
                if (MoveToDirection == _MoveToDirection.Self)
                {
                    // TransformDirection rotates the vector into world space by the object's
                    // rotation.
                    MoveDirection = SourceTarget.transform.TransformDirection(MoveDirection);
                }
                else if (MoveToDirection == _MoveToDirection.Object)
                {
                    MoveDirection = MoveToDirectionObject.TransformDirection(MoveDirection);
                }

                // Scaled after the rotation so that speed applies to the world vector; Y is zero
                // here unless FreeMovement is on.
                MoveDirection *= Character_Controller.CHAR_Speed;
                if (Dimension2D)
                {
                    if (LockDimension == _LockDimension.X) MoveDirection.x = 0; else MoveDirection.z = 0;
                }
                if (!FreeMovement)
                {
                    // The ground test runs once per frame and is reused for both the jump check
                    // and the falling check.
                    bool Grounded = IsGrounded();
                    // Still rising from a jump counts as in the air, so holding the key does not jump again.
                    if (Grounded && VerticalSpeed <= 0 && Jump && Character_Controller.CHAR_EnableJump)
                    {
                        VerticalSpeed = Character_Controller.CHAR_JumpForce;
                        RefreshEvent(2); //Jumping
                    }
                    else
                    {
                        // Also applied on the ground; the correction after Move cancels it when a
                        // floor stops the drop.
                        VerticalSpeed -= Character_Controller.CHAR_Gravity * Time.deltaTime;
                    }
                    if (!Grounded && VerticalSpeed < 0 && !Falling) RefreshEvent(3); //Start falling
                    // Updated after the event check, so the falling event fires only on the frame
                    // the state changes. RefreshEvent alone would fire it again, because the idle
                    // or moving event reported each frame changes its previous id.
                    Falling = !Grounded && VerticalSpeed < 0;
                    MoveDirection.y = VerticalSpeed;
                }
                // The height before Move lets the code compare the drop it asked for with the drop
                // that actually happened.
                float Height = SourceTarget.transform.position.y;
                Character_Controller.CHAR_Controller.Move(MoveDirection * Time.deltaTime);
                // A floor that stops the fall ends the downward speed there.
                float Fell = SourceTarget.transform.position.y - Height;
                // For example, at 0.02 s with Y of -2, Move asks for -0.04. A floor that stops it
                // after -0.01 gives Y of -0.5, and a full stop at 0 gives 0, so resting frames
                // start again from zero speed.
                if (!FreeMovement && MoveDirection.y < 0 && Fell > MoveDirection.y * Time.deltaTime) MoveDirection.y = Fell < 0 ? Fell / Time.deltaTime : 0;
			}
			//2) Default Transform
			else if(MovementType == _MovementType.DefaultTransform)
            {
				// The Y from the jump and down keys moves the object straight up or down here,
				// with no gravity.
				MoveDirection = CreateMovementDirection();
				//Move to specific direction
				if (MoveToDirection == _MoveToDirection.Self)
				{
					MoveDirection = SourceTarget.transform.TransformDirection(MoveDirection);
				}
				else if (MoveToDirection == _MoveToDirection.Object)
				{
					MoveDirection = MoveToDirectionObject.TransformDirection(MoveDirection);
				}

				// Uses the character controller's CHAR_Speed, since this mode has no speed of its
				// own.
				MoveDirection *= Character_Controller.CHAR_Speed;
				if (Dimension2D)
				{
					if (LockDimension == _LockDimension.X) MoveDirection.x = 0; else MoveDirection.z = 0;
				}
				// Writes the position directly, so colliders do not block the move.
				SourceTarget.transform.position += MoveDirection * Time.deltaTime;

			}
			//3) Follow Cursor Mode
			else if(MovementType == _MovementType.FollowCursor)
            {
				Vector3 TGT_pos = Input.mousePosition;
				TGT_pos.z = CUR_Depth; //The Distance from the camera
				// Vector3.Lerp clamps its factor at 1, so with frame times of 1/CUR_MovementSpeed
				// seconds or longer the object lands exactly on the cursor point. Camera.main must
				// exist.
				SourceTarget.transform.position = Vector3.Lerp(SourceTarget.transform.position, Camera.main.ScreenToWorldPoint(TGT_pos), CUR_MovementSpeed * Time.deltaTime);
			}


			//CHARACTER ROTATION
			#region Rotation Execute 
			
			//1) Target Object
			if (RotationManager.RotationType == _RotationManager._RotationType.TargetObject)
            {
                // Used only by the Target branch, which overwrites it; the cursor branch builds
                // its own rotation.
                Vector3 TargetRotation = transform.rotation.eulerAngles;
				if (RotationManager.RotateAfterKeyClick)
				{
					if (RotationManager.KeyFromOptionsRegistry)
					{
						// Returning ends Update; movement has already run, so only rotation is
						// skipped this frame.
						if (!Input.GetKey(RotationManager.KeyToRotateFromOptionsRegistry)) { return; }
					}
                    else
                    {
						if (!Input.GetKey(RotationManager.KeyToRotate)) { return; }
					}
				}

				if (RotationManager.UseCursorAsTarget)
                {
					// Angle of the cursor around the object's screen point, in degrees
					// counterclockwise from screen right; a cursor straight above gives 90.
					Vector3 screenPos = Camera.main.WorldToScreenPoint(SourceTarget.transform.position);
					Vector3 offset = Input.mousePosition - screenPos;
					float angle = Mathf.Atan2(+offset.y, +offset.x) * Mathf.Rad2Deg;
					if (RotationManager.Reversed == true)
                    {
                        // Negating Y and Z scale when the cursor passes to the left keeps a sprite
                        // upright once the angle goes beyond 90. The sign tests on Y scale make
                        // each crossing flip only once.
                        if (screenPos.x > Input.mousePosition.x && SourceTarget.transform.localScale.y > 0f)
                        {
							SourceTarget.transform.localScale = new Vector3(SourceTarget.transform.localScale.x, SourceTarget.transform.localScale.y * -1f,
								SourceTarget.transform.localScale.z * -1f);
						}
                        else if (screenPos.x < Input.mousePosition.x && SourceTarget.transform.localScale.y < 0f)
                        {
							SourceTarget.transform.localScale = new Vector3(SourceTarget.transform.localScale.x, SourceTarget.transform.localScale.y * -1f,
								SourceTarget.transform.localScale.z * -1f);
						}
                    }
					// Turns only around Z, toward that angle, at RotationSpeed per second.
					SourceTarget.transform.rotation = Quaternion.Lerp(SourceTarget.transform.rotation, Quaternion.Euler(0, 0, angle), RotationManager.RotationSpeed * Time.deltaTime);
				}
				else if (RotationManager.Target)
				{
					// LookRotation points forward along the vector from Target to SourceTarget,
					// which faces away from Target; Reversed adds 180 degrees of yaw to turn it
					// toward Target.
					TargetRotation = Quaternion.LookRotation(SourceTarget.transform.position - RotationManager.Target.position).eulerAngles;
					if (RotationManager.Reversed == true)
                    {
						TargetRotation.y += 180;
					}
					if (RotationManager.IgnoreAxis_X == true)
						TargetRotation.x = SourceTarget.transform.eulerAngles.x;
					if (RotationManager.IgnoreAxis_Y == true)
						TargetRotation.y = SourceTarget.transform.eulerAngles.y;
					if (RotationManager.IgnoreAxis_Z == true)
						TargetRotation.z = SourceTarget.transform.eulerAngles.z;
					// Quaternion.Lerp clamps its factor at 1, so when RotationSpeed times the
					// frame time reaches 1 the rotation snaps straight to the target.
					SourceTarget.transform.rotation = Quaternion.Lerp(SourceTarget.transform.rotation, Quaternion.Euler(TargetRotation), RotationManager.RotationSpeed * Time.deltaTime);

				}
			}

			//2) Keys
			else if(RotationManager.RotationType == _RotationManager._RotationType.Keys)
            {
				// Starts as SourceTarget and is swapped for RotateSpecificObject only in immediate
				// mode.
				GameObject ObjToSet = SourceTarget;

				//Target object
				if (RotationManager.RotateImmediately)
                {
                    if (!RotationManager.RotateSpecificObject)
                    {
						// The first frame stores SourceTarget and still flips SourceTarget; later
						// frames use the stored reference.
						RotationManager.RotateSpecificObject = SourceTarget.transform;
                    }
                    else
                    {
						ObjToSet = RotationManager.RotateSpecificObject.gameObject;
					}
                }

				// Right sets +1 and left sets -1, so holding both leaves -1. In immediate mode,
				// the two flips in one frame end with a positive X scale.
				if(RotationManager.AllowedDirections == _RotationManager._AllowedDirections.LeftRight)
                {
					if (RotationManager.KeyFromOptionsRegistry)
					{
						Vector3 RotationValues = Vector3.zero;
						if (Input.GetKey(RotationManager.RightKeyCustom))
						{
							RotationValues.y = 1;
							// Right makes X scale negative and left makes it positive, so 1
							// becomes -1 on right. The sign checks stop repeated flips while a key
							// is held.
							if(RotationManager.RotateImmediately && RotationValues.y != 0 && ObjToSet.transform.localScale.x > 0)
                            {
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x * -1,
									ObjToSet.transform.localScale.y, ObjToSet.transform.localScale.z);
                            }
							
						}
						if (Input.GetKey(RotationManager.LeftKeyCustom))
						{
							RotationValues.y = -1;
							if (RotationManager.RotateImmediately && RotationValues.y != 0 && ObjToSet.transform.localScale.x < 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x * -1,
									ObjToSet.transform.localScale.y, ObjToSet.transform.localScale.z);
							}
						}
						// Transform.Rotate turns in local space; at RotationSpeed 8, that is 8
						// degrees per second around Y.
						if (!RotationManager.RotateImmediately) ObjToSet.transform.Rotate(RotationValues * RotationManager.RotationSpeed * Time.deltaTime);
					}
					else
					{
						// Same logic as above, using fixed KeyCodes instead of the resolved key
						// names.
						Vector3 RotationValues = Vector3.zero;
						if (Input.GetKey(RotationManager.RightKey))
						{
							RotationValues.y = 1;
							if (RotationManager.RotateImmediately && RotationValues.y != 0 && ObjToSet.transform.localScale.x > 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x * -1,
									ObjToSet.transform.localScale.y, ObjToSet.transform.localScale.z);
							}

						}
						if (Input.GetKey(RotationManager.LeftKey))
						{
							RotationValues.y = -1;
							if (RotationManager.RotateImmediately && RotationValues.y != 0 && ObjToSet.transform.localScale.x < 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x * -1,
									ObjToSet.transform.localScale.y, ObjToSet.transform.localScale.z);
							}
						}
						if (!RotationManager.RotateImmediately) ObjToSet.transform.Rotate(RotationValues * RotationManager.RotationSpeed * Time.deltaTime);
					}

				}
				else if(RotationManager.AllowedDirections == _RotationManager._AllowedDirections.UpDown)
                {
					// Same as LeftRight, but it turns around X and flips Y scale.
					if (RotationManager.KeyFromOptionsRegistry)
					{
						Vector3 RotationValues = Vector3.zero;
						if (Input.GetKey(RotationManager.RightKeyCustom))
						{
							RotationValues.x = 1;
							if (RotationManager.RotateImmediately && RotationValues.x != 0 && ObjToSet.transform.localScale.y > 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x,
									ObjToSet.transform.localScale.y * -1, ObjToSet.transform.localScale.z);
							}

						}
						if (Input.GetKey(RotationManager.LeftKeyCustom))
						{
							RotationValues.x = -1;
							if (RotationManager.RotateImmediately && RotationValues.x != 0 && ObjToSet.transform.localScale.y < 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x,
									ObjToSet.transform.localScale.y * -1, ObjToSet.transform.localScale.z);
							}
						}
						if (!RotationManager.RotateImmediately) ObjToSet.transform.Rotate(RotationValues * RotationManager.RotationSpeed * Time.deltaTime);
					}
					else
					{
						Vector3 RotationValues = Vector3.zero;
						if (Input.GetKey(RotationManager.RightKey))
						{
							RotationValues.x = 1;
							if (RotationManager.RotateImmediately && RotationValues.x != 0 && ObjToSet.transform.localScale.y > 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x,
									ObjToSet.transform.localScale.y * -1, ObjToSet.transform.localScale.z);

							}

						}
						if (Input.GetKey(RotationManager.LeftKey))
						{
							RotationValues.x = -1;
							if (RotationManager.RotateImmediately && RotationValues.x != 0 && ObjToSet.transform.localScale.y < 0)
							{
								ObjToSet.transform.localScale = new Vector3(ObjToSet.transform.localScale.x,
									ObjToSet.transform.localScale.y * -1, ObjToSet.transform.localScale.z);
							}
						}
						if (!RotationManager.RotateImmediately) ObjToSet.transform.Rotate(RotationValues * RotationManager.RotationSpeed * Time.deltaTime);
					}
				}
			}

			#endregion

		}

		/// <summary>
		/// Rigidbody movement runs once per physics step, where Time.deltaTime returns the fixed
		/// step.
		/// </summary>
		void FixedUpdate()
        {
			//Rigidbody controller
            if (MovementType == _MovementType.RigidbodyController)
            {
				if (!Rigidbody_Controller.RIG_Controller) { return; }
				MoveDirection = CreateMovementDirection();
				//Move to specific direction
				if (MoveToDirection == _MoveToDirection.Self)
				{
					MoveDirection = SourceTarget.transform.TransformDirection(MoveDirection);
				}
				else if (MoveToDirection == _MoveToDirection.Object)
				{
					MoveDirection = MoveToDirectionObject.TransformDirection(MoveDirection);
				}

				MoveDirection *= Rigidbody_Controller.RIG_Speed;
				if (Dimension2D)
				{
					if (LockDimension == _LockDimension.X) MoveDirection.x = 0; else MoveDirection.z = 0;
				}
				// Moves the Rigidbody's transform directly rather than applying a force.
				if(Rigidbody_Controller.RIG_ForceMode == _Rigidbody._RIG_ForceMode.Fluent)
                {
					Rigidbody_Controller.RIG_Controller.transform.position += MoveDirection * Time.deltaTime;
				}
				else if(Rigidbody_Controller.RIG_ForceMode == _Rigidbody._RIG_ForceMode.Acceleration)
                {
					// Applied on every step while a key is held, so speed keeps rising;
					// Acceleration ignores mass.
					Rigidbody_Controller.RIG_Controller.AddForce(MoveDirection, ForceMode.Acceleration);

				}
				else if(Rigidbody_Controller.RIG_ForceMode == _Rigidbody._RIG_ForceMode.Impulse)
                {
					// Each step changes velocity by the vector divided by mass.
					Rigidbody_Controller.RIG_Controller.AddForce(MoveDirection, ForceMode.Impulse);
				}
            }
        }

		//Jump
		public void JumpOn(float force)
        {
			// Needs a child named "Jump" that has an AudioSource, and an assigned RIG_Controller,
			// or the call throws. It plays the sound at 0.6 pitch, then pushes up with
			// ForceMode.Force: RIG_JumpForce 3 and force 2 give 6. This is the only use of
			// RIG_JumpForce in this class.
			transform.Find("Jump").GetComponent<AudioSource>().pitch = .6f;
			transform.Find("Jump").GetComponent<AudioSource>().Play();
			Rigidbody_Controller.RIG_Controller.AddForce(Vector3.up * Rigidbody_Controller.RIG_JumpForce * force);
		}

		//Create
		Vector3 CreateMovementDirection()
        {
			// Each axis holds -1, 0 or +1, and a later key check overrides an earlier one, so
			// Forward with Back gives Z of -1. Diagonals are not normalized: (1,0,1) has a length
			// of about 1.41.
			Vector3 Direction = new Vector3();
			//Stored input
			if (InputKeyboard.LoadInputFromOptionsRegistry)
            {
				if (Input.GetKey(InputKeyboard.RightCustom))
				{
					Direction.x = +1;
				}
				if (Input.GetKey(InputKeyboard.LeftCustom))
				{
					Direction.x = -1;
				}
				// Jump input is read here only for FreeMovement or DefaultTransform.
				if ((FreeMovement || MovementType == _MovementType.DefaultTransform) && Input.GetKey(InputKeyboard.JumpCustom))
				{
					Direction.y = +1;
				}
			}
			else
            {
                //Input
                if (Input.GetKey(InputKeyboard.Forward))
                {
                    Direction.z = +1;
                }
                if (Input.GetKey(InputKeyboard.Right))
                {
                    Direction.x = +1;
                }
                if (Input.GetKey(InputKeyboard.Back))
                {
                    Direction.z = -1;
                }
                if (Input.GetKey(InputKeyboard.Left))
                {
                    Direction.x = -1;
                }
                if (Input.GetKey(InputKeyboard.Down))
                {
                    Direction.y = -1;
                }
                if (Input.GetKey(InputKeyboard.Jump))
                {
                    Direction.y = +1;
                }
            }
			// Any pressed key gives a length of at least 1, so the 0.2 threshold means any key is
			// held. Idle or moving is reported on every call, and RefreshEvent filters out
			// repeats.
			if (Direction.magnitude > 0.2f)
			{
				RefreshEvent(1); //Moving
			}
			else
			{
				RefreshEvent(0); //Idle
			}

			if (Mathf.Abs(Direction.x) > 0) { Moving = true; } else { Moving = false; }
			return Direction;
        }

		//Is grounded
		bool IsGrounded()
		{
			// With no Collider, this logs and returns false on every call, so gravity keeps
			// building and no jump can start.
			if (!SourceTarget.GetComponent<Collider>())
			{
				Debug.LogError("Object has no collider");
				return false;
			}

			// Half the world bounds height minus the collider's local center Y: extents 1 with
			// center 0 gives 1, and center 1 gives 0. Each of the three collider types present
			// subtracts its own center.
			float yVal = SourceTarget.GetComponent<Collider>().bounds.extents.y;

			if (SourceTarget.GetComponent<CapsuleCollider>())
			{
				yVal -= SourceTarget.GetComponent<CapsuleCollider>().center.y;

			}

			if (SourceTarget.GetComponent<SphereCollider>())
			{

				yVal -= SourceTarget.GetComponent<SphereCollider>().center.y;
			}

			if (SourceTarget.GetComponent<BoxCollider>())
			{

				yVal -= SourceTarget.GetComponent<BoxCollider>().center.y;
			}

			// A sphere of radius 0.3 is swept down from the pivot; extents 1 and center 0 give a
			// cast of 1.3, which touches ground up to 1.6 below the pivot.
			yVal += 0.3f;
			return Physics.SphereCast(new Ray(SourceTarget.transform.position, Vector3.down), 0.3f, yVal);

		}

		//REFRESH EVENT
		void RefreshEvent(int eventID)
        {
			//New
			currentEvent = eventID;

			//Return if previous event is same as current
			if (previousEvent == currentEvent)
			{
				// Ids are compared with the last dispatched id, not the last state. After a jump
				// or fall event, the next idle or moving call fires again even if that state has
				// not changed.
				return;
			}
			// The repeat check runs before this check, and previousEvent is updated only after a
			// dispatch. While events are off, the last dispatched id therefore stays as the value
			// compared against.
			if(!EnableEvents)
            {
				return;
            }

			//Event
			if (eventID == 0) // Start idle
			{
				//Action
				if(EventsSystems.Event_OnStartIdle != null) 
				{
					EventsSystems.Event_OnStartIdle.Invoke();
				}
			}
			else if (eventID == 1) // Start moving
			{
				//Action
				if (EventsSystems.Event_OnStartMoving != null) 
				{
					EventsSystems.Event_OnStartMoving.Invoke();
				}
			}
			else if (eventID == 2) // Jumping
			{
				//Action
				if (EventsSystems.Event_OnJump != null)
				{
					EventsSystems.Event_OnJump.Invoke();
				}
			}
			else if (eventID == 3) //Start falling
			{
				//Action
				if (EventsSystems.Event_OnStartFalling != null)
				{
					// Ids other than 0 to 3 invoke nothing but still become previousEvent.
					EventsSystems.Event_OnStartFalling.Invoke();
				}
			}

			//Previous
			previousEvent = currentEvent;
		}


		/// <summary>
		/// Angle in degrees of the XY vector from b to a, ignoring Z: a at (0,1,0) and b at the
		/// origin give 90, and a directly left of b gives 180.
		/// </summary>
		float AngleBetweenTwoPoints(Vector3 a, Vector3 b)
		{
			return Mathf.Atan2(a.y - b.y, a.x - b.x) * 180 / Mathf.PI;
		}


		#endregion

	}
}
