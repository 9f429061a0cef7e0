/*
 * Runs one configurable action when a chosen input, physics, mouse or raycast event happens on its
 * object, then passes the same sender on to a list of further triggers and can switch itself off
 * or remove itself. Awake resolves a stored key binding for keyboard mode, Start fires the
 * AfterStart mode, Update polls keys or casts a ray, and each Unity physics and mouse message
 * checks the selected mode before firing. Every path ends in etEvent_RenderEventTrigger, which
 * switches on the action category held in the serialized etEventSector and reads its settings,
 * writing some of them back in place. Instantiation and interpolated transforms can continue in
 * coroutines, and the single-interval spawn path shares the canInstantiate and corStart flags
 * between calls.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Essential_Kit
{
    /// <summary>
    /// Registers the component in Unity's Add Component menu under that path. Each instance reacts
    /// to one event source and performs one action category. More actions are chained through
    /// etNextEventTriggers, which receive the same sender.
    /// </summary>
    [AddComponentMenu("ObvoFen/Essential Kit/Packs/Event Trigger")]
    //General Event-Trigger that triggers everything after given event
    public class EssKIT_EventTrigger : MonoBehaviour
    {
        //================================ Action | Event Settings [Inspector] ================================//

        public etEventSelection_Internal etEventSelection = etEventSelection_Internal.Mouse;
        /// <summary>
        /// AfterStart fires once from Start, with this object as sender. No handler here matches
        /// None, so such a trigger runs only when its public methods are called, for example from
        /// another trigger's etNextEventTriggers list.
        /// </summary>
        public enum etEventSelection_Internal { Mouse, Keyboard, Collision, Raycast, Trigger, AfterStart, None }; //Which event the Event-Trigger will be considered

        //MOUSE
        public etEventType_MouseInternal etEventType_Mouse = etEventType_MouseInternal.OnMouseEnter;
        /// <summary>
        /// Each value maps to the Unity mouse message of the same name. Unity sends those messages
        /// only to objects with a Collider, and the handlers below always pass this object as
        /// sender.
        /// </summary>
        public enum etEventType_MouseInternal { OnMouseEnter, OnMouseOver, OnMouseExit, OnMouseDown }
        //KEYBOARD
        public etEventType_KeyboardInternal etEventType_Keyboard = etEventType_KeyboardInternal.KeyDown;
        /// <summary>
        /// Update polls these. KeyDown uses Input.GetKey and so fires on every frame the key is
        /// held. KeyPressed uses Input.GetKeyDown and fires only on the press frame. KeyUp fires on
        /// the release frame. None of them passes a sender.
        /// </summary>
        public enum etEventType_KeyboardInternal { KeyDown, KeyUp, KeyPressed }
        /// <summary>
        /// When true, Update tests the key by the name string in
        /// etEventSelection_Mouse_CustomSpecialInput instead of by the KeyCode. Awake clears this
        /// flag again if the stored binding cannot be resolved.
        /// </summary>
        public bool etEventSelection_Mouse_SpecialKeyInput;
        /// <summary>
        /// KeyCode tested by Update whenever the special key flag is false, including after Awake
        /// has fallen back from a failed lookup.
        /// </summary>
        public KeyCode etEventSelection_Mouse_Input;
        /// <summary>
        /// Before Awake this holds the lookup text, with one '=' between the PlayerPrefs key and
        /// the binding name. After a successful lookup, Awake overwrites it with the returned key
        /// name, which Update then passes to Input.GetKey, GetKeyDown or GetKeyUp.
        /// </summary>
        public string etEventSelection_Mouse_CustomSpecialInput = "GAME.KeyboardSettings=MouseDown";
        //TRIGGER
        public etEventType_TriggerInternal etEventType_Trigger = etEventType_TriggerInternal.OnTriggerEnter;
        /// <summary>
        /// Only the one Unity trigger message chosen here fires the action. The other two trigger
        /// handlers return without doing anything.
        /// </summary>
        public enum etEventType_TriggerInternal { OnTriggerEnter, OnTriggerStay, OnTriggerExit }
        //COLLISION
        public etEventType_CollisionInternal etEventType_Collision = etEventType_CollisionInternal.OnCollisionEnter;
        /// <summary>
        /// Works like the trigger choice, but for collision messages. A collision whose other
        /// object is this trigger's own object is skipped.
        /// </summary>
        public enum etEventType_CollisionInternal { OnCollisionEnter, OnCollisionStay, OnCollisionExit }
        //RAYCAST
        public etEventType_RaycastInternal etEventType_Raycast = etEventType_RaycastInternal.RaycastStay;
        /// <summary>
        /// RaycastStay fires on every frame the cast hits an allowed object, passing that object as
        /// sender. RaycastExit fires once, with no sender, on the first frame after such a run of
        /// hits ends.
        /// </summary>
        public enum etEventType_RaycastInternal { RaycastStay, RaycastExit }
        /// <summary>
        /// True uses Physics.Raycast, limited to etEventType_Raycast_Length. False uses
        /// Physics.SphereCast with etEventType_Raycast_Radius and no distance argument, so the
        /// length is ignored in that mode. Both casts run from this object's position along its
        /// forward axis.
        /// </summary>
        public bool etEventType_Raycast_Linear;
        /// <summary>
        /// Maximum ray distance in world units; only the linear cast reads it.
        /// </summary>
        public float etEventType_Raycast_Length = 1f;
        /// <summary>
        /// Sphere radius in world units for the non-linear cast.
        /// </summary>
        public float etEventType_Raycast_Radius = 0.5f;
        /// <summary>
        /// When true any collider counts; otherwise only objects whose tag equals
        /// etTagForAllowedEntities count. The raycast, trigger and collision paths use this filter;
        /// the mouse and keyboard paths do not.
        /// </summary>
        public bool etAllowAllEntities;
        /// <summary>
        /// Compared with == against the other object's tag, so spelling and letter case must match
        /// exactly.
        /// </summary>
        public string etTagForAllowedEntities = "Player";


        //======================== Action | Event Settings [Programmatic] ========================//

        public etEventCustom_Internal etEventCustom = etEventCustom_Internal.AddToVariable;
        /// <summary>
        /// Only the Custom action category reads this. CallPublicMethod invokes a method by name.
        /// The other three change a field of type string, int, float or bool; a bool field is
        /// always set to the parsed value, whichever of the three is chosen.
        /// </summary>
        public enum etEventCustom_Internal { AddToVariable, EqualVariable, TakeFromVariable, CallPublicMethod }


        //======================== Action | Actions Settings [Inspector, Programatic] ========================//

        public etEventSectorInternal etEventSector;
        /// <summary>
        /// Serializable lets Unity store and show this nested class as one block of fields on the
        /// component. The action code reads it through etEventSector, and some actions write values
        /// back into it.
        /// </summary>
        [System.Serializable]
        public class etEventSectorInternal
        {
            //Categories
            public etEventActionCategoryInternal etEventActionCategory = etEventActionCategoryInternal.Text; //Internal Event Category
            /// <summary>
            /// Exactly one category runs per call. Each value matches one case in
            /// etEvent_RenderEventTrigger, and the fields of every other category are ignored.
            /// </summary>
            public enum etEventActionCategoryInternal { Text, Image, Instantiate, Color, Destroy, Activation, Transform, SetParent, Animation, Rigidbody, OpenWeb, SaveLoad, LoadLevel, UnityEvent, Custom, Debug }; //All Action Categories


            //======================== Text Management [Programmatic] ========================//

            public etEvent_catTEXT_TypeInternal etEvent_catTEXT_Type = etEvent_catTEXT_TypeInternal.TextMesh;
            /// <summary>
            /// Selects whether etTEXT_TextMesh or etTEXT_UIText receives the text; the other
            /// reference is ignored.
            /// </summary>
            public enum etEvent_catTEXT_TypeInternal { TextMesh, UIText };


            /// <summary>
            /// When true, the text comes from a public field of
            /// etEvent_catTEXT_ReadFromBehaviourTarget, turned into a string with ToString, instead
            /// of from etTEXT_SourceText.
            /// </summary>
            public bool etEvent_catTEXT_ReadFromBehaviour = false;
            public MonoBehaviour etEvent_catTEXT_ReadFromBehaviourTarget = null;
            /// <summary>
            /// Name of a public field, found with Type.GetField; properties are not found by that
            /// lookup. On any failure the error is logged and etTEXT_SourceText is used instead.
            /// </summary>
            public string etEvent_catTEXT_ReadFromBehaviourVariableProperty;

            /// <summary>
            /// Used as the text unless a value read from a behaviour replaces it.
            /// </summary>
            [Multiline(3)] public string etTEXT_SourceText = null; //Single source text

            public TextMesh etTEXT_TextMesh;
            public Text etTEXT_UIText;



            //======================== Image Management [Inspector, Programatic] ========================//

            public etEvent_catIMAGE_TypeInternal etEvent_catIMAGE_Type;
            /// <summary>
            /// UIImage and Sprite modes wrap the texture in a new Sprite. Texture mode sets it as a
            /// material's main texture.
            /// </summary>
            public enum etEvent_catIMAGE_TypeInternal { UIImage, Texture, Sprite };

            /// <summary>
            /// Texture applied by the Image category. When it is unassigned, the whole Image action
            /// does nothing.
            /// </summary>
            public Texture2D etIMAGE_SourceTexture; //Single source image

            /// <summary>
            /// Receives a new Sprite built from the texture in UIImage mode. It also receives one
            /// in Texture mode when etIMAGE_Texture is unassigned.
            /// </summary>
            public Image etIMAGE_UIImage;
            /// <summary>
            /// In Texture mode, its material's main texture is replaced.
            /// </summary>
            public MeshRenderer etIMAGE_Texture;
            /// <summary>
            /// Receives a new Sprite in Sprite mode.
            /// </summary>
            public SpriteRenderer etIMAGE_Sprite;



            //======================== Instantiate/Spawn Management [Inspector, Programmatic] ========================//

            public int etEvent_catInstantiate_countOfInstantiations = 1;
            /// <summary>
            /// When true, the object that caused the event is copied instead of
            /// etEvent_catInstantiate_SourceToInstantiate, so the event must supply a sender.
            /// </summary>
            public bool etEvent_catInstantiate_TriggeredObject = false;

            /// <summary>
            /// Prefab or scene object copied when the triggered-object option is off. Each copy is
            /// also given its name.
            /// </summary>
            public GameObject etEvent_catInstantiate_SourceToInstantiate;
            /// <summary>
            /// When true and no fixed spawn location is set, copies appear at the sender's first
            /// child. If the sender has no children, they appear at the sender itself. The
            /// coroutine path does not read this flag.
            /// </summary>
            public bool etEvent_catInstantiate_LocateToHisChild = false;
            /// <summary>
            /// Fixed spawn point; when assigned, it takes precedence over any sender position.
            /// </summary>
            public Transform etEvent_catInstantiate_LocationToInstantiate;
            /// <summary>
            /// Optional parent for copies made on the immediate and single-interval paths. The
            /// coroutine path leaves its copies unparented.
            /// </summary>
            public Transform etEvent_catInstantiate_ParentToInstantiate;

            /// <summary>
            /// In the coroutine path, the seconds between copies. In the single-interval path, the
            /// wait before a spawn is allowed.
            /// </summary>
            public float etEvent_catInstantiate_interval = 0f;
            /// <summary>
            /// When set, every copy is destroyed etEvent_catInstantiate_DestroyInterval seconds
            /// after it is made.
            /// </summary>
            public bool etEvent_catInstantiate_DestroyInInterval;
            /// <summary>
            /// Lifetime in seconds passed to Destroy for each copy, counted from its creation.
            /// </summary>
            public float etEvent_catInstantiate_DestroyInterval = 5f;

            /// <summary>
            /// Adds a Rigidbody to a copy that lacks one and pushes it once with AddForce in the
            /// default force mode.
            /// </summary>
            public bool etEvent_catInstantiate_AdditionalForce;
            public Transform etEvent_catInstantiate_ForceDirection;
            /// <summary>
            /// True takes the force direction from the forward axis of
            /// etEvent_catInstantiate_ForceDirection, which then must be assigned. False uses
            /// etEvent_catInstantiate_ForceDirectionVec.
            /// </summary>
            public bool etEvent_catInstantiate_ForceDirectionMode = true;
            /// <summary>
            /// Fixed direction, multiplied by etEvent_catInstantiate_ForceValue. With the defaults,
            /// (0, 1, 0) times 100 gives a push of (0, 100, 0).
            /// </summary>
            public Vector3 etEvent_catInstantiate_ForceDirectionVec = new Vector3(0, 1, 0);
            /// <summary>
            /// Strength of the one push; it scales either direction choice.
            /// </summary>
            public float etEvent_catInstantiate_ForceValue = 100;



            //======================== Color Management [Inspector, Programmatic] ========================//

            public Color etEvent_catColor_ChangeToColor;
            public etEvent_catCOLOR_TypeInternal etEvent_catCOLOR_Type = etEvent_catCOLOR_TypeInternal.UIImage;
            /// <summary>
            /// Chooses which single reference below is recolored. Only the MeshRenderer mode can
            /// recolor the sender instead.
            /// </summary>
            public enum etEvent_catCOLOR_TypeInternal { UIImage, MeshRenderer, TextMesh, UIText, Material };

            public Image etCOLOR_UIImage;
            public MeshRenderer etCOLOR_MRenderer;
            public TextMesh etCOLOR_TextMesh;
            public Text etCOLOR_UIText;
            /// <summary>
            /// A material asset reference. Changing its color affects every renderer that uses this
            /// material, not just one object.
            /// </summary>
            public Material etCOLOR_Material;

            /// <summary>
            /// Only the MeshRenderer mode reads this. The sender's Renderer of any kind is then
            /// recolored, and etCOLOR_MRenderer is used only when there is no sender or it has no
            /// Renderer.
            /// </summary>
            public bool etEvent_catCOLOR__TriggeredObject = false;



            //======================== Destroy Management [Inpsector, Programmatic] ========================//

            public bool etEvent_catDestroy__TriggeredObject = false;
            /// <summary>
            /// Objects destroyed when the sender is not used. All entries share the one delay in
            /// etEvent_catDestory_Interval.
            /// </summary>
            public GameObject[] etEvent_catDestroy_DestroyTargetObjects;
            /// <summary>
            /// Delay in seconds passed to Destroy. With 0, the objects are removed later in the
            /// current frame.
            /// </summary>
            public float etEvent_catDestory_Interval = 0f;



            //======================== Activation Management [Inspector, Programmatic] ========================//

            public bool etEvent_catActivation__TriggeredObject = false, etEvent_catDeActivation__TriggeredObject = false;

            /// <summary>
            /// Objects switched on, then objects switched off. Deactivation runs second, so an
            /// object in both lists ends inactive.
            /// </summary>
            public GameObject[] etEvent_catActivation_ActivateTargetObjects, etEvent_catActivation_DeActivateTargetObjects;



            //======================== Transform Management [Inspector, Programmatic] ========================//

            public bool etEvent_catTransform__TriggeredObject = false;
            /// <summary>
            /// Object moved when the sender is not used. When the triggered-object option is on,
            /// the interpolation coroutine overwrites this field with the sender.
            /// </summary>
            public Transform etEvent_catTransform_TargetTransform;

            /// <summary>
            /// When etEvent_catTransform_UseObjectAsTransform is true, this transform's position,
            /// rotation and local scale are copied into the target fields below on every call, so
            /// it must be assigned.
            /// </summary>
            public Transform etEvent_catTransform_CustomTransform = null;
            public bool etEvent_catTransform_UseObjectAsTransform;

            /// <summary>
            /// World position target. When offset movement is on, it is instead an offset added to
            /// the target's current position.
            /// </summary>
            public Vector3 etEvent_catTransform_MoveToLocation;
            /// <summary>
            /// When true and the location is not kept, the new position is the moved object's
            /// current position plus etEvent_catTransform_MoveToLocation, so repeated calls keep
            /// stepping it. It is ignored when a custom transform is used.
            /// </summary>
            public bool etEvent_catTransform_SetLocationByOffsetMovemet = false;
            /// <summary>
            /// The instant and interpolated paths both leave kept parts untouched, and the custom
            /// transform does not overwrite them.
            /// </summary>
            public bool etEvent_catTransform_KeepLocation = false;

            /// <summary>
            /// Euler angles in degrees, applied through Quaternion.Euler as a world rotation.
            /// </summary>
            public Vector3 etEvent_catTransform_RotateToRotation = Vector3.zero;
            public bool etEvent_catTransform_KeepRotation = false;

            /// <summary>
            /// Applied as localScale, so the visible size also depends on the parent's scale.
            /// </summary>
            public Vector3 etEvent_catTransform_Scale = Vector3.one;
            public bool etEvent_catTransform_KeepScale = false;

            /// <summary>
            /// When true, the object moves, rotates and scales over time in a coroutine instead of
            /// in one step.
            /// </summary>
            public bool etEvent_catTransform_EnableLinearInterpolation = false;
            /// <summary>
            /// Works as a duration in seconds: the coroutine reaches the targets once this much
            /// time has passed, so 0.25 means about a quarter of a second.
            /// </summary>
            public float etEvent_catTransform_LerpSpeed = 0.25f;



            //======================== SetParent Management [Inspector, Programmatic] ========================//

            public bool etEvent_catSetParent__TriggeredObject = false;
            /// <summary>
            /// Transform reparented when the sender is not used.
            /// </summary>
            public Transform etEvent_catSetParent_TargetTransform;
            /// <summary>
            /// New parent; when unassigned, the object moves to the scene root.
            /// </summary>
            public Transform etEvent_catSetParent_TargetTransformForParenting;
            /// <summary>
            /// Each reset runs after reparenting, so a zero local position puts the object exactly
            /// at the new parent's position.
            /// </summary>
            public bool etEvent_catSetParent_ResetLocalPosition = false, etEvent_catSetParent_ResetLocalRotation = false, etEvent_catSetParent_ResetLocalScale = false;



            //======================== Animations Management [Programmatic] ========================//

            public bool etEvent_catAnimation__TriggeredObject = false;
            /// <summary>
            /// Animation component played when the sender is not used. If it is unassigned, the
            /// sender's Animation plays instead, even with the triggered-object option off.
            /// </summary>
            public Animation etEvent_catAnimation_TargetObjectWithAnim;
            public bool etEvent_catAnimation_SpecificAnimation = false; //Overrides default animation -> if exists
            /// <summary>
            /// Played by its clip name, so a clip with that name must be present in the target
            /// Animation component.
            /// </summary>
            public AnimationClip etEvent_catAnimation_AnimationToPlay;



            //======================== Rigidbody Management [Inspector, Programmatic] ========================//

            public RigidbodyInternal RigidbodyForEvent;
            /// <summary>
            /// Serializable, so the rigidbody settings appear as one nested block in the inspector.
            /// </summary>
            [System.Serializable]
            //Rigidbody Class for Programmatic Event Management
            public class RigidbodyInternal
            {
                public bool TriggeredObject = false; //Trigger sender object
                /// <summary>
                /// Must be assigned unless every event supplies a sender with a Rigidbody. The
                /// triggered-object option overwrites this field with the sender's body, and that
                /// value stays for later calls.
                /// </summary>
                public Rigidbody Target; //Find a certain Rigidbody to affect

                /// <summary>
                /// Both flags are written on every call, so the body always ends up with exactly
                /// these values.
                /// </summary>
                [Space] public bool useGravity;
                public bool isKinematic;

                /// <summary>
                /// Multiplied by Force and applied with AddForce only when it is not the zero
                /// vector. AddForce takes it as a world-space vector.
                /// </summary>
                [Space] public Vector3 AddForceToDirection = Vector3.zero; //Local-based world direction
                public Vector3 AddTorqueToDirection = Vector3.zero; //Local-based world direction
                /// <summary>
                /// When assigned, a further push along this transform's forward axis, times Force,
                /// is added on top of any direction vector.
                /// </summary>
                [Tooltip("Leave It Empty If It's Not Necessary")] public Transform AddForceToDirectionObject;
                /// <summary>
                /// Shared multiplier for the force vector, the torque vector and the forward push
                /// of the direction object.
                /// </summary>
                public float Force;

                /// <summary>
                /// Locks are only added to the body's existing constraints and never removed, so
                /// unchecked boxes leave earlier locks in place.
                /// </summary>
                [Space] public bool LockXRotation = false;
                public bool LockYRotation = false, LockZRotation = false;

                [Space] public bool LockXPosition = false;
                public bool LockYPosition = false, LockZPosition = false;
            }



            //======================== Debug Management [Programmatic] ========================//

            public string etEvent_catDebug_TextDebug = "Hello World!";



            //======================== OpenWebsite Management [Programmatic] ========================//

            public string etEvent_catOpenWeb_WebAddress = "https://google.com";



            //======================== SaveLoad Management [Programmatic] ========================//

            public bool etEvent_catSaveLoad_Save = true;
            /// <summary>
            /// Behaviour whose public field is saved to or loaded from PlayerPrefs. It must be
            /// assigned and the field must exist.
            /// </summary>
            public MonoBehaviour etEvent_catSaveLoad_Behaviour;
            /// <summary>
            /// Public field name. On load, its current value must be non-null, because its runtime
            /// type decides how the stored text is parsed.
            /// </summary>
            public string etEvent_catSaveLoad_BehaviourVariable;
            /// <summary>
            /// PlayerPrefs key; saving overwrites whatever string is already stored under it.
            /// </summary>
            public string etEvent_catSaveLoad_KeyName = "DefaultKey";



            //======================== LoadLevel Management [Programmatic] ========================//

            public bool etEvent_catLoadLevel_LoadedLevel = false;
            /// <summary>
            /// Scene loaded when etEvent_catLoadLevel_LoadedLevel is false. When that flag is true,
            /// the active scene is reloaded and this name is ignored.
            /// </summary>
            public string etEvent_catLoadLevel_LevelName = "";



            //======================== UnityEvents Management [Inspector, Programmatic] ========================//

            public UnityEvent etEvent_catUnityEvent_Event;



            //======================== Custom Event Management [Programmatic] ========================//

            public bool etEvent_catCustom_GetFromTriggered = false;
            /// <summary>
            /// Fixed behaviour, used when the component is not taken from the sender.
            /// </summary>
            public MonoBehaviour etEvent_catCustom_TargetBehaviour;
            /// <summary>
            /// Component type name passed to GetComponent(string) on the sender when
            /// etEvent_catCustom_GetFromTriggered is true.
            /// </summary>
            public string etEvent_catCustom_TargetNameBehaviour;
            /// <summary>
            /// Name of the public field to change, or of the public method to call.
            /// </summary>
            public string etEvent_catCustom_PropertyName;
            /// <summary>
            /// Text parsed to the field's type. For string fields it is assigned, appended, or used
            /// only for its length when taking.
            /// </summary>
            public string etEvent_catCustom_PropertyValue;
        }



        //======================== Event-Trigger Forward Management [Inspector, Programmatic] ========================//

        public EssKIT_EventTrigger[] etNextEventTriggers;
        /// <summary>
        /// When true, the component disables itself at the end of each call. This stops Update
        /// polling, and the physics and mouse handlers ignore further messages.
        /// </summary>
        public bool etDisableEventTriggerAfterAction = true;
        /// <summary>
        /// When true, the component removes itself at the end of the call. Unity carries out the
        /// removal at the end of the frame.
        /// </summary>
        public bool etDestroyEventTriggerAfterAction;


        //Global Variables
        private bool etRaycastEvent_EntryStorage;
        /// <summary>
        /// Shared by the single-interval spawn path and its coroutine. corStart is true while a
        /// wait is running. canInstantiate is true from the end of a wait until one copy has been
        /// made.
        /// </summary>
        private bool canInstantiate = false, corStart = false;


        //Delegate Events Configuration
        private void Awake()
        {
            #region Event Configuration
            // Only keyboard mode needs setup; every other mode does nothing here. Doing this in
            // Awake means the resolved key is ready before the first Update poll.
            switch (etEventSelection)
            {
                case etEventSelection_Internal.Keyboard:
                    {
                        // Precondition: the custom input contains an '='. Otherwise IndexOf
                        // returns -1 and the first Substring call throws.
                        if (etEventSelection_Mouse_SpecialKeyInput)
                        {
                            // The custom input has the form "PrefsKey=KeyName": the text before the
                            // first '=' is the PlayerPrefs key, and the text after it is the name
                            // looked up in that stored list.
                            string _PrefsKey = etEventSelection_Mouse_CustomSpecialInput.Substring(0, etEventSelection_Mouse_CustomSpecialInput.IndexOf('='));
                            // For "GAME.KeyboardSettings=MouseDown" the PlayerPrefs key is 21
                            // characters long, so the key name starts at index 22 and is 9
                            // characters long.
                            string _KeyName = etEventSelection_Mouse_CustomSpecialInput.Substring(_PrefsKey.Length + 1, etEventSelection_Mouse_CustomSpecialInput.Length - _PrefsKey.Length - 1);

                            // The stored PlayerPrefs value is read as a comma-separated list. The
                            // custom input is replaced only when that list exists and the lookup
                            // returns a non-empty result; otherwise the inspector key is used.
                            if(PlayerPrefs.GetString(_PrefsKey) != "" && EssKIT_Options.Action__OPTIONS_GetKey(_KeyName, PlayerPrefs.GetString(_PrefsKey).Split(',')) != "")
                            {
                                // From here on the field holds the looked-up key name, and Update
                                // passes it straight to Input.GetKey, GetKeyDown or GetKeyUp.
                                etEventSelection_Mouse_CustomSpecialInput = EssKIT_Options.Action__OPTIONS_GetKey(_KeyName, PlayerPrefs.GetString(_PrefsKey).Split(','));
                            }
                            else
                                etEventSelection_Mouse_SpecialKeyInput = false;
                        }
                    }
                    // Returning here has the same effect as a break, since nothing follows the
                    // switch.
                    return;
                default:
                    break;
            }
            #endregion
        }
        // Start messages
        private void Start()
        {
            // The sender is this object, so sender-based options act on the trigger's own object.
            if(etEventSelection == etEventSelection_Internal.AfterStart)
                etEvent_RenderEventTrigger(gameObject);
        }

        // Update is called once per frame
        private void Update()
        {
            #region Raycast/Keyboard Event Options
            // Keyboard and raycast modes have no Unity message, so they are polled here once per
            // frame while the component is enabled.
            if(etEventSelection == etEventSelection_Internal.Raycast || etEventSelection == etEventSelection_Internal.Keyboard)
            {
                if(etEventSelection == etEventSelection_Internal.Keyboard)
                {
                    // Every case returns, so the raycast code below is never reached in keyboard
                    // mode.
                    switch(etEventType_Keyboard)
                    {
                        // Input.GetKey is true on every frame the key is held, so this case fires
                        // repeatedly until the key is released.
                        case etEventType_KeyboardInternal.KeyDown: //Key Down
                            if (etEventSelection_Mouse_SpecialKeyInput) { if (Input.GetKey(etEventSelection_Mouse_CustomSpecialInput)) etEvent_RenderEventTrigger(); }
                            else { if (Input.GetKey(etEventSelection_Mouse_Input)) etEvent_RenderEventTrigger(); }
                            return;
                        // GetKeyDown is true only on the frame the key goes down, giving one
                        // firing per press.
                        case etEventType_KeyboardInternal.KeyPressed: //Key Press
                            if (etEventSelection_Mouse_SpecialKeyInput) { if (Input.GetKeyDown(etEventSelection_Mouse_CustomSpecialInput)) etEvent_RenderEventTrigger(); }
                            else { if (Input.GetKeyDown(etEventSelection_Mouse_Input)) etEvent_RenderEventTrigger(); }
                            return;
                        // GetKeyUp is true only on the frame the key is released.
                        case etEventType_KeyboardInternal.KeyUp: //Key Up
                            if (etEventSelection_Mouse_SpecialKeyInput) { if (Input.GetKeyUp(etEventSelection_Mouse_CustomSpecialInput)) etEvent_RenderEventTrigger(); }
                            else { if (Input.GetKeyUp(etEventSelection_Mouse_Input)) etEvent_RenderEventTrigger(); }
                            return;
                        default:
                            return;
                    }
                }
                
                // Whichever cast runs fills rayHit and hit; hit is read only when rayHit is true.
                bool rayHit = false;
                RaycastHit hit = new RaycastHit();

                // Both casts start at this object's position and run along its forward axis.
                if (etEventType_Raycast_Linear)
                    rayHit = Physics.Raycast(transform.position, transform.forward, out hit, etEventType_Raycast_Length);
                else
                    rayHit = Physics.SphereCast(transform.position, etEventType_Raycast_Radius, transform.forward, out hit);

                // A hit starts or continues a contact; a miss can end one.
                if (rayHit)
                {
                    if (!etAllowAllEntities)
                    {
                        //Tag filter -> if ray hits a gameobject with the allowed tag
                        if (hit.collider.tag == etTagForAllowedEntities)
                        {
                            // etRaycastEvent_EntryStorage remembers that the previous frame hit an
                            // allowed object, so an exit can be detected exactly once.
                            if (!etRaycastEvent_EntryStorage)
                                etRaycastEvent_EntryStorage = true;

                            // Stay mode fires on every frame of contact. With one second of
                            // contact at 60 frames per second, the action runs about 60 times,
                            // unless the trigger disables itself after the first.
                            if (etEventType_Raycast == etEventType_RaycastInternal.RaycastStay)
                                etEvent_RenderEventTrigger(hit.transform.gameObject); //Raycast starts touching an object
                        }
                        else
                        {
                            // Hitting an object without the tag counts as leaving, just like
                            // hitting nothing.
                            if (etRaycastEvent_EntryStorage) //Called once when ray exit
                            {
                                if (etEventType_Raycast == etEventType_RaycastInternal.RaycastExit)
                                    etEvent_RenderEventTrigger(); //End of entry detection - Call once on exit

                                // Clearing the flag makes the exit fire only once; otherwise every
                                // later frame without a match would fire it again.
                                etRaycastEvent_EntryStorage = false;
                            }
                        }
                    }
                    else
                    {
                        //All entities -> if ray hits any gameobject
                        if (hit.collider)
                        {
                            // Any collider counts here, so contact lasts as long as the cast hits
                            // anything.
                            if (!etRaycastEvent_EntryStorage)
                                etRaycastEvent_EntryStorage = true;

                            if (etEventType_Raycast == etEventType_RaycastInternal.RaycastStay)
                                etEvent_RenderEventTrigger(hit.transform.gameObject);
                        }
                    
                        else
                        {
                            if (etRaycastEvent_EntryStorage)
                            {
                                if (etEventType_Raycast == etEventType_RaycastInternal.RaycastExit)
                                    etEvent_RenderEventTrigger();

                                etRaycastEvent_EntryStorage = false;
                            }
                        }
                    }
                }
                else
                {
                    // Nothing was hit at all, which ends a contact in the same once-only way as a
                    // tag mismatch.
                    if (etRaycastEvent_EntryStorage)
                    {
                        // The exit passes no sender, so actions that need one fall back to their
                        // fixed references or skip.
                        if (etEventType_Raycast == etEventType_RaycastInternal.RaycastExit)
                            etEvent_RenderEventTrigger();

                            etRaycastEvent_EntryStorage = false;
                    }
                }
            }
            #endregion
        }
        // Trigger events
        private void OnTriggerEnter(Collider other)
        {
            // Only the message chosen in etEventType_Trigger passes this test. Unity sends trigger
            // messages only when at least one of the two objects has a Rigidbody. The other object
            // becomes the sender; a collider on this trigger's own object is skipped.
            if (enabled && etEventSelection == etEventSelection_Internal.Trigger && etEventType_Trigger == etEventType_TriggerInternal.OnTriggerEnter)
            {
                if (other.gameObject == gameObject) return;
                if (etAllowAllEntities) { etEvent_RenderEventTrigger(other.gameObject); return; }
                if (other.tag == etTagForAllowedEntities) { etEvent_RenderEventTrigger(other.gameObject); return; }
            }
        }
        /// <summary>
        /// Stay runs on every physics step while the other collider remains inside, so the action
        /// can fire many times per second.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Trigger && etEventType_Trigger == etEventType_TriggerInternal.OnTriggerStay)
            {
                if (other.gameObject == gameObject) return;
                if (etAllowAllEntities) { etEvent_RenderEventTrigger(other.gameObject); return; }
                if (other.tag == etTagForAllowedEntities) { etEvent_RenderEventTrigger(other.gameObject); return; }
            }
        }
        /// <summary>
        /// Fires once when the other collider leaves the trigger volume.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Trigger && etEventType_Trigger == etEventType_TriggerInternal.OnTriggerExit)
            {
                if (other.gameObject == gameObject) return;
                if (etAllowAllEntities) { etEvent_RenderEventTrigger(other.gameObject); return; }
                if (other.tag == etTagForAllowedEntities) { etEvent_RenderEventTrigger(other.gameObject); return; }
            }
        }
        //Collision Events
        private void OnCollisionEnter(Collision collision)
        {
            // Collision messages need non-trigger colliders and a Rigidbody on at least one side.
            // The other object becomes the sender, filtered by tag unless all entities are
            // allowed.
            if (enabled && etEventSelection == etEventSelection_Internal.Collision && etEventType_Collision == etEventType_CollisionInternal.OnCollisionEnter)
            {
                if (collision.gameObject == gameObject) return;
                if (etAllowAllEntities) { etEvent_RenderEventTrigger(collision.gameObject); return; }
                if (collision.gameObject.tag == etTagForAllowedEntities) { etEvent_RenderEventTrigger(collision.gameObject); return; }
            }
        }
        /// <summary>
        /// Repeats on every physics step while the two bodies stay in contact.
        /// </summary>
        private void OnCollisionStay(Collision collision)
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Collision && etEventType_Collision == etEventType_CollisionInternal.OnCollisionStay)
            {
                if (collision.gameObject == gameObject) return;
                if (etAllowAllEntities) { etEvent_RenderEventTrigger(collision.gameObject); return; }
                if (collision.gameObject.tag == etTagForAllowedEntities) { etEvent_RenderEventTrigger(collision.gameObject); return; }
            }
        }
        /// <summary>
        /// Fires once when the contact ends.
        /// </summary>
        private void OnCollisionExit(Collision collision)
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Collision && etEventType_Collision == etEventType_CollisionInternal.OnCollisionExit)
            {
                if (collision.gameObject == gameObject) return;
                if (etAllowAllEntities) { etEvent_RenderEventTrigger(collision.gameObject); return; }
                if (collision.gameObject.tag == etTagForAllowedEntities) { etEvent_RenderEventTrigger(collision.gameObject); return; }
            }
        }
        //Mouse Events
        private void OnMouseEnter()
        {
            // Mouse mode has no entity filter, and the sender is always this object.
            if (enabled && etEventSelection == etEventSelection_Internal.Mouse && etEventType_Mouse == etEventType_MouseInternal.OnMouseEnter)
                etEvent_RenderEventTrigger(gameObject);
        }
        /// <summary>
        /// OnMouseOver repeats on every frame the pointer stays over the collider.
        /// </summary>
        private void OnMouseOver()
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Mouse && etEventType_Mouse == etEventType_MouseInternal.OnMouseOver)
                etEvent_RenderEventTrigger(gameObject);
        }
        /// <summary>
        /// Fires once when the pointer leaves the collider.
        /// </summary>
        private void OnMouseExit()
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Mouse && etEventType_Mouse == etEventType_MouseInternal.OnMouseExit)
                etEvent_RenderEventTrigger(gameObject);
        }
        /// <summary>
        /// Fires on the frame a mouse button is pressed over the collider.
        /// </summary>
        private void OnMouseDown()
        {
            if (enabled && etEventSelection == etEventSelection_Internal.Mouse && etEventType_Mouse == etEventType_MouseInternal.OnMouseDown)
                etEvent_RenderEventTrigger(gameObject);
        }


        //---------------------------------------------------------------------------------- EVENTS

        // Start every allowed event
        public void etEvent_RenderEventTrigger(GameObject sender = null)
        {
            // sender is the object that caused the event. It is null for keyboard, raycast exit
            // and parameterless calls. After the chosen category runs, the same sender is
            // forwarded to the chained triggers, and then this trigger switches itself off or
            // removes itself if set to.
            switch (etEventSector.etEventActionCategory)
            {
                // TEXT EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Text:
                    {
                        //Set the source variable
                        string _TEXT_SourceText = etEventSector.etTEXT_SourceText;

                        //If text should be read from another behaviour, save that variable
                        if(etEventSector.etEvent_catTEXT_ReadFromBehaviour == true)
                        {
                            // Reflection reads a public field by name. A null target, a missing
                            // field or a null value throws here; the exception is caught and
                            // logged, and etTEXT_SourceText is kept.
                            try
                            {
                                _TEXT_SourceText = etEventSector.etEvent_catTEXT_ReadFromBehaviourTarget.GetType().GetField(etEventSector.etEvent_catTEXT_ReadFromBehaviourVariableProperty).GetValue(etEventSector.etEvent_catTEXT_ReadFromBehaviourTarget).ToString();
                            }
                            catch
                            {
                                Debug.LogError("Event Trigger - Property Settings: Could not read internal property from event. Please check if the current property name exists in the included monobehaviour.");
                            }
                        }

                        // Only the reference matching the chosen type is written; if that
                        // reference is unassigned, nothing changes.
                        switch (etEventSector.etEvent_catTEXT_Type) //Select specific type
                        {
                            //TEXTMESH TYPE
                            case etEventSectorInternal.etEvent_catTEXT_TypeInternal.TextMesh:
                                {
                                    if (etEventSector.etTEXT_TextMesh)
                                    {
                                        etEventSector.etTEXT_TextMesh.text = _TEXT_SourceText;
                                    }
                                    break;
                                }

                            //UI TEXT TYPE
                            case etEventSectorInternal.etEvent_catTEXT_TypeInternal.UIText:
                                {
                                    if (etEventSector.etTEXT_UIText)
                                    {
                                        etEventSector.etTEXT_UIText.text = _TEXT_SourceText;
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }

                // IMAGE [TEXTURE] EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Image:
                    {
                        // Every Image mode needs the source texture; without it the whole category
                        // is skipped.
                        if (etEventSector.etIMAGE_SourceTexture) //If the internal parameters are not null, then continue
                        {
                            switch (etEventSector.etEvent_catIMAGE_Type) //Select specific type
                            {
                                //UI IMAGE TYPE
                                case etEventSectorInternal.etEvent_catIMAGE_TypeInternal.UIImage:
                                    {
                                        // Sprite.Create builds a new sprite covering the whole
                                        // texture, with its pivot at the bottom-left corner. A 256
                                        // by 128 texture gives the rect (0, 0, 256, 128). Each
                                        // call creates another sprite.
                                        if (etEventSector.etIMAGE_UIImage)
                                            etEventSector.etIMAGE_UIImage.sprite = Sprite.Create(etEventSector.etIMAGE_SourceTexture, new Rect(Vector2.zero, new Vector2(etEventSector.etIMAGE_SourceTexture.width, etEventSector.etIMAGE_SourceTexture.height)), Vector2.zero);
                                        break;
                                    }

                                //SPRITE TYPE
                                case etEventSectorInternal.etEvent_catIMAGE_TypeInternal.Sprite:
                                    {
                                        if (etEventSector.etIMAGE_Sprite)
                                        {
                                            etEventSector.etIMAGE_Sprite.sprite = Sprite.Create(etEventSector.etIMAGE_SourceTexture
                                                , new Rect(Vector2.zero, new Vector2(etEventSector.etIMAGE_SourceTexture.width, etEventSector.etIMAGE_SourceTexture.height))
                                                , Vector2.zero);
                                        }
                                        break;
                                    }

                                //TEXTURE TYPE
                                case etEventSectorInternal.etEvent_catIMAGE_TypeInternal.Texture:
                                    {
                                        // Reading renderer.material gives that renderer its own
                                        // material instance, so only this renderer shows the new
                                        // texture.
                                        if (etEventSector.etIMAGE_Texture)
                                        {
                                            etEventSector.etIMAGE_Texture.material.mainTexture = etEventSector.etIMAGE_SourceTexture;
                                        }
                                        else if (etEventSector.etIMAGE_UIImage)
                                        {
                                            // Without a mesh renderer, Texture mode falls back to
                                            // the UI Image.
                                            etEventSector.etIMAGE_UIImage.sprite = Sprite.Create(etEventSector.etIMAGE_SourceTexture, new Rect(Vector2.zero, new Vector2(etEventSector.etIMAGE_SourceTexture.width, etEventSector.etIMAGE_SourceTexture.height)), Vector2.zero);
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                        break;
                    }

                // INSTANTIATE EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Instantiate:
                    {
                        //Check if there are any instantiations
                        if (etEventSector.etEvent_catInstantiate_countOfInstantiations >= 1)
                        {
                            //Instant Instantiation - Disable event and spawn without IEnumerator
                            if (etDisableEventTriggerAfterAction == true || etDestroyEventTriggerAfterAction == true)
                            {
                                // The number of copies is in
                                // etEvent_catInstantiate_countOfInstantiations. With disable or
                                // destroy after action set, the trigger stops or is removed at the
                                // end of this call, so every copy is made here at once and the
                                // interval is not used. A count of 3 gives three copies in the
                                // same frame.
                                for (int i = 0; i < etEventSector.etEvent_catInstantiate_countOfInstantiations; i++)
                                {
                                    GameObject _Object = null;
                                    // Position and rotation fall back to the world origin and
                                    // identity when there is neither a spawn point nor a sender.
                                    Vector3 _pos = Vector3.zero;
                                    Quaternion _rot = Quaternion.identity;

                                    //Initial Transform
                                    if (etEventSector.etEvent_catInstantiate_LocationToInstantiate)
                                    {
                                        // A fixed spawn point wins over the sender.
                                        _pos = etEventSector.etEvent_catInstantiate_LocationToInstantiate.position;
                                        _rot = etEventSector.etEvent_catInstantiate_LocationToInstantiate.rotation;
                                    }
                                    else if (sender)
                                    {
                                        // Only the first child is used. With LocateToHisChild set
                                        // and no children, the sender's own transform is used.
                                        if (etEventSector.etEvent_catInstantiate_LocateToHisChild == true && sender.transform.childCount > 0 && sender.transform.GetChild(0) != null)
                                        {
                                            _pos = sender.transform.GetChild(0).position;
                                            _rot = sender.transform.GetChild(0).rotation;
                                        }
                                        else
                                        {
                                            _pos = sender.transform.position;
                                            _rot = sender.transform.rotation;
                                        }
                                    }
                                    else
                                    {
                                        // Spawning still continues, at the world origin.
                                        Debug.LogError("Essential Kit - Event Trigger - Sender is null!");
                                    }

                                    //Spawn Target
                                    if (etEventSector.etEvent_catInstantiate_TriggeredObject)
                                    {
                                        // Copying the sender duplicates the whole triggering
                                        // object with all its components. With a null sender,
                                        // Instantiate throws.
                                        _Object = Instantiate(sender, _pos, _rot);
                                    }
                                    else
                                    {
                                        // Instantiate names the copy after its source with
                                        // "(Clone)" appended. The name line below drops that
                                        // suffix by reusing the source's name.
                                        _Object = Instantiate(etEventSector.etEvent_catInstantiate_SourceToInstantiate, _pos, _rot);
                                    }

                                    //End point - Parenting
                                    if (etEventSector.etEvent_catInstantiate_ParentToInstantiate)
                                    {
                                        // Assigning parent keeps the world pose, and the next two
                                        // lines set it again to the spawn pose.
                                        _Object.transform.parent = etEventSector.etEvent_catInstantiate_ParentToInstantiate;

                                        _Object.transform.position = _pos;
                                        _Object.transform.rotation = _rot;

                                        // A parent with a negative y scale flips the copy's whole
                                        // local scale: (1, 1, 1) becomes (-1, -1, -1).
                                        if (_Object.transform.parent.localScale.y < 0)
                                            _Object.transform.localScale = _Object.transform.localScale * -1;
                                    }

                                    //Save the parent's name
                                    _Object.name = etEventSector.etEvent_catInstantiate_TriggeredObject ? sender.name : etEventSector.etEvent_catInstantiate_SourceToInstantiate.name;

                                    //Integrated Destroy Management
                                    if (etEventSector.etEvent_catInstantiate_DestroyInInterval)
                                        Destroy(_Object, etEventSector.etEvent_catInstantiate_DestroyInterval);

                                    //Additional Force
                                    if (etEventSector.etEvent_catInstantiate_AdditionalForce)
                                    {
                                        // A Rigidbody is added only if missing, so the push also
                                        // works on copies of objects without physics.
                                        if (!_Object.GetComponent<Rigidbody>())
                                            _Object.AddComponent<Rigidbody>();

                                        // In direction mode, 100 along a transform whose forward
                                        // is (0, 0, 1) gives (0, 0, 100). With direction mode off
                                        // and the default vector, the push is (0, 100, 0).
                                        _Object.GetComponent<Rigidbody>().AddForce((etEventSector.etEvent_catInstantiate_ForceDirectionMode ? etEventSector.etEvent_catInstantiate_ForceDirection.transform.forward : etEventSector.etEvent_catInstantiate_ForceDirectionVec) * etEventSector.etEvent_catInstantiate_ForceValue);
                                    }
                                }
                            }

                            //Internal Interval Start
                            else
                                StartCoroutine(InstantiateManager(sender));
                        }

                        //Interval - Single Instantiation
                        else
                        {
                            // A count below 1 switches to one copy per allowed call. The first
                            // call only starts the wait, a call after the wait ends makes one
                            // copy, and the call after that starts the next wait. With a 2 s
                            // interval and an event firing every frame, copies appear at about 2
                            // s, 4 s and so on.
                            if (canInstantiate == false && corStart == false)
                                StartCoroutine(SingleInstantiationInterval());

                            // Only the coroutine sets canInstantiate, so nothing spawns on the
                            // call that starts the wait. After the copy, the flag is cleared so
                            // that a later call starts a new wait.
                            if (canInstantiate)
                            {
                                GameObject _Object = null;
                                Vector3 _pos = Vector3.zero;
                                Quaternion _rot = Quaternion.identity;

                                //Initial Transform
                                if (etEventSector.etEvent_catInstantiate_LocationToInstantiate)
                                {
                                    // Placement, parenting, naming and force below follow the
                                    // instant loop, for a single copy.
                                    _pos = etEventSector.etEvent_catInstantiate_LocationToInstantiate.position;
                                    _rot = etEventSector.etEvent_catInstantiate_LocationToInstantiate.rotation;
                                }
                                else if (sender)
                                {
                                    if (etEventSector.etEvent_catInstantiate_LocateToHisChild == true && sender.transform.childCount > 0 && sender.transform.GetChild(0) != null)
                                    {
                                        _pos = sender.transform.GetChild(0).position;
                                        _rot = sender.transform.GetChild(0).rotation;
                                    }
                                    else
                                    {
                                        _pos = sender.transform.position;
                                        _rot = sender.transform.rotation;
                                    }
                                }
                                else
                                {
                                    Debug.LogError("Essential Kit - Event Trigger - Sender is null!");
                                }

                                //Spawn Target
                                if (etEventSector.etEvent_catInstantiate_TriggeredObject)
                                {
                                    _Object = Instantiate(sender, _pos, _rot);
                                }
                                else
                                {
                                    _Object = Instantiate(etEventSector.etEvent_catInstantiate_SourceToInstantiate, _pos, _rot);
                                }



                                //End point - Parenting
                                if (etEventSector.etEvent_catInstantiate_ParentToInstantiate)
                                {
                                    _Object.transform.parent = etEventSector.etEvent_catInstantiate_ParentToInstantiate;

                                    _Object.transform.position = _pos;
                                    _Object.transform.rotation = _rot;

                                    if (_Object.transform.parent.localScale.y < 0)
                                        _Object.transform.localScale = _Object.transform.localScale * -1;
                                }

                                //Save the parent's name
                                _Object.name = etEventSector.etEvent_catInstantiate_TriggeredObject ? sender.name : etEventSector.etEvent_catInstantiate_SourceToInstantiate.name;

                                //Integrated Destroy Management
                                if (etEventSector.etEvent_catInstantiate_DestroyInInterval)
                                    Destroy(_Object, etEventSector.etEvent_catInstantiate_DestroyInterval);

                                //Additional Force
                                if (etEventSector.etEvent_catInstantiate_AdditionalForce)
                                {
                                    if (!_Object.GetComponent<Rigidbody>())
                                        _Object.AddComponent<Rigidbody>();
                                    
                                    // Same direction choice as the instant loop, written as two
                                    // separate calls.
                                    if(etEventSector.etEvent_catInstantiate_ForceDirectionMode == true)
                                        _Object.GetComponent<Rigidbody>().AddForce(etEventSector.etEvent_catInstantiate_ForceDirection.transform.forward * etEventSector.etEvent_catInstantiate_ForceValue);
                                    else
                                        _Object.GetComponent<Rigidbody>().AddForce(etEventSector.etEvent_catInstantiate_ForceDirectionVec * etEventSector.etEvent_catInstantiate_ForceValue);
                                }

                                //Interval
                                canInstantiate = false;
                            }
                        }

                        break;
                    }

                //COLOR EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Color:
                    {
                        // Each mode writes only its own reference and skips when that reference is
                        // unassigned.
                        switch (etEventSector.etEvent_catCOLOR_Type) //Select specific type
                        {
                            //UI IMAGE TYPE
                            case etEventSectorInternal.etEvent_catCOLOR_TypeInternal.UIImage:
                                {
                                    if (etEventSector.etCOLOR_UIImage) // assign color on UI Image 
                                    {
                                        etEventSector.etCOLOR_UIImage.color = etEventSector.etEvent_catColor_ChangeToColor;
                                    }
                                    break;
                                }

                            //MESH RENDERER TYPE
                            case etEventSectorInternal.etEvent_catCOLOR_TypeInternal.MeshRenderer:
                                {
                                    //Triggered GameObject
                                    if(etEventSector.etEvent_catCOLOR__TriggeredObject == true && sender && sender.GetComponent<Renderer>() && sender.GetComponent<Renderer>().material)
                                    {
                                        // Renderer.material makes an instance for that renderer,
                                        // so only the sender changes color, whatever kind of
                                        // Renderer it has.
                                        sender.GetComponent<Renderer>().material.color = etEventSector.etEvent_catColor_ChangeToColor;
                                    }

                                    //Static GameObject
                                    else if (etEventSector.etCOLOR_MRenderer)  // assign color on the assigned Mesh Renderer
                                    {
                                        // Used when the sender option is off, the sender is null,
                                        // or the sender has no Renderer.
                                        etEventSector.etCOLOR_MRenderer.material.color = etEventSector.etEvent_catColor_ChangeToColor;
                                    }
                                    break;
                                }

                            //TEXTMESH TYPE
                            case etEventSectorInternal.etEvent_catCOLOR_TypeInternal.TextMesh:
                                {
                                    if (etEventSector.etCOLOR_TextMesh)
                                    {
                                        etEventSector.etCOLOR_TextMesh.color = etEventSector.etEvent_catColor_ChangeToColor;
                                    }
                                    break;
                                }

                            //UI TEXT TYPE
                            case etEventSectorInternal.etEvent_catCOLOR_TypeInternal.UIText:
                                {
                                    if (etEventSector.etCOLOR_UIText)
                                    {
                                        etEventSector.etCOLOR_UIText.color = etEventSector.etEvent_catColor_ChangeToColor;
                                    }
                                    break;
                                }

                            //MATERIAL TYPE
                            case etEventSectorInternal.etEvent_catCOLOR_TypeInternal.Material:
                                {
                                    if (etEventSector.etCOLOR_Material)
                                    {
                                        // This changes the material object itself, so every
                                        // renderer that shares it changes color at once.
                                        etEventSector.etCOLOR_Material.color = etEventSector.etEvent_catColor_ChangeToColor;
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }

                // DESTROY EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Destroy:
                    {
                        //If sender is set as target, then destroy it
                        if (etEventSector.etEvent_catDestroy__TriggeredObject && sender)
                        {
                            // With the sender option on but a null sender, the code falls through
                            // to the target array instead of doing nothing.
                            Destroy(sender, etEventSector.etEvent_catDestory_Interval);
                        }
                        else
                        {
                            //If internal destory array is not empty, then continue in destroying each object
                            if (etEventSector.etEvent_catDestroy_DestroyTargetObjects.Length != 0)
                            {
                                // Every target gets the same delay; a delay of 1.5 removes all of
                                // them 1.5 seconds from now.
                                foreach (GameObject _target in etEventSector.etEvent_catDestroy_DestroyTargetObjects)
                                {
                                    Destroy(_target, etEventSector.etEvent_catDestory_Interval);
                                }
                            }
                        }
                        break;
                    }

                // ACTIVATION EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Activation:
                    {
                        //If is not set as Trigger, then simple activate objects
                        if (!etEventSector.etEvent_catActivation__TriggeredObject)
                        {
                            //If internal activation array is not empty, then continue in activating each object
                            if (etEventSector.etEvent_catActivation_ActivateTargetObjects.Length != 0)
                            {
                                // Activation runs before deactivation, so an object listed in both
                                // arrays ends inactive.
                                foreach (GameObject _target in etEventSector.etEvent_catActivation_ActivateTargetObjects)
                                {
                                    _target.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            // With a null sender, the sender option does nothing; the target array
                            // is not used as a fallback here.
                            if (sender)
                            {
                                //Use Trigger caller object as target for activation
                                sender.SetActive(true);
                            }
                        }

                        //-- DEACTIVATION EVENTS
                        //If is not set as Trigger, then simple deactivate objects
                        if (!etEventSector.etEvent_catDeActivation__TriggeredObject)
                        {
                            //If internal deactivation array is not empty, then continue in deactivating each object
                            if (etEventSector.etEvent_catActivation_DeActivateTargetObjects.Length != 0)
                            {
                                // Runs after activation in the same call.
                                foreach (GameObject _target in etEventSector.etEvent_catActivation_DeActivateTargetObjects)
                                {
                                    _target.SetActive(false);
                                }
                            }
                        }
                        else
                        {
                            // If both sender options are on, the sender is activated and then
                            // deactivated, so it ends inactive.
                            if (sender)
                            {
                                //Use Trigger caller object as target for deactivation
                                sender.SetActive(false);
                            }
                        }
                        break;
                    }

                // TRANSFORM EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Transform:
                    {
                        // _CachedPos stays at zero unless offset movement applies, so in every
                        // other case MoveToLocation acts as an absolute world position.
                        Vector3 _CachedPos = Vector3.zero;
                        //IsCustomTransform set as a Transform Target
                        if (etEventSector.etEvent_catTransform_UseObjectAsTransform)
                        {
                            //Starting a new track
                            if (etEventSector.etEvent_catTransform_KeepLocation == false)
                                etEventSector.etEvent_catTransform_MoveToLocation = etEventSector.etEvent_catTransform_CustomTransform.position;

                            // Each copy overwrites the stored settings in etEventSector, so the
                            // last copied values remain if UseObjectAsTransform is later switched
                            // off.
                            if (etEventSector.etEvent_catTransform_KeepRotation == false)
                                etEventSector.etEvent_catTransform_RotateToRotation = etEventSector.etEvent_catTransform_CustomTransform.rotation.eulerAngles;

                            if (etEventSector.etEvent_catTransform_KeepScale == false)
                                etEventSector.etEvent_catTransform_Scale = etEventSector.etEvent_catTransform_CustomTransform.localScale;
                        }
                        else
                        {
                            //Location = CurrentLocation (Vector3) + Location (Vector3)
                            if (etEventSector.etEvent_catTransform_SetLocationByOffsetMovemet)
                            {
                                // Offset example: a target at (2, 0, 5) with MoveToLocation (0, 1,
                                // 0) moves to (2, 1, 5), and the next call moves it to (2, 2, 5).
                                if (etEventSector.etEvent_catTransform_KeepLocation == false)
                                {
                                    Transform _offsetOrigin = null;
                                    if (!etEventSector.etEvent_catTransform__TriggeredObject)
                                    {
                                        if (etEventSector.etEvent_catTransform_TargetTransform)
                                        {
                                            _offsetOrigin = etEventSector.etEvent_catTransform_TargetTransform.transform;
                                        }
                                    }
                                    else
                                    {
                                        if (sender)
                                        {
                                            _offsetOrigin = sender.transform;
                                        }
                                    }
                                    // With no target and no sender, the origin stays zero and the
                                    // offset becomes an absolute position.
                                    if (_offsetOrigin)
                                        _CachedPos = _offsetOrigin.position;
                                }
                            }
                        }


                        //========================= Transform Management ======================//

                        //If Interpolator is enabled -> start manager
                        if (etEventSector.etEvent_catTransform_EnableLinearInterpolation == true)
                        {
                            // The origin is passed in as computed now, so the interpolation aims
                            // at this offset even if the object moves meanwhile.
                            StartCoroutine(TransformManager_Interpolation(sender, _CachedPos));
                            // This break leaves the category switch. It skips the instant
                            // assignment below, but the chained triggers and the disable or
                            // destroy steps still run at once.
                            break;
                        }

                        //If sender is set as target, then use him and keep location if not set
                        if (!etEventSector.etEvent_catTransform__TriggeredObject)
                        {
                            // With no target assigned, nothing moves.
                            if (etEventSector.etEvent_catTransform_TargetTransform)
                            {
                                if (etEventSector.etEvent_catTransform_KeepLocation == false)
                                    etEventSector.etEvent_catTransform_TargetTransform.position = _CachedPos + etEventSector.etEvent_catTransform_MoveToLocation;
                                // Rotation is set in world space from Euler angles; (0, 90, 0)
                                // turns the object's forward axis to world +X.
                                if (etEventSector.etEvent_catTransform_KeepRotation == false)
                                    etEventSector.etEvent_catTransform_TargetTransform.rotation = Quaternion.Euler(etEventSector.etEvent_catTransform_RotateToRotation);
                                if (etEventSector.etEvent_catTransform_KeepScale == false)
                                    etEventSector.etEvent_catTransform_TargetTransform.localScale = etEventSector.etEvent_catTransform_Scale;
                            }
                        }
                        else
                        {
                            // Sender mode applies the same three writes to the object that caused
                            // the event; a null sender moves nothing.
                            if (sender)
                            {
                                if (etEventSector.etEvent_catTransform_KeepLocation == false)
                                    sender.transform.position = _CachedPos + etEventSector.etEvent_catTransform_MoveToLocation;
                                if (etEventSector.etEvent_catTransform_KeepRotation == false)
                                    sender.transform.rotation = Quaternion.Euler(etEventSector.etEvent_catTransform_RotateToRotation);
                                if (etEventSector.etEvent_catTransform_KeepScale == false)
                                    sender.transform.localScale = etEventSector.etEvent_catTransform_Scale;
                            }
                        }
                        break;
                    }

                // SETPARENT EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.SetParent:
                    {
                        // Assigning parent keeps the world pose; the optional resets then work in
                        // the new parent's local space.
                        if (!etEventSector.etEvent_catSetParent__TriggeredObject)
                        {
                            if (etEventSector.etEvent_catSetParent_TargetTransform)
                            {
                                if (!etEventSector.etEvent_catSetParent_TargetTransformForParenting)
                                    etEventSector.etEvent_catSetParent_TargetTransform.parent = null;
                                else
                                    etEventSector.etEvent_catSetParent_TargetTransform.parent = etEventSector.etEvent_catSetParent_TargetTransformForParenting;

                                if (etEventSector.etEvent_catSetParent_ResetLocalPosition)
                                    etEventSector.etEvent_catSetParent_TargetTransform.localPosition = Vector3.zero;
                                if (etEventSector.etEvent_catSetParent_ResetLocalRotation)
                                    etEventSector.etEvent_catSetParent_TargetTransform.localRotation = Quaternion.identity;
                                if (etEventSector.etEvent_catSetParent_ResetLocalScale)
                                    etEventSector.etEvent_catSetParent_TargetTransform.localScale = Vector3.one;
                            }
                        }
                        else
                        {
                            // Same steps applied to the sender; a null sender is skipped.
                            if (sender)
                            {
                                if (!etEventSector.etEvent_catSetParent_TargetTransformForParenting)
                                    sender.transform.parent = null;
                                else
                                    sender.transform.parent = etEventSector.etEvent_catSetParent_TargetTransformForParenting;

                                if (etEventSector.etEvent_catSetParent_ResetLocalPosition)
                                    sender.transform.localPosition = Vector3.zero;
                                if (etEventSector.etEvent_catSetParent_ResetLocalRotation)
                                    sender.transform.localRotation = Quaternion.identity;
                                if (etEventSector.etEvent_catSetParent_ResetLocalScale)
                                    sender.transform.localScale = Vector3.one;

                                // A sender that moves itself is lifted 0.3 units in world space
                                // after reparenting.
                                if (sender.GetComponentInChildren<EssKIT_Movement>())
                                {
                                    // Example: with a parent at (4, 0, 1) and the local position
                                    // reset, the sender first sits at (4, 0, 1) and is then raised
                                    // to (4, 0.3, 1).
                                    sender.transform.position += Vector3.up * 0.3f;
                                    // GetComponentInChildren also searches the sender itself, so
                                    // the EssKIT_Movement found may sit on the sender or on one of
                                    // its children.
                                    sender.GetComponentInChildren<EssKIT_Movement>().Moving = false;
                                }
                            }
                        }
                        break;
                    }

                // ANIMATION EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Animation:
                    {
                        //If Target is not Triggered Object, then play selected animation
                        if (!etEventSector.etEvent_catAnimation__TriggeredObject && etEventSector.etEvent_catAnimation_TargetObjectWithAnim)
                        {
                            //If SPecific animation is true, then play that assigned animation
                            if (etEventSector.etEvent_catAnimation_SpecificAnimation && etEventSector.etEvent_catAnimation_AnimationToPlay)
                            {
                                // Play with a clip name plays the state of that name in the target
                                // Animation, so the clip must have been added to it.
                                etEventSector.etEvent_catAnimation_TargetObjectWithAnim.Play(etEventSector.etEvent_catAnimation_AnimationToPlay.name);
                            }
                            else if (etEventSector.etEvent_catAnimation_TargetObjectWithAnim.GetComponent<Animation>())
                            {
                                // Play without arguments plays the component's default clip.
                                etEventSector.etEvent_catAnimation_TargetObjectWithAnim.Play();
                            }
                        }
                        else if (sender)
                        {
                            //If SPecific animation is true, then play that assigned animation
                            if (etEventSector.etEvent_catAnimation_SpecificAnimation && etEventSector.etEvent_catAnimation_AnimationToPlay && sender.GetComponent<Animation>())
                            {
                                // This branch also runs when no target component is assigned, so
                                // the sender's Animation plays even with the triggered-object
                                // option off.
                                sender.GetComponent<Animation>().Play(etEventSector.etEvent_catAnimation_AnimationToPlay.name);
                            }
                            else if (sender.GetComponent<Animation>())
                            {
                                sender.GetComponent<Animation>().Play();
                            }
                        }
                        break;
                    }

                // RIGIDBODY EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Rigidbody:
                    {
                        //If ComponentSwitcher is Triggered, then save current sender GO
                        if(etEventSector.RigidbodyForEvent.TriggeredObject && sender && sender.GetComponent<Rigidbody>())
                        {
                            // The sender's body is stored into Target and stays there, so later
                            // calls without a usable sender keep acting on it.
                            etEventSector.RigidbodyForEvent.Target = sender.GetComponent<Rigidbody>();
                        }

                        //Always Set Physic Actions
                        etEventSector.RigidbodyForEvent.Target.useGravity = etEventSector.RigidbodyForEvent.useGravity;
                        // Precondition: Target was assigned in the inspector or filled from a
                        // sender above, because from here on it is used directly.
                        etEventSector.RigidbodyForEvent.Target.isKinematic = etEventSector.RigidbodyForEvent.isKinematic;

                        //Add Force
                        if(etEventSector.RigidbodyForEvent.AddForceToDirection != Vector3.zero)
                        {
                                // Example: a direction of (0, 1, 0) and a Force of 10 give
                                // AddForce((0, 10, 0)) in the default force mode.
                                etEventSector.RigidbodyForEvent.Target.AddForce(etEventSector.RigidbodyForEvent.AddForceToDirection * etEventSector.RigidbodyForEvent.Force);
                        }

                        //Add Torque
                        if (etEventSector.RigidbodyForEvent.AddTorqueToDirection != Vector3.zero)
                        {
                            // Torque uses the same Force factor: (0, 0, 2) with Force 10 gives (0,
                            // 0, 20).
                            etEventSector.RigidbodyForEvent.Target.AddTorque(etEventSector.RigidbodyForEvent.AddTorqueToDirection * etEventSector.RigidbodyForEvent.Force);
                        }

                        //Add Force With Rotation
                        if(etEventSector.RigidbodyForEvent.AddForceToDirectionObject)
                        {
                            // This third push adds to the other two; all of them apply in the same
                            // call when set.
                            etEventSector.RigidbodyForEvent.Target.AddForce(etEventSector.RigidbodyForEvent.AddForceToDirectionObject.forward * etEventSector.RigidbodyForEvent.Force);
                        }



                        //Constraints Management
                        if (etEventSector.RigidbodyForEvent.LockXPosition) etEventSector.RigidbodyForEvent.Target.constraints |= RigidbodyConstraints.FreezePositionX;
                        // |= only adds locks. A lock set by an earlier call or in the inspector
                        // stays even if its box here is unchecked.
                        if (etEventSector.RigidbodyForEvent.LockYPosition) etEventSector.RigidbodyForEvent.Target.constraints |= RigidbodyConstraints.FreezePositionY;
                        if (etEventSector.RigidbodyForEvent.LockZPosition) etEventSector.RigidbodyForEvent.Target.constraints |= RigidbodyConstraints.FreezePositionZ;

                        if (etEventSector.RigidbodyForEvent.LockXRotation) etEventSector.RigidbodyForEvent.Target.constraints |= RigidbodyConstraints.FreezeRotationX;
                        if (etEventSector.RigidbodyForEvent.LockYRotation) etEventSector.RigidbodyForEvent.Target.constraints |= RigidbodyConstraints.FreezeRotationY;
                        if (etEventSector.RigidbodyForEvent.LockZRotation) etEventSector.RigidbodyForEvent.Target.constraints |= RigidbodyConstraints.FreezeRotationZ;
                        break;
                    }

                // OPENWEBSITE EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.OpenWeb:
                    {
                        // Null or empty addresses are skipped; any other address goes to
                        // Application.OpenURL unchanged.
                        if (!string.IsNullOrEmpty(etEventSector.etEvent_catOpenWeb_WebAddress))
                        {
                            Application.OpenURL(etEventSector.etEvent_catOpenWeb_WebAddress);
                        }
                        break;
                    }

                // SAVELOAD EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.SaveLoad:
                    {
                        //Save value
                        if (etEventSector.etEvent_catSaveLoad_Save)
                        {
                            // Saving stores the field's ToString text. Unlike the Text and Custom
                            // categories, nothing here catches exceptions, so a missing behaviour
                            // or field stops the whole call before the chain and disable steps.
                            PlayerPrefs.SetString(etEventSector.etEvent_catSaveLoad_KeyName, etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).GetValue(etEventSector.etEvent_catSaveLoad_Behaviour).ToString());
                        }
                        //Load Value
                        else
                        {
                            // PlayerPrefs.GetString returns an empty string for a missing key, so
                            // a key that was never saved logs a message and leaves the field
                            // unchanged.
                            if (!string.IsNullOrEmpty(PlayerPrefs.GetString(etEventSector.etEvent_catSaveLoad_KeyName)))
                            {
                                //STRING TYPE
                                if (etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).GetValue(etEventSector.etEvent_catSaveLoad_Behaviour).GetType() == typeof(string))
                                {
                                    // The field's current value decides the parse. Only string,
                                    // int and float are handled; a field of any other type is left
                                    // unchanged without a message.
                                    etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).SetValue(etEventSector.etEvent_catSaveLoad_Behaviour, PlayerPrefs.GetString(etEventSector.etEvent_catSaveLoad_KeyName));
                                }
                                //INT TYPE
                                else if (etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).GetValue(etEventSector.etEvent_catSaveLoad_Behaviour).GetType() == typeof(int))
                                {
                                    // int.Parse throws on text that is not a whole number, such as
                                    // "2.5", and that stops the whole call.
                                    etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).SetValue(etEventSector.etEvent_catSaveLoad_Behaviour, int.Parse(PlayerPrefs.GetString(etEventSector.etEvent_catSaveLoad_KeyName)));
                                }
                                //FLOAT TYPE
                                else if (etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).GetValue(etEventSector.etEvent_catSaveLoad_Behaviour).GetType() == typeof(float))
                                {
                                    // float.Parse reads the stored text back; the field must
                                    // already hold a float for this branch to be chosen.
                                    etEventSector.etEvent_catSaveLoad_Behaviour.GetType().GetField(etEventSector.etEvent_catSaveLoad_BehaviourVariable).SetValue(etEventSector.etEvent_catSaveLoad_Behaviour, float.Parse(PlayerPrefs.GetString(etEventSector.etEvent_catSaveLoad_KeyName)));
                                }
                            }
                            else
                            {
                                // Logged as a normal message, not an error, with the key name in
                                // brackets.
                                Debug.Log("Essential Kit - Event Trigger Load: Value is empty [" + etEventSector.etEvent_catSaveLoad_KeyName + "]");
                            }
                        }
                        break;
                    }

                // LOADLEVEL EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.LoadLevel:
                    {
                        //Load given level, otherwise restart current level
                        if (!etEventSector.etEvent_catLoadLevel_LoadedLevel)
                        {
                            // Without the reload flag, the scene is loaded by the configured name.
                            // With the default empty name there is no scene to load.
                            try
                            {
                                // The scene load completes in the next frame, so the chain and
                                // disable steps below still run first.
                                SceneManager.LoadScene(etEventSector.etEvent_catLoadLevel_LevelName, LoadSceneMode.Single);
                            }
                            catch
                            {
                                // Any exception from the load is caught and logged, so the chain
                                // below still runs.
                                Debug.Log("Essential Kit - Event Trigger: The level doesn't exist. Please check your BuildSettings properly.");
                            }
                        }
                        else
                        {
                            // Reloading by the active scene's name restarts the current level.
                            SceneManager.LoadScene(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
                        }
                        break;
                    }

                // UNITYEVENT
                case etEventSectorInternal.etEventActionCategoryInternal.UnityEvent:
                    {
                        //If UnityEvent exists, then proceed it
                        if (etEventSector.etEvent_catUnityEvent_Event != null)
                        {
                            // Invoke calls every listener in order, both those added in the
                            // inspector and those added from code.
                            etEventSector.etEvent_catUnityEvent_Event.Invoke();
                        }
                        break;
                    }

                // CUSTOM EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Custom:
                    {
                        try
                        {
                            // Everything in this category sits inside one try block, so any
                            // failure ends the category with a logged error and the chain below
                            // still runs.
                            MonoBehaviour _TargetBehaviour = null;

                            if (etEventSector.etEvent_catCustom_GetFromTriggered)
                            {
                                // GetComponent(string) looks the component up by its type name. A
                                // null sender or a missing component makes a later call throw,
                                // which the catch logs.
                                _TargetBehaviour = (MonoBehaviour)sender.GetComponent(etEventSector.etEvent_catCustom_TargetNameBehaviour);
                            }
                            else
                            {
                                // Fixed behaviour from the inspector, used when the sender is not
                                // the source.
                                _TargetBehaviour = etEventSector.etEvent_catCustom_TargetBehaviour;
                            }

                            //Call public method
                            if (etEventCustom == etEventCustom_Internal.CallPublicMethod)
                            {
                                MethodInfo _TargetMethod = null;
                                // GetMethods returns public methods only, including inherited
                                // ones. The first one with a matching name is taken, so with
                                // overloads whichever comes first is used.
                                foreach (MethodInfo method in _TargetBehaviour.GetType().GetMethods())
                                {
                                    if (method.Name == etEventSector.etEvent_catCustom_PropertyName)
                                    {
                                        _TargetMethod = method;
                                        break;
                                    }
                                }
                                // Invoke passes no arguments, so a method with parameters throws
                                // and the catch below logs it.
                                if (_TargetMethod != null)
                                    _TargetMethod.Invoke(_TargetBehaviour, null);
                                else
                                    Debug.LogError("Event Trigger - Property Settings: method could not be found");
                            }
                            //LEFT Equal RIGHT
                            else
                            {
                                //STRING
                                if (_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).GetType() == typeof(string))
                                {
                                    // The field's current runtime type picks the branch, so a
                                    // string field holding null throws on GetType and the catch
                                    // logs it.
                                    if (etEventCustom == etEventCustom_Internal.EqualVariable)
                                    {
                                        // Equal assigns the text unchanged.
                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, etEventSector.etEvent_catCustom_PropertyValue);
                                    }
                                    else if (etEventCustom == etEventCustom_Internal.AddToVariable)
                                    {
                                        string _CT = _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).ToString();
                                        // Add appends the text: "Lv" plus "1" becomes "Lv1".
                                        _CT += etEventSector.etEvent_catCustom_PropertyValue;

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _CT);
                                    }
                                    else if (etEventCustom == etEventCustom_Internal.TakeFromVariable)
                                    {
                                        string _CT = _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).ToString();
                                        // Take removes as many trailing characters as the value
                                        // has, without comparing their content. "Score: 120"
                                        // taking "20" gives "Score: 1", and taking any three
                                        // characters leaves "Score: ". A value longer than the
                                        // field leaves the field unchanged.
                                        if (_CT.Length >= etEventSector.etEvent_catCustom_PropertyValue.Length)
                                            //First -> Remove given String value from string value
                                            _CT = _CT.Substring(0, _CT.Length - etEventSector.etEvent_catCustom_PropertyValue.Length);
                                        //Second -> set variable
                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _CT);
                                    }
                                }

                                //INT
                                if (_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).GetType() == typeof(int))
                                {
                                    if (etEventCustom == etEventCustom_Internal.EqualVariable)
                                    {
                                        int _val = 0;
                                        // TryParse leaves 0 when the text is not a whole number,
                                        // so a bad value sets the field to 0.
                                        int.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _val);
                                    }
                                    else if (etEventCustom == etEventCustom_Internal.AddToVariable)
                                    {
                                        int _ct = 0;
                                        // The field is read back through ToString and parsed again
                                        // rather than cast.
                                        int.TryParse(_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).ToString(), out _ct);
                                        int _val = 0;
                                        int.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);

                                        // Example: a field of 5 plus "3" gives 8, and an
                                        // unparsable value adds 0. The addition runs unchecked, so
                                        // going past int.MaxValue wraps to a negative number.
                                        _ct += _val;

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _ct);
                                    }
                                    else if (etEventCustom == etEventCustom_Internal.TakeFromVariable)
                                    {
                                        int _ct = 0;
                                        int.TryParse(_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).ToString(), out _ct);
                                        int _val = 0;
                                        int.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);

                                        // Example: a field of 5 taking "3" gives 2; the result may
                                        // go below zero.
                                        _ct -= _val;

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _ct);
                                    }
                                }

                                //FLOAT
                                if (_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).GetType() == typeof(float))
                                {
                                    if (etEventCustom == etEventCustom_Internal.EqualVariable)
                                    {
                                        float _val = 0;
                                        // float.TryParse uses the current culture's decimal
                                        // separator, and a failed parse sets the field to 0.
                                        float.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _val);
                                    }
                                    else if (etEventCustom == etEventCustom_Internal.AddToVariable)
                                    {
                                        float _ct = 0;
                                        float.TryParse(_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).ToString(), out _ct);
                                        float _val = 0;
                                        float.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);
                                        // Example: a field of 1.5 plus "0.25" gives 1.75.
                                        _ct += _val;

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _ct);
                                    }
                                    else if (etEventCustom == etEventCustom_Internal.TakeFromVariable)
                                    {
                                        float _ct = 0;
                                        float.TryParse(_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).ToString(), out _ct);
                                        float _val = 0;
                                        float.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);
                                        // Example: a field of 1.5 taking "0.5" gives 1.0.
                                        _ct -= _val;

                                        _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _ct);
                                    }
                                }

                                //BOOL
                                if(_TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).GetValue(_TargetBehaviour).GetType() == typeof(bool))
                                {
                                    // For bool fields the chosen operation is ignored and the
                                    // field is set to the parsed value. TryParse accepts "true" or
                                    // "false" in any letter case; anything else sets false.
                                    bool _val = false;
                                    bool.TryParse(etEventSector.etEvent_catCustom_PropertyValue, out _val);
                                    _TargetBehaviour.GetType().GetField(etEventSector.etEvent_catCustom_PropertyName).SetValue(_TargetBehaviour, _val);
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            // One handler covers every failure in this category, including a
                            // missing field, a null target and a called method that throws.
                            Debug.LogError("Event Trigger - Property Settings: Could not change internal property from event [" + etEventSector.etEvent_catCustom_PropertyName + "]. Please check if the current property name exists in the included monobehaviour. Please also notice - allowed datatypes are int, float, string and bool");
                            // The exception message is logged on its own line to show the actual
                            // cause.
                            Debug.Log(e.Message);
                        }
                        break;
                    }

                // DEBUG EVENT
                case etEventSectorInternal.etEventActionCategoryInternal.Debug:
                    {
                        // Writes the configured text to the Unity console as a normal message.
                        Debug.Log(etEventSector.etEvent_catDebug_TextDebug);
                        break;
                    }
            }

            //End of Actions, then continue to the Forward Actions
            if (etNextEventTriggers.Length != 0)
            {
                // Each chained trigger runs its own action with the same sender, whatever event it
                // listens for and whether or not it is enabled.
                foreach (EssKIT_EventTrigger _event in etNextEventTriggers)
                {
                    // Unassigned slots in the array are skipped.
                    if (_event != null)
                    {
                        _event.etEvent_RenderEventTrigger(sender);
                    }
                }
            }

            //If Disable Action is initiated, then disable the behaviour
            if (etDisableEventTriggerAfterAction)
            {
                // Disabling stops Update, so keyboard and raycast polling end; physics and mouse
                // messages still arrive at a disabled component, and the handlers ignore them.
                this.enabled = false;

                // Stops are requested by method name for the three coroutines this component
                // starts.
                StopCoroutine("SingleInstantiationInterval");
                StopCoroutine("InstantiateManager");
                StopCoroutine("TransformManager_Interpolation");
            }

            //If Destroyer is initiated, then proceed with destroying scripting
            if (etDestroyEventTriggerAfterAction)
            {
                // Destroy removes only this component, not its GameObject, and its coroutines end
                // with it.
                Destroy(this);
            }
        }
        // Universal Event Void
        public void RenderEventTrigger()
        {
            // Zero-argument entry point, for example for a UnityEvent or UI button listener. The
            // sender is null, so sender-based options skip or fall back.
            etEvent_RenderEventTrigger();
        }






        //------------------ COROUTINES ------------------//

        private IEnumerator SingleInstantiationInterval()
        {
            // corStart keeps a second wait from starting while this one runs.
            corStart = true;
            canInstantiate = false;
            // WaitForSeconds counts scaled time, so with a time scale of 0 the wait does not end.
            yield return new WaitForSeconds(etEventSector.etEvent_catInstantiate_interval);
            corStart = false;
            // From here, the next call to the Instantiate category makes one copy.
            canInstantiate = true;
            yield return null;
        }
        /// <summary>
        /// Spawns the copies one at a time, etEvent_catInstantiate_interval seconds apart. With a
        /// count of 3 and an interval of 0.5, they appear at 0, 0.5 and 1.0 seconds, followed by
        /// one more wait before the coroutine ends.
        /// </summary>
        private IEnumerator InstantiateManager(GameObject Sender = null)
        {
            int inst = 0;
            // The count is read again on each pass, so changing it while the coroutine runs
            // changes how many copies are made.
            while (inst < etEventSector.etEvent_catInstantiate_countOfInstantiations)
            {
                GameObject _Object = null;
                // Without a spawn location the copy appears at the sender, as on the instant path.
                Transform _At = etEventSector.etEvent_catInstantiate_LocationToInstantiate ? etEventSector.etEvent_catInstantiate_LocationToInstantiate : Sender ? Sender.transform : null;
                // With no spawn point and no sender, the copy is placed at the world origin with
                // no rotation.
                Vector3 _pos = _At ? _At.position : Vector3.zero;
                Quaternion _rot = _At ? _At.rotation : Quaternion.identity;

                // With no sender, the source object is copied even when the triggered-object
                // option is on.
                if (etEventSector.etEvent_catInstantiate_TriggeredObject && Sender)
                {
                    _Object = Instantiate(Sender, _pos, _rot);
                }
                else
                {
                    _Object = Instantiate(etEventSector.etEvent_catInstantiate_SourceToInstantiate, _pos, _rot);
                }
                // The same fallback decides the name, so the copy is named after whatever was
                // actually instantiated.
                _Object.name = etEventSector.etEvent_catInstantiate_TriggeredObject && Sender ? Sender.name : etEventSector.etEvent_catInstantiate_SourceToInstantiate.name;

                if (etEventSector.etEvent_catInstantiate_DestroyInInterval)
                    Destroy(_Object, etEventSector.etEvent_catInstantiate_DestroyInterval);

                //Additional Force
                if (etEventSector.etEvent_catInstantiate_AdditionalForce)
                {
                    if (!_Object.GetComponent<Rigidbody>())
                        _Object.AddComponent<Rigidbody>();

                    // Same direction choice as the instant path; the direction transform must be
                    // assigned when direction mode is on.
                    _Object.GetComponent<Rigidbody>().AddForce((etEventSector.etEvent_catInstantiate_ForceDirectionMode ? etEventSector.etEvent_catInstantiate_ForceDirection.transform.forward : etEventSector.etEvent_catInstantiate_ForceDirectionVec) * etEventSector.etEvent_catInstantiate_ForceValue);
                }

                inst++;
                // Scaled time again, so a time scale of 0 halts the spawning.
                yield return new WaitForSeconds(etEventSector.etEvent_catInstantiate_interval);
            }
        }

        //Interpolated Transform Track Movement
        private IEnumerator TransformManager_Interpolation(GameObject Sender = null, Vector3 Origin = default(Vector3))
        {
            //If sender is set as target, then use him
            if (etEventSector.etEvent_catTransform__TriggeredObject)
            {
                // The sender replaces the stored target transform permanently, so later calls
                // without a sender move the last sender.
                if (Sender)
                {
                    etEventSector.etEvent_catTransform_TargetTransform = Sender.transform;
                }
            }

            // Start values are captured when the coroutine begins, so the interpolation runs from
            // wherever the object was at that moment.
            Vector3 start_POS = etEventSector.etEvent_catTransform_TargetTransform.position;
            Quaternion start_ROT = etEventSector.etEvent_catTransform_TargetTransform.rotation;
            Vector3 start_SCA = etEventSector.etEvent_catTransform_TargetTransform.localScale;
            float timeElapsed = 0f;

            // The loop ends once the frame that passes LerpSpeed seconds has set the final values.
            while (timeElapsed <= etEventSector.etEvent_catTransform_LerpSpeed)
            {
                // Time advances before it is used, so the object already moves part of the way on
                // the first frame.
                timeElapsed += Time.deltaTime;
                // Vector3.Lerp clamps its fraction to 0..1, so the last frame lands exactly on the
                // target. With a duration of 0.25 s at 60 frames per second, about 15 frames pass.
                // With a duration of 0, the first fraction is a division by zero that gives
                // infinity, which clamps to 1, so the object snaps.
                if (etEventSector.etEvent_catTransform_KeepLocation == false)
                    etEventSector.etEvent_catTransform_TargetTransform.position = Vector3.Lerp(start_POS, Origin + etEventSector.etEvent_catTransform_MoveToLocation, timeElapsed / etEventSector.etEvent_catTransform_LerpSpeed);
                // Quaternion.Lerp also clamps its fraction, so the rotation ends exactly on the
                // target angles.
                if (etEventSector.etEvent_catTransform_KeepRotation == false)
                    etEventSector.etEvent_catTransform_TargetTransform.rotation = Quaternion.Lerp(start_ROT, Quaternion.Euler(etEventSector.etEvent_catTransform_RotateToRotation), timeElapsed / etEventSector.etEvent_catTransform_LerpSpeed);
                // Scale uses the same fraction, so position, rotation and scale finish together.
                if (etEventSector.etEvent_catTransform_KeepScale == false)
                    etEventSector.etEvent_catTransform_TargetTransform.localScale = Vector3.Lerp(start_SCA, etEventSector.etEvent_catTransform_Scale, timeElapsed / etEventSector.etEvent_catTransform_LerpSpeed);

                // Each step waits for the end of the frame. A second call to the Transform
                // category starts another coroutine, and both then write the same target every
                // frame.
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
