using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
// ---> DECLARATIONS ---> //

namespace Essential_Kit
{
    [AddComponentMenu("Cymeza Drasalio/Essential Kit/Packs/Drag - Drop")]
    public class EssKIT_DragDrop : MonoBehaviour
    {
        public enum UI_3d_DragElementsByInternal
        {
            Tag,
            Name,
            Behaviour
        }
        public enum EventEffectInternal
        {
            Animation,
            MaterialSwitch,
            ColorSwitch,
            Custom
        }

        List<Material> INTERNAL_StoredMaterials = new List<Material>();
        List<Color> INTERNAL_StoredColors = new List<Color>();

        bool INTERNAL_Dragging;
        GameObject INTERNAL_PhysicallyHelpPos;

        //////////// ----- SETUP

        // DRAG SOURCE
        public Transform DragSource;
        public bool DragDrop2D;

        public List<RectTransform> UI_2d_SpecificUIElements = new List<RectTransform>();
        [HideInInspector] public bool AllUIElemenetsDraggable = true;
        [HideInInspector] public bool DontCopyPosition = true;
        [HideInInspector] public bool OriginIsCursor = true;

        //

        // UI 3D, INTERACTING
        [HideInInspector] public float RaycastDistance = Mathf.Infinity;
        [HideInInspector] public LayerMask LayerMaskFilter = -1;
        [HideInInspector] public bool AllObjectsDraggable = true;
        [HideInInspector] public bool AllObjectsDroppable = true;
        [HideInInspector] public string AllowedTagForHit = "Untagged";
        [HideInInspector] public bool DragCheckFromRoot = true;
        public UI_3d_DragElementsByInternal UI_3d_DragElementsBy;
        public string UI_3d_Name_or_Tag;
        public MonoBehaviour UI_3d_Beh;
        [HideInInspector] public bool AutoGenerateZDepth = true;
        [HideInInspector] public float ZDepth = 5f;
        //

        // DRAG PROPERTIES
        public bool PhysicallyBasedDragDrop;
        bool onSurface;
        [HideInInspector] public Vector3 DragObjectOffset = Vector3.zero;
        [HideInInspector] public bool HitSurface = true;
        [HideInInspector] public bool RotateBySurface = true;
        [HideInInspector] public Vector3 HitOffset = Vector3.zero;
        [HideInInspector] public bool SnapObject;
        [HideInInspector] public float GridSize = 4f;
        [HideInInspector] public bool EnableLinearInterpolation;
        [HideInInspector] public float LinearInterpolationSpeed = 12f;

        Vector3 lastHitPosition;

        // EFFECTS
        public bool EnableEventEffects;
        public EventEffectInternal EventEffect;

        [HideInInspector] public AnimationClip EFF_OnDrag_Animation;
        [HideInInspector] public AnimationClip EFF_OnDrop_Animation;

        [HideInInspector] public Material EFF_OnDrag_Material;
        [HideInInspector] public Material EFF_OnDrop_Material;
        [HideInInspector] public bool EFF_OnDrop_MSwitchToOriginal = true;

        [HideInInspector] public Color EFF_OnDrag_Color;
        [HideInInspector] public Color EFF_OnDrop_Color;
        [HideInInspector] public bool EFF_OnDrop_CSwitchToOriginal = true;

        [HideInInspector] public UnityEngine.Events.UnityEvent EFF_OnDrag_Event;
        [HideInInspector] public UnityEngine.Events.UnityEvent EFF_OnDrop_Event;


        // GENERAL

        [HideInInspector] public KeyCode KeyToControl = KeyCode.Mouse0;
        public bool KeyToUseFromOptionsRegistry;
        [HideInInspector] public string KeyRegistryToControl = "GAME.KeyboardSettings=Mouse";

        #region METHODS

        private void Awake()
        {
            if (!Camera.main)
                Debug.LogError("Essential Kit - DragDrop: Main Camera is missing! Select one of the cameras in your scene and tag it MainCamera.");

            // If KeyToUseFromOptionsRegistry then look if key is availible in the Options Registry
            if (KeyToUseFromOptionsRegistry)
            {
                string prefsKey = KeyRegistryToControl.Substring(0, KeyRegistryToControl.IndexOf('='));
                string keyName = KeyRegistryToControl.Substring(prefsKey.Length + 1, KeyRegistryToControl.Length - prefsKey.Length - 1);

                if (PlayerPrefs.GetString(prefsKey) != "")
                {
                    if (EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(',')) != "")
                    {
                        KeyRegistryToControl = EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(','));
                    }
                }
            }

            EVENT_PUBLIC_SwitchPhysicallyBased(PhysicallyBasedDragDrop);

            if (DragDrop2D)
            {
                if (AllUIElemenetsDraggable)
                {
                    List<GameObject> UIElem = new List<GameObject>();

                    foreach (Transform element in (Transform[])FindObjectsOfType(typeof(Transform)))
                        if (element.parent == null)
                            UIElem.Add(element.gameObject);

                    foreach (GameObject canv in UIElem)
                    {
                        foreach (RectTransform tr in canv.GetComponentsInChildren<RectTransform>(true))
                        {
                            if (!tr.GetComponent<Canvas>())
                                PUBLIC_UpdateToDraggableUI(tr);
                        }
                    }
                }
                else if (UI_2d_SpecificUIElements.Count > 0)
                {
                    foreach (RectTransform rt in UI_2d_SpecificUIElements)
                        PUBLIC_UpdateToDraggableUI(rt);
                }
            }
        }

        private void Update()
        {
            if (INTERNAL_Dragging && DragDrop2D)
            {
                Refresh_2DPosition();
                return;
            }
            else if (DragDrop2D)
                return;

            if (!Camera.main)
            {
                Debug.LogError("Essential Kit - DragDrop - Main Camera is missing! Make some camera and set its tag to MainCamera.");
                return;
            }

            if (!HitSurface)
                if (PhysicallyBasedDragDrop)
                {
                    Vector3 loc = Vector3.zero;

                    if (OriginIsCursor)
                    {
                        if (DragSource != null)
                        {
                            Vector3 tp = Input.mousePosition;

                            if (AutoGenerateZDepth)
                                tp.z = GetAutoGeneratedDepth(DragSource.gameObject);
                            else
                                tp.z = ZDepth;

                            loc = Camera.main.ScreenToWorldPoint(tp) + DragObjectOffset;
                        }
                    }
                    else
                        loc = Camera.main.transform.position + Camera.main.transform.forward * ZDepth + DragObjectOffset;

                    INTERNAL_PhysicallyHelpPos.transform.position = loc;

                    if (INTERNAL_Dragging)
                        if (DragSource)
                            if (!OriginIsCursor)
                                if (Vector3.Distance(loc, DragSource.position) > RaycastDistance + 2f)
                                {
                                    Deselect_3DObject();
                                    return;
                                }
                }

            if (INTERNAL_Dragging)
            {
                // Doesn't matter how big RaycastDistance is, raycast can fail and object is still selected
                if (KeyToUseFromOptionsRegistry)
                {
                    if (Input.GetKeyUp(KeyRegistryToControl))
                        Deselect_3DObject();
                }
                else
                    if (Input.GetKeyUp(KeyToControl))
                    Deselect_3DObject();
            }

            if (KeyToUseFromOptionsRegistry)
            {
                if (!Input.GetKey(KeyRegistryToControl))
                    return;
            }
            else
                if (!Input.GetKey(KeyToControl))
                return;

            Ray ray = new Ray();

            if (OriginIsCursor)
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            else
                ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);

            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, RaycastDistance, LayerMaskFilter))
            {
                if (hit.collider)
                {
                    if (!INTERNAL_Dragging)
                    {
                        if (CheckForIdentity(hit.collider.gameObject))
                        {
                            if (DragCheckFromRoot)
                                DragSource = hit.collider.transform.root;
                            else
                                DragSource = hit.collider.transform;
                            Select_3DObject();
                            return;
                        }
                    }
                    else
                    {
                        Refresh_3DPosition(hit, true);
                        return;
                    }
                }
                else
                {
                    if (INTERNAL_Dragging)
                    {
                        Refresh_3DPosition(hit);
                        return;
                    }
                }
            }
            else
            {
                if (INTERNAL_Dragging)
                {
                    Refresh_3DPosition(hit);
                }
            }

        }

        private void EVENT_INTERNAL_OnSelect()
        {
            if (!DragSource)
                return;

            if (!EnableEventEffects)
                return;

            switch (EventEffect)
            {
                case EventEffectInternal.Animation:
                    if (!EFF_OnDrag_Animation || !EFF_OnDrop_Animation || !DragSource.GetComponent<Animation>())
                    {
                        Debug.LogError("Essential Kit - DragDrop: Animations are missing!");
                        return;
                    }
                    DragSource.GetComponent<Animation>().Play(EFF_OnDrag_Animation.name);
                    break;

                case EventEffectInternal.MaterialSwitch:
                    INTERNAL_StoredMaterials.Clear();
                    foreach (Renderer rend in DragSource.GetComponentsInChildren<Renderer>())
                        if (rend.material)
                        {
                            if (EFF_OnDrop_MSwitchToOriginal)
                                INTERNAL_StoredMaterials.Add(rend.material);

                            rend.material = EFF_OnDrag_Material;
                        }
                    break;

                case EventEffectInternal.ColorSwitch:
                    INTERNAL_StoredColors.Clear();
                    if (!DragDrop2D)
                    {
                        foreach (Renderer rend in DragSource.GetComponentsInChildren<Renderer>())
                            if (rend.material)
                            {
                                if (EFF_OnDrop_CSwitchToOriginal)
                                    INTERNAL_StoredColors.Add(rend.material.color);

                                rend.material.color = EFF_OnDrag_Color;
                            }
                    }
                    else
                    {
                        foreach (Image img in DragSource.GetComponentsInChildren<Image>())
                        {
                            if (EFF_OnDrop_CSwitchToOriginal)
                                INTERNAL_StoredColors.Add(img.color);

                            img.color = EFF_OnDrag_Color;
                        }
                        foreach (Text txt in DragSource.GetComponentsInChildren<Text>())
                        {
                            if (EFF_OnDrop_CSwitchToOriginal)
                                INTERNAL_StoredColors.Add(txt.color);

                            txt.color = EFF_OnDrag_Color;
                        }
                    }
                    break;

                case EventEffectInternal.Custom:
                    if (EFF_OnDrag_Event != null)
                        EFF_OnDrag_Event.Invoke();
                    break;
            }
        }

        private void EVENT_INTERNAL_OnDeselect()
        {
            if (!DragSource)
                return;

            if (EnableLinearInterpolation)
                if (onSurface)
                {
                    if (DragDrop2D)
                        DragSource.position = lastHitPosition;
                    else
                        if (HitSurface)
                        DragSource.position = lastHitPosition;
                }

            if (!EnableEventEffects)
                return;

            switch (EventEffect)
            {
                case EventEffectInternal.Animation:
                    if (!EFF_OnDrag_Animation || !EFF_OnDrop_Animation || !DragSource.GetComponent<Animation>())
                    {
                        Debug.LogError("Essential Kit - DragDrop: Animations are missing!");
                        return;
                    }
                    DragSource.GetComponent<Animation>().Play(EFF_OnDrop_Animation.name);
                    break;

                case EventEffectInternal.MaterialSwitch:
                    int counter = 0;
                    foreach (Renderer rend in DragSource.GetComponentsInChildren<Renderer>())
                        if (rend.material)
                        {
                            if (EFF_OnDrop_MSwitchToOriginal)
                                rend.material = INTERNAL_StoredMaterials[counter];
                            else
                                rend.material = EFF_OnDrop_Material;

                            counter++;
                        }
                    INTERNAL_StoredMaterials.Clear();
                    break;

                case EventEffectInternal.ColorSwitch:
                    counter = 0;
                    if (!DragDrop2D)
                    {
                        foreach (Renderer rend in DragSource.GetComponentsInChildren<Renderer>())
                            if (rend.material)
                            {
                                if (EFF_OnDrop_CSwitchToOriginal)
                                    rend.material.color = INTERNAL_StoredColors[counter];
                                else
                                    rend.material.color = EFF_OnDrop_Color;

                                counter++;
                            }
                    }
                    else
                    {
                        counter = 0;

                        foreach (Image img in DragSource.GetComponentsInChildren<Image>())
                        {
                            if (EFF_OnDrop_CSwitchToOriginal)
                                img.color = INTERNAL_StoredColors[counter];
                            else
                                img.color = EFF_OnDrop_Color;

                            counter++;
                        }

                        foreach (Text txt in DragSource.GetComponentsInChildren<Text>())
                        {
                            if (EFF_OnDrop_CSwitchToOriginal)
                                txt.color = INTERNAL_StoredColors[counter];
                            else
                                txt.color = EFF_OnDrop_Color;

                            counter++;
                        }
                    }
                    INTERNAL_StoredColors.Clear();
                    break;

                case EventEffectInternal.Custom:
                    if (EFF_OnDrop_Event != null)
                        EFF_OnDrop_Event.Invoke();
                    break;
            }
        }

        /// <summary>
        /// Event trigger (UI)
        /// </summary>

        Vector3 StartedUIPos = Vector3.zero;
        public void Internal_BeginDragUI(RectTransform self)
        {
            DragSource = self.transform;

            StartedUIPos = DragSource.position;

            XOff = DragSource.position.x - Input.mousePosition.x;
            YOff = DragSource.position.y - Input.mousePosition.y;
            INTERNAL_Dragging = true;
            EVENT_INTERNAL_OnSelect();
        }

        /// <summary>
        /// Event trigger (UI)
        /// </summary>

        public void Internal_EndDragUI()
        {
            INTERNAL_Dragging = false;
            EVENT_INTERNAL_OnDeselect();

            if (DontCopyPosition)
                foreach (EventTrigger et in (EventTrigger[])FindObjectsOfType(typeof(EventTrigger)))
                    if (System.Array.IndexOf(DragSource.GetComponentsInChildren<EventTrigger>(), et) < 0)
                        if (et.transform.position == lastHitPosition)
                        {
                            DragSource.position = StartedUIPos;
                            break;
                        }

            DragSource = null;
        }

        float XOff;
        float YOff;

        private void Refresh_2DPosition()
        {
            if (!DragSource)
                return;

            onSurface = true;

            if (!EnableLinearInterpolation)
            {
                if (SnapObject)
                    lastHitPosition =
                        new Vector3(Mathf.Round(Input.mousePosition.x / GridSize) * GridSize,
                        Mathf.Round(Input.mousePosition.y / GridSize) * GridSize,
                        Mathf.Round(Input.mousePosition.z / GridSize) * GridSize) + HitOffset;
                else
                    lastHitPosition = new Vector3(XOff + Input.mousePosition.x,
                        YOff + Input.mousePosition.y, 0f) + HitOffset;

                DragSource.position = lastHitPosition;
            }
            else
            {
                if (SnapObject)
                    lastHitPosition = new Vector3(
                        Mathf.Round(Input.mousePosition.x / GridSize) * GridSize,
                        Mathf.Round(Input.mousePosition.y / GridSize) * GridSize,
                        Mathf.Round(Input.mousePosition.z / GridSize) * GridSize) + HitOffset;
                else
                    lastHitPosition = new Vector3(XOff + Input.mousePosition.x,
                        YOff + Input.mousePosition.y, 0f) + HitOffset;

                DragSource.position = Vector3.Lerp(DragSource.position, lastHitPosition, Time.deltaTime * LinearInterpolationSpeed);
            }
        }

        public void PUBLIC_UpdateToDraggableUI(RectTransform target)
        {
            target.gameObject.AddComponent<EventTrigger>();
            EventTrigger et = target.gameObject.GetComponent<EventTrigger>();

            EventTrigger.Entry trigger = new EventTrigger.Entry();
            EventTrigger.Entry trigger2 = new EventTrigger.Entry();

            trigger.eventID = EventTriggerType.BeginDrag;
            trigger.callback.AddListener((UnityEngine.EventSystems.BaseEventData a) => { Internal_BeginDragUI(target); });
            trigger2.eventID = EventTriggerType.EndDrag;
            trigger2.callback.AddListener((UnityEngine.EventSystems.BaseEventData a) => { Internal_EndDragUI(); });

            et.triggers.Add(trigger);
            et.triggers.Add(trigger2);
        }

        private bool CheckForIdentity(GameObject hitObject)
        {
            if (AllObjectsDraggable)
                return true;

            if (DragCheckFromRoot)
                hitObject = hitObject.transform.root.gameObject;

            if (UI_3d_DragElementsBy == UI_3d_DragElementsByInternal.Name)
            {
                if (hitObject.name == UI_3d_Name_or_Tag)
                    return true;
                else
                    return false;
            }
            else if (UI_3d_DragElementsBy == UI_3d_DragElementsByInternal.Tag)
            {
                if (hitObject.tag == UI_3d_Name_or_Tag)
                    return true;
                else
                    return false;
            }
            else
            {
                if (hitObject.GetComponent(UI_3d_Beh.GetType().Name))
                    return true;
                else
                    return false;
            }
        }

        private void Refresh_3DPosition(RaycastHit hit, bool hitsurface = false)
        {
            onSurface = hitsurface;

            if (hitsurface && HitSurface)
            {
                if (!AllObjectsDroppable && hit.collider.gameObject.tag == AllowedTagForHit || AllObjectsDroppable)
                {
                    if (EnableLinearInterpolation)
                    {
                        if (SnapObject)
                            lastHitPosition = new Vector3(
                                Mathf.Round(hit.point.x / GridSize) * GridSize,
                                Mathf.Round(hit.point.y / GridSize) * GridSize,
                                Mathf.Round(hit.point.z / GridSize) * GridSize) + HitOffset;
                        else
                            lastHitPosition = hit.point + HitOffset;

                        if (RotateBySurface && !SnapObject)
                            DragSource.rotation = Quaternion.Lerp(DragSource.rotation, Quaternion.FromToRotation(Vector3.up, hit.normal), Time.deltaTime * LinearInterpolationSpeed);
                        DragSource.transform.position = Vector3.Lerp(DragSource.transform.position, lastHitPosition, Time.deltaTime * LinearInterpolationSpeed);
                    }
                    else
                    {
                        if (SnapObject)
                            lastHitPosition = new Vector3(
                                Mathf.Round(hit.point.x / GridSize) * GridSize,
                                Mathf.Round(hit.point.y / GridSize) * GridSize,
                                Mathf.Round(hit.point.z / GridSize) * GridSize) + HitOffset;
                        else
                            lastHitPosition = hit.point + HitOffset;

                        DragSource.transform.position = lastHitPosition;

                        if (RotateBySurface && !SnapObject)
                            DragSource.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                    }
                    return;
                }
            }

            if (PhysicallyBasedDragDrop)
                return;

            if (HitSurface && hitsurface)
                lastDepth = Camera.main.WorldToScreenPoint(hit.point).z;
            else
            {
                if (!AutoGenerateZDepth)
                    lastDepth = ZDepth;
                else
                    lastDepth = GetAutoGeneratedDepth(DragSource.gameObject);
            }

            Vector3 loc = Vector3.zero;

            if (OriginIsCursor)
                loc = Input.mousePosition;
            else
                loc = Camera.main.transform.position + Camera.main.transform.forward * lastDepth + DragObjectOffset;

            if (lastDepth <= 0)
                lastDepth = 5f;

            if (OriginIsCursor)
            {
                loc.z = lastDepth;
                loc = Camera.main.ScreenToWorldPoint(loc) + DragObjectOffset;
            }

            if (EnableLinearInterpolation)
            {
                DragSource.position = Vector3.Lerp(DragSource.position, loc, Time.deltaTime * LinearInterpolationSpeed);
                if (RotateBySurface)
                    if (HitSurface)
                        DragSource.rotation = Quaternion.LookRotation(Vector3.up);
            }
            else
            {
                DragSource.position = loc;
                if (RotateBySurface)
                    if (HitSurface)
                        DragSource.rotation = Quaternion.LookRotation(Vector3.up);
            }
        }

        float lastDepth;

        float GetAutoGeneratedDepth(GameObject entry)
        {
            return Camera.main.WorldToScreenPoint(entry.transform.position).z;
        }

        private void Select_3DObject()
        {
            if (DragSource.GetComponent<Rigidbody>())
                DragSource.GetComponent<Rigidbody>().isKinematic = true;

            INTERNAL_Dragging = true;

            if (!HitSurface && PhysicallyBasedDragDrop)
            {
                if (!DragSource.GetComponent<Rigidbody>())
                    DragSource.gameObject.AddComponent<Rigidbody>();

                Rigidbody rb = DragSource.GetComponent<Rigidbody>();
                rb.useGravity = true;
                rb.isKinematic = false;
                rb.drag = 5f;
                rb.angularDrag = 10f;

                rb.gameObject.AddComponent<SpringJoint>();
                SpringJoint sJ = rb.GetComponent<SpringJoint>();
                sJ.autoConfigureConnectedAnchor = false;
                sJ.anchor = new Vector3(0f, 0.2f, 0f);
                sJ.connectedAnchor = Vector3.zero;
                sJ.spring = 100f;
                sJ.damper = 1f;
                sJ.connectedBody = INTERNAL_PhysicallyHelpPos.GetComponent<Rigidbody>();
                DragSource.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
            else if (!PhysicallyBasedDragDrop)
            {
                foreach (Transform child in DragSource.GetComponentsInChildren<Transform>())
                {
                    if (child.GetComponent<Collider>())
                        child.GetComponent<Collider>().enabled = false;
                }
            }
            EVENT_INTERNAL_OnSelect();
        }

        private void Deselect_3DObject()
        {
            if (!DragSource)
            {
                DragSource = null;
                INTERNAL_Dragging = false;
                return;
            }

            if (DragSource.GetComponent<Rigidbody>())
                DragSource.GetComponent<Rigidbody>().isKinematic = false;

            INTERNAL_Dragging = false;

            if (!HitSurface && PhysicallyBasedDragDrop)
            {
                Rigidbody rb = DragSource.GetComponent<Rigidbody>();
                rb.drag = 1f;
                rb.angularDrag = 0.05f;
                Destroy(DragSource.GetComponent<SpringJoint>());
            }
            else if (!PhysicallyBasedDragDrop)
                foreach (Transform child in DragSource.GetComponentsInChildren<Transform>())
                {
                    if (child.GetComponent<Collider>())
                        child.GetComponent<Collider>().enabled = true;
                }

            EVENT_INTERNAL_OnDeselect();
            DragSource = null;
        }

        public void EVENT_PUBLIC_SwitchPhysicallyBased(bool Switcher)
        {
            PhysicallyBasedDragDrop = Switcher;
            if (!DragDrop2D)
                if (!HitSurface)
                    if (PhysicallyBasedDragDrop)
                        if (!INTERNAL_PhysicallyHelpPos)
                        {
                            INTERNAL_PhysicallyHelpPos = new GameObject("Helper_DragDropPhysics");
                            INTERNAL_PhysicallyHelpPos.hideFlags = HideFlags.HideInHierarchy;

                            INTERNAL_PhysicallyHelpPos.AddComponent<Rigidbody>().isKinematic = true;
                            INTERNAL_PhysicallyHelpPos.GetComponent<Rigidbody>().useGravity = false;
                            return;
                        }

            if (!PhysicallyBasedDragDrop)
                if (INTERNAL_PhysicallyHelpPos)
                    Destroy(INTERNAL_PhysicallyHelpPos.gameObject);
        }

        #endregion

    }
}

#region INSPECTOR
#if UNITY_EDITOR
namespace Essential_Kit
{
    using UnityEditor;

    [CustomEditor(typeof(EssKIT_DragDrop)), ExecuteInEditMode]
    [CanEditMultipleObjects]

    public class Editor_DragDrop : Editor
    {
        SerializedProperty DragSource, UI_2d_SpecificUIElements, AllowedTagForHit, ZDepth, UI_3d_DragElementsBy, UI_3d_Name_or_Tag, UI_3d_Beh;
        SerializedProperty DragDrop2D, AllUIElemenetsDraggable, DontCopyPosition, OriginIsCursor, RaycastDistance;
        SerializedProperty LayerMaskFilter, AllObjectsDraggable, AllObjectsDroppable, DragCheckFromRoot, AutoGenerateZDepth;
        SerializedProperty PhysicallyBasedDragDrop, DragObjectOffset, HitSurface, RotateBySurface, HitOffset, SnapObject, GridSize, EnableLinearInterpolation, LinearInterpolationSpeed, EnableEventEffects;
        SerializedProperty EventEffect, EFF_OnDrag_Animation, EFF_OnDrop_Animation, EFF_OnDrag_Material, EFF_OnDrop_Material, EFF_OnDrop_MSwitchToOriginal;
        SerializedProperty EFF_OnDrag_Color, EFF_OnDrop_Color, EFF_OnDrop_CSwitchToOriginal, EFF_OnDrag_Event, EFF_OnDrop_Event;
        SerializedProperty KeyToControl, KeyToUseFromOptionsRegistry, KeyRegistryToControl;

        bool editorSettings_movementType = true;
        bool editorSettings_restrictions;
        bool editorSettings_moving = true;
        bool editorSettings_effects = true;
        bool editorSettings_controlling = true;

        private void OnEnable()
        {
            DragSource = serializedObject.FindProperty("DragSource");
            UI_2d_SpecificUIElements = serializedObject.FindProperty("UI_2d_SpecificUIElements");
            AllowedTagForHit = serializedObject.FindProperty("AllowedTagForHit");

            UI_3d_DragElementsBy = serializedObject.FindProperty("UI_3d_DragElementsBy");
            UI_3d_Name_or_Tag = serializedObject.FindProperty("UI_3d_Name_or_Tag");
            UI_3d_Beh = serializedObject.FindProperty("UI_3d_Beh");
            ZDepth = serializedObject.FindProperty("ZDepth");

            DragDrop2D = serializedObject.FindProperty("DragDrop2D");
            AllUIElemenetsDraggable = serializedObject.FindProperty("AllUIElemenetsDraggable");
            DontCopyPosition = serializedObject.FindProperty("DontCopyPosition");
            OriginIsCursor = serializedObject.FindProperty("OriginIsCursor");
            RaycastDistance = serializedObject.FindProperty("RaycastDistance");

            LayerMaskFilter = serializedObject.FindProperty("LayerMaskFilter");
            AllObjectsDraggable = serializedObject.FindProperty("AllObjectsDraggable");
            AllObjectsDroppable = serializedObject.FindProperty("AllObjectsDroppable");
            DragCheckFromRoot = serializedObject.FindProperty("DragCheckFromRoot");
            AutoGenerateZDepth = serializedObject.FindProperty("AutoGenerateZDepth");

            PhysicallyBasedDragDrop = serializedObject.FindProperty("PhysicallyBasedDragDrop");
            DragObjectOffset = serializedObject.FindProperty("DragObjectOffset");
            HitSurface = serializedObject.FindProperty("HitSurface");
            RotateBySurface = serializedObject.FindProperty("RotateBySurface");
            HitOffset = serializedObject.FindProperty("HitOffset");
            SnapObject = serializedObject.FindProperty("SnapObject");
            GridSize = serializedObject.FindProperty("GridSize");
            EnableLinearInterpolation = serializedObject.FindProperty("EnableLinearInterpolation");
            LinearInterpolationSpeed = serializedObject.FindProperty("LinearInterpolationSpeed");
            EnableEventEffects = serializedObject.FindProperty("EnableEventEffects");

            EventEffect = serializedObject.FindProperty("EventEffect");
            EFF_OnDrag_Animation = serializedObject.FindProperty("EFF_OnDrag_Animation");
            EFF_OnDrop_Animation = serializedObject.FindProperty("EFF_OnDrop_Animation");
            EFF_OnDrag_Material = serializedObject.FindProperty("EFF_OnDrag_Material");
            EFF_OnDrop_Material = serializedObject.FindProperty("EFF_OnDrop_Material");
            EFF_OnDrop_MSwitchToOriginal = serializedObject.FindProperty("EFF_OnDrop_MSwitchToOriginal");
            EFF_OnDrag_Color = serializedObject.FindProperty("EFF_OnDrag_Color");
            EFF_OnDrop_Color = serializedObject.FindProperty("EFF_OnDrop_Color");
            EFF_OnDrop_CSwitchToOriginal = serializedObject.FindProperty("EFF_OnDrop_CSwitchToOriginal");
            EFF_OnDrag_Event = serializedObject.FindProperty("EFF_OnDrag_Event");
            EFF_OnDrop_Event = serializedObject.FindProperty("EFF_OnDrop_Event");
            KeyToControl = serializedObject.FindProperty("KeyToControl");
            KeyToUseFromOptionsRegistry = serializedObject.FindProperty("KeyToUseFromOptionsRegistry");
            KeyRegistryToControl = serializedObject.FindProperty("KeyRegistryToControl");
        }

        public override void OnInspectorGUI()
        {
            serializedObject.Update();

            Transform source = DragSource.objectReferenceValue as Transform;
            bool hasAnim = false;
            if (source)
                if (source.GetComponent<Animation>())
                    hasAnim = true;

            bool DragDrop2DBool = DragDrop2D.boolValue;
            bool EnableEventEffectsBool = EnableEventEffects.boolValue;
            bool HitSurfaceBool = HitSurface.boolValue;
            bool PhysicallyBasedBool = PhysicallyBasedDragDrop.boolValue;
            bool linearInterpolationBool = EnableLinearInterpolation.boolValue;
            bool AllObjectsDraggableBool = AllObjectsDraggable.boolValue;
            bool AllObjectsDroppableBool = AllObjectsDroppable.boolValue;
            int eventEffect = EventEffect.enumValueIndex;
            bool useKeyRegistry = KeyToUseFromOptionsRegistry.boolValue;

            editorSettings_restrictions = EditorGUILayout.Foldout(editorSettings_restrictions, "Settings");
            if (editorSettings_restrictions)
            {
                EditorGUILayout.PropertyField(DragSource, new GUIContent("Drag Source", "The custom source transform to drag. If in 2D and source is null, object that the script is attached to will be taken as a source"));
                EditorGUILayout.HelpBox("Leave DragSource empty if you want to select the object or UI Element that was hit with the mouse.", MessageType.Info);

                EditorGUILayout.Space();

                EditorGUILayout.PropertyField(DragDrop2D, new GUIContent("DragDrop2D", "Use drag and drop functionality for UI elements."));
                if (DragDrop2DBool)
                {
                    EditorGUILayout.PropertyField(AllUIElemenetsDraggable, new GUIContent("Drag All UI Elements", "All of the existing UI elements will behave as a draggable."));
                    if (!AllUIElemenetsDraggable.boolValue)
                        EditorGUILayout.PropertyField(UI_2d_SpecificUIElements, new GUIContent("Draggable UI Elements:", "Only selected UI elements will behave as a draggable."));
                    EditorGUILayout.PropertyField(DontCopyPosition);
                    EditorGUILayout.PropertyField(OriginIsCursor);
                    EditorGUILayout.HelpBox("OriginIsCursor enables drag from the cursor origin or in direction from the main camera to the forward axis. Drop depth is generated depending on current drag overlap.", MessageType.None);
                }
                else
                {
                    EditorGUILayout.PropertyField(RaycastDistance, new GUIContent("Ray Distance", "The distance of the raycast"));

                    EditorGUILayout.PropertyField(LayerMaskFilter, new GUIContent("Ray Layermask Filter", "The layermask that will be affected by the raycast"));

                    EditorGUILayout.PropertyField(AllObjectsDraggable);

                    if (!AllObjectsDraggableBool)
                    {
                        EditorGUILayout.PropertyField(UI_3d_DragElementsBy);
                        if (UI_3d_DragElementsBy.enumValueIndex == 0)
                            EditorGUILayout.PropertyField(UI_3d_Name_or_Tag, new GUIContent("Drag tag"));
                        else if (UI_3d_DragElementsBy.enumValueIndex == 1)
                            EditorGUILayout.PropertyField(UI_3d_Name_or_Tag, new GUIContent("Drag name"));
                        else
                        {
                            EditorGUILayout.PropertyField(UI_3d_Beh);
                        }
                        EditorGUILayout.PropertyField(DragCheckFromRoot);
                    }

                    if (!PhysicallyBasedBool)
                        EditorGUILayout.PropertyField(AutoGenerateZDepth);

                    if (!AutoGenerateZDepth.boolValue || PhysicallyBasedBool)
                    {
                        EditorGUILayout.PropertyField(ZDepth, new GUIContent("Drop Depth", "Depth of the object dropping process"));
                        EditorGUILayout.HelpBox("0 - 5 is recommended value", MessageType.Warning);
                    }
                    EditorGUILayout.PropertyField(OriginIsCursor, new GUIContent("Origin Is Cursor", "Enables drag from the cursor origin or in direction from the main camera to the forward axis"));
                    EditorGUILayout.HelpBox("Depth can be automatically generated (AutoGenerateDepth) depending on current drag overlap (based on OriginIsCursor). Recommended is to set custom drop depth in 1st person view gaming or medium-long distance views.", MessageType.None);
                }
            }

            editorSettings_movementType = EditorGUILayout.Foldout(editorSettings_movementType, "Drag Properties");
            if (editorSettings_movementType)
            {
                EditorGUILayout.PropertyField(PhysicallyBasedDragDrop, new GUIContent("Physically Based Dragging", "Use physics for dragging with spring joint."));
                if (PhysicallyBasedBool)
                {
                    if (DragDrop2DBool)
                        EditorGUILayout.PropertyField(DragObjectOffset);
                    else
                    {
                        Rigidbody rb = null;
                        Joint joint = null;
                        if (source)
                        {
                            if (source.GetComponent<Rigidbody>())
                                rb = source.GetComponent<Rigidbody>();
                            if (source.GetComponent<Joint>())
                            {
                                if (source.GetComponent<SpringJoint>())
                                {
                                    joint = source.GetComponent<SpringJoint>();
                                    HitSurface.boolValue = false;
                                }
                            }
                        }

                        if (source)
                            if (rb && joint)
                            {
                                EditorGUILayout.LabelField("Dragging Properties", EditorStyles.boldLabel);
                                rb.mass = EditorGUILayout.FloatField("Rigidbody Mass", rb.mass);
                                rb.drag = EditorGUILayout.FloatField("Rigidbody Drag", rb.drag);
                                rb.angularDrag = EditorGUILayout.FloatField("Rigidbody AngDrag", rb.angularDrag);
                                EditorGUILayout.Space();
                                EditorGUILayout.LabelField("Joint Properties", EditorStyles.boldLabel);
                                joint.connectedAnchor = EditorGUILayout.Vector3Field("Connected Anchor", joint.connectedAnchor);

                                SpringJoint sJ = joint as SpringJoint;
                                sJ.spring = EditorGUILayout.FloatField("Joint Spring", sJ.spring);
                                sJ.damper = EditorGUILayout.FloatField("Joint Damper", sJ.damper);
                            }
                            else if (!rb)
                                EditorGUILayout.HelpBox("Rigidbody is missing on the dragable object. Click on context dots and select \"Ensure Rigidbody\".", MessageType.Info);
                            else if (!joint)
                                EditorGUILayout.HelpBox("Joint (SpringJoint) is missing on the dragable object. Click on context dots and select \"Ensure SpringJoint\".", MessageType.Info);
                    }
                    EditorGUILayout.PropertyField(EnableLinearInterpolation);
                    if (linearInterpolationBool)
                        EditorGUILayout.PropertyField(LinearInterpolationSpeed);
                }
                else
                {
                    EditorGUILayout.PropertyField(HitSurface, new GUIContent("Hit Surfaces", "Enable only if it should hit surfaces or another objects. If true, Physically Based Dragging will be unusable"));
                    if (HitSurfaceBool)
                    {
                        EditorGUILayout.PropertyField(RotateBySurface);
                        EditorGUILayout.PropertyField(HitOffset);

                        EditorGUILayout.PropertyField(SnapObject);
                        if (SnapObject.boolValue)
                            EditorGUILayout.PropertyField(GridSize);

                        EditorGUILayout.PropertyField(EnableLinearInterpolation);
                        if (linearInterpolationBool)
                            EditorGUILayout.PropertyField(LinearInterpolationSpeed);
                    }
                    else
                    {
                        EditorGUILayout.PropertyField(DragObjectOffset);
                        EditorGUILayout.PropertyField(EnableLinearInterpolation);
                        if (linearInterpolationBool)
                            EditorGUILayout.PropertyField(LinearInterpolationSpeed);
                    }
                }
            }

            editorSettings_moving = EditorGUILayout.Foldout(editorSettings_moving, "Movement Restrictions");
            if (editorSettings_moving)
            {
                if (!DragDrop2DBool)
                {
                    if (!AllObjectsDroppableBool)
                    {
                        EditorGUILayout.LabelField("Objects that should be only hittable with currently selected gameobject must be in the tag specified below", EditorStyles.boldLabel);
                        EditorGUILayout.PropertyField(AllowedTagForHit, new GUIContent("Allowed Tag For Hit", "The tag for matched gameobject that will be only hit during the process"));
                    }
                }
                else
                {
                    EditorGUILayout.LabelField("Snapping", EditorStyles.boldLabel);
                    EditorGUILayout.PropertyField(SnapObject);
                    if (SnapObject.boolValue)
                        EditorGUILayout.PropertyField(GridSize);
                    EditorGUILayout.PropertyField(EnableLinearInterpolation);
                    if (linearInterpolationBool)
                        EditorGUILayout.PropertyField(LinearInterpolationSpeed);
                }
            }

            editorSettings_effects = EditorGUILayout.Foldout(editorSettings_effects, "Effects On Events");
            if (editorSettings_effects)
            {
                EditorGUILayout.PropertyField(EnableEventEffects, new GUIContent("Enable Event Effects"));
                if (EnableEventEffectsBool)
                {
                    EditorGUILayout.PropertyField(EventEffect);
                    if (eventEffect == 0)
                        if (source)
                            if (hasAnim)
                            {
                                EditorGUILayout.PropertyField(EFF_OnDrag_Animation);
                                EditorGUILayout.PropertyField(EFF_OnDrop_Animation);
                            }
                            else
                                EditorGUILayout.HelpBox("Animation Component is missing on the target gameobject.", MessageType.Info);
                        else
                            EditorGUILayout.HelpBox("Referenced Object is missing!", MessageType.Info);
                    if (eventEffect == 1)
                    {
                        EditorGUILayout.PropertyField(EFF_OnDrag_Material);
                        EditorGUILayout.PropertyField(EFF_OnDrop_MSwitchToOriginal);
                        if (!EFF_OnDrop_MSwitchToOriginal.boolValue)
                            EditorGUILayout.PropertyField(EFF_OnDrop_Material);
                    }
                    if (eventEffect == 2)
                    {
                        EditorGUILayout.PropertyField(EFF_OnDrag_Color);
                        if (!DragDrop2DBool)
                        {
                            EditorGUILayout.PropertyField(EFF_OnDrop_CSwitchToOriginal);
                            if (!EFF_OnDrop_CSwitchToOriginal.boolValue)
                                EditorGUILayout.PropertyField(EFF_OnDrop_Color);
                        }
                        else
                        {
                            if (source)
                                if (source.GetComponent<Renderer>())
                                {
                                    EditorGUILayout.PropertyField(EFF_OnDrop_CSwitchToOriginal);
                                    if (!EFF_OnDrop_CSwitchToOriginal.boolValue)
                                        EditorGUILayout.PropertyField(EFF_OnDrop_Color);
                                }
                                else
                                    EditorGUILayout.HelpBox("Graphic.Material is missing on the target gameobject.", MessageType.Info);
                            else
                                EditorGUILayout.HelpBox("Referenced Object is missing!", MessageType.Info);
                        }
                    }
                    if (eventEffect == 3)
                    {
                        EditorGUILayout.PropertyField(EFF_OnDrag_Event);
                        EditorGUILayout.PropertyField(EFF_OnDrop_Event);
                    }
                }
            }

            editorSettings_controlling = EditorGUILayout.Foldout(editorSettings_controlling, "Controlling");
            if (editorSettings_controlling)
            {
                GUILayout.BeginHorizontal();
                EditorGUILayout.PropertyField(KeyToUseFromOptionsRegistry, new GUIContent("Use options registry?"));
                string prefsKey = KeyRegistryToControl.stringValue.Substring(0, KeyRegistryToControl.stringValue.IndexOf('='));
                string keyName = KeyRegistryToControl.stringValue.Substring(prefsKey.Length + 1, KeyRegistryToControl.stringValue.Length - prefsKey.Length - 1);
                if (PlayerPrefs.GetString(prefsKey) == "")
                    EditorGUILayout.LabelField("Warning: Loading failed!", EditorStyles.boldLabel);
                else if (EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(',')) == "")
                    EditorGUILayout.LabelField("Warning: Loading failed!", EditorStyles.boldLabel);
                else
                {
                    string loadedKey = KeyRegistryToControl.stringValue;
                    if (useKeyRegistry)
                        loadedKey = EssKIT_Options.Action__OPTIONS_GetKey(keyName, PlayerPrefs.GetString(prefsKey).Split(','));
                    EditorGUILayout.LabelField(loadedKey, EditorStyles.boldLabel);
                }
                GUILayout.EndHorizontal();

                if (useKeyRegistry)
                    EditorGUILayout.PropertyField(KeyRegistryToControl, new GUIContent("Options Registry"));
                else
                    EditorGUILayout.PropertyField(KeyToControl, new GUIContent("Button", "The button to control the dragging process"));
            }

            serializedObject.ApplyModifiedProperties();
        }
    }
}
#endif
#endregion
