/*
 * Draws a see-through copy of every enabled, active, non-trigger box, sphere and capsule collider
 * found. Initialize builds one transparent HDRP material. SetCollisionVisualizationEnabled(true)
 * then spawns a primitive per collider, parents it to that collider's transform and records the
 * pair in debugColliders. While ShowCollisions is true, Update re-fits every primitive each frame
 * and rebuilds the whole set if any tracked object has been destroyed. DrawColorWindow edits the
 * colour and alpha of the material, and the OnMainUI pair hides and restores that window together
 * with the main UI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRHM.Modules
{
    public class CollisionVisualizer
    {
        /// <summary>
        /// Built once by Initialize and handed to every primitive. It stays null when the HDRP/Lit
        /// shader cannot be found, and UpdateDebugMaterialProperties then does nothing.
        /// </summary>
        private Material debugMaterial;
        /// <summary>
        /// Holds one entry per spawned primitive, pairing it with the collider it copies; it is
        /// emptied only by ClearDebugColliders.
        /// </summary>
        private List<DebugColliderInfo> debugColliders = new List<DebugColliderInfo>();
        private Color debugColor = Color.green;
        /// <summary>
        /// Used as the alpha of _BaseColor, so larger values make the overlay more opaque: 0.3
        /// means 30% coverage.
        /// </summary>
        private float debugTransparency = 0.3f;

        /// <summary>
        /// Drives only the per-frame refit in Update. SetCollisionVisualizationEnabled does not
        /// touch it, so the caller keeps the two in step.
        /// </summary>
        public bool ShowCollisions { get; set; } = false;
        public bool ColorWindowOpen { get; set; } = false;
        /// <summary>
        /// Remembers ColorWindowOpen while the main UI is closed; see OnMainUIClosing.
        /// </summary>
        public bool ColorWindowWasOpen { get; set; } = false;
        public Rect ColorWindowRect = new Rect(320f, 300f, 250f, 218f);

        /// <summary>
        /// Must run before visualization is enabled, because each primitive takes whatever
        /// debugMaterial holds at the moment it is created.
        /// </summary>
        public void Initialize()
        {
            Shader shader = Shader.Find("HDRP/Lit");
            if (shader != null)
            {
                debugMaterial = new Material(shader);

                // These keys switch HDRP Lit from an opaque surface to a transparent one with
                // ordinary alpha blending, where result = src*alpha + dst*(1-alpha).
                debugMaterial.SetOverrideTag("RenderType", "Transparent");
                debugMaterial.SetInt("_SurfaceType", 1);
                debugMaterial.SetInt("_BlendMode", 0);

                debugMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                debugMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                // The overlays write no depth, so overlapping collider shapes stay visible through
                // each other.
                debugMaterial.SetInt("_ZWrite", 0);

                debugMaterial.DisableKeyword("_ALPHATEST_ON");
                debugMaterial.EnableKeyword("_ALPHABLEND_ON");
                debugMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");

                debugMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                debugMaterial.SetInt("_AlphaCutoffEnable", 0);
                // With LessEqual, the parts of a shape that lie behind solid scene geometry are
                // still depth-tested out.
                debugMaterial.SetInt("_ZTestTransparent", (int)UnityEngine.Rendering.CompareFunction.LessEqual);

                // Alpha comes from debugTransparency, not from debugColor.a.
                debugMaterial.SetColor("_BaseColor", new Color(debugColor.r, debugColor.g, debugColor.b, debugTransparency));

                Plugin.Log.LogInfo("Initialized debug material with HDRP/Lit (manual transparent settings) as main option.");
            }
            else
            {
                Plugin.Log.LogError("HDRP/Lit shader not found. Collision visualization will not work.");
            }
        }

        public void Update()
        {
            if (ShowCollisions)
            {
                RefreshDebugColliders();
            }
        }

        /// <summary>
        /// Enabling always starts from an empty list, so calling it twice never doubles the
        /// primitives.
        /// </summary>
        public void SetCollisionVisualizationEnabled(bool enable)
        {
            if (enable)
            {
                Plugin.Log.LogInfo("Enabling collision visualization.");
                ClearDebugColliders();

                // Objects destroyed by ClearDebugColliders still exist until the end of the frame.
                // Their colliders were disabled when they were created, so the enabled check below
                // skips them.
                var allColliders = GameObject.FindObjectsByType<Collider>(FindObjectsSortMode.None);
                Plugin.Log.LogInfo($"Found {allColliders.Length} colliders for visualization.");
                foreach (var coll in allColliders)
                {
                    // Disabled colliders, inactive objects and triggers get no overlay. They are
                    // not scanned again later, so a collider that turns on afterwards stays bare
                    // until the next rebuild.
                    if (coll.enabled && coll.gameObject.activeInHierarchy)
                    {
                        if (coll.isTrigger)
                        {
                            continue;
                        }

                        GameObject debugPrimitive = null;
                        Vector3 localCenter = Vector3.zero;
                        Vector3 localScale = Vector3.one;
                        Quaternion localRotation = Quaternion.identity;

                        // Unity's cube primitive is 1 unit per side, so the box size becomes the
                        // scale directly.
                        if (coll is BoxCollider box)
                        {
                            debugPrimitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            localCenter = box.center;
                            localScale = box.size;
                            localRotation = Quaternion.identity;
                        }
                        else if (coll is SphereCollider sphere)
                        {
                            debugPrimitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                            localCenter = sphere.center;
                            // The sphere primitive has a diameter of 1, so the scale is twice the
                            // radius: a radius of 0.75 gives a uniform 1.5.
                            localScale = Vector3.one * (sphere.radius * 2);
                            localRotation = Quaternion.identity;
                        }
                        else if (coll is CapsuleCollider capsule)
                        {
                            debugPrimitive = GameObject.CreatePrimitive(PrimitiveType.Capsule);
                            localCenter = capsule.center;
                            float height = capsule.height;
                            float radius = capsule.radius;

                            // Direction 0, 1 and 2 mean the X, Y and Z axis, and the capsule
                            // primitive lies along local Y, one unit across and two units tall,
                            // so only the turn depends on the direction. Example: radius 0.5,
                            // height 3 and direction 0 give localScale (1, 1.5, 1) and a 90° turn
                            // about Z. Any other direction value leaves a scale of one and no
                            // rotation.
                            if (capsule.direction == 0)
                            {
                                localScale = new Vector3(radius * 2, height / 2, radius * 2);
                                localRotation = Quaternion.Euler(0f, 0f, 90f);
                            }
                            else if (capsule.direction == 1)
                            {
                                localScale = new Vector3(radius * 2, height / 2, radius * 2);
                                localRotation = Quaternion.identity;
                            }
                            else if (capsule.direction == 2)
                            {
                                localScale = new Vector3(radius * 2, height / 2, radius * 2);
                                localRotation = Quaternion.Euler(90f, 0f, 0f);
                            }
                        }

                        // Stays null for any collider that is not a box, sphere or capsule, so
                        // such colliders get no overlay.
                        if (debugPrimitive != null)
                        {
                            debugPrimitive.name = $"DebugCollider_{coll.gameObject.name}";

                            // Passing false for worldPositionStays makes the values below relative
                            // to the collider's transform, so the shape follows that object as it
                            // moves, turns and scales.
                            debugPrimitive.transform.SetParent(coll.transform, false);
                            debugPrimitive.transform.localPosition = localCenter;
                            debugPrimitive.transform.localScale = localScale;
                            debugPrimitive.transform.localRotation = localRotation;

                            Collider debugCollider = debugPrimitive.GetComponent<Collider>();
                            if (debugCollider != null)
                            {
                                // CreatePrimitive adds a collider of its own. Disabling it keeps
                                // the overlay out of physics and out of any later scan.
                                debugCollider.enabled = false;
                            }

                            Renderer debugRenderer = debugPrimitive.GetComponent<Renderer>();
                            if (debugRenderer != null)
                            {
                                debugRenderer.material = debugMaterial;
                            }

                            debugColliders.Add(
                                new DebugColliderInfo
                                {
                                    debugPrimitive = debugPrimitive,
                                    originalCollider = coll,
                                    originalTransform = coll.transform,
                                }
                            );
                        }
                    }
                }

                Plugin.Log.LogInfo($"Created {debugColliders.Count} debug cubes.");
            }
            else
            {
                Plugin.Log.LogInfo("Disabling collision visualization.");
                ClearDebugColliders();
                Plugin.Log.LogInfo("Destroyed all debug cubes.");
            }
        }

        /// <summary>
        /// Destroy is deferred until the end of the frame, but the list is emptied at once, so
        /// later refits no longer see these entries.
        /// </summary>
        public void ClearDebugColliders()
        {
            foreach (var debugInfo in debugColliders)
            {
                if (debugInfo.debugPrimitive != null)
                {
                    Object.Destroy(debugInfo.debugPrimitive.gameObject);
                }
            }
            debugColliders.Clear();
        }

        /// <summary>
        /// Re-applies centre, size and axis from each original collider, so edits to a collider's
        /// shape show up within a frame. Position and rotation are reset first, so a type that sets
        /// only one of them starts from zero.
        /// </summary>
        public void RefreshDebugColliders()
        {
            if (!ShowCollisions)
                return;

            foreach (var debugInfo in debugColliders)
            {
                // If any tracked object has been destroyed, the whole set is rebuilt from a fresh
                // scan.
                if (
                    debugInfo.debugPrimitive == null
                    || debugInfo.originalCollider == null
                    || debugInfo.originalTransform == null
                )
                {
                    Plugin.Log.LogWarning(
                        "Missing debug primitive or original collider/transform in DebugColliderInfo. Regenerating all debug colliders."
                    );
                    ClearDebugColliders();
                    SetCollisionVisualizationEnabled(true);
                    // The list has just been replaced, so the loop must stop here and not go on
                    // enumerating it.
                    return;
                }

                debugInfo.debugPrimitive.transform.localPosition = Vector3.zero;
                debugInfo.debugPrimitive.transform.localRotation = Quaternion.identity;
                Vector3 localScale = Vector3.one;

                if (debugInfo.originalCollider is BoxCollider box)
                {
                    debugInfo.debugPrimitive.transform.localPosition = box.center;
                    localScale = box.size;
                }
                else if (debugInfo.originalCollider is SphereCollider sphere)
                {
                    debugInfo.debugPrimitive.transform.localPosition = sphere.center;
                    localScale = Vector3.one * (sphere.radius * 2);
                }
                else if (debugInfo.originalCollider is CapsuleCollider capsule)
                {
                    debugInfo.debugPrimitive.transform.localPosition = capsule.center;
                    float height = capsule.height;
                    float radius = capsule.radius;

                    if (capsule.direction == 0)
                    {
                        localScale = new Vector3(radius * 2, height / 2, radius * 2);
                        debugInfo.debugPrimitive.transform.localRotation = Quaternion.Euler(
                            0f,
                            0f,
                            90f
                        );
                    }
                    else if (capsule.direction == 1)
                    {
                        localScale = new Vector3(radius * 2, height / 2, radius * 2);
                        debugInfo.debugPrimitive.transform.localRotation = Quaternion.identity;
                    }
                    else if (capsule.direction == 2)
                    {
                        localScale = new Vector3(radius * 2, height / 2, radius * 2);
                        debugInfo.debugPrimitive.transform.localRotation = Quaternion.Euler(
                            90f,
                            0f,
                            0f
                        );
                    }
                }
                debugInfo.debugPrimitive.transform.localScale = localScale;
            }
        }

        /// <summary>
        /// Called after every slider change. It edits the material in place, so no primitive has to
        /// be touched.
        /// </summary>
        public void UpdateDebugMaterialProperties()
        {
            if (debugMaterial != null)
            {
                debugMaterial.SetColor(
                    "_BaseColor",
                    new Color(debugColor.r, debugColor.g, debugColor.b, debugTransparency)
                );
            }
        }

        /// <summary>
        /// Body of an IMGUI window, run from the window callback on each GUI event. The
        /// three-argument Color has alpha 1, the same as debugColor's, so the comparison reacts
        /// only to a change of r, g or b.
        /// </summary>
        public void DrawColorWindow(int windowID)
        {
            GUILayout.Label("Collision Color:");
            Color newColor = new Color(
                GUILayout.HorizontalSlider(debugColor.r, 0f, 1f),
                GUILayout.HorizontalSlider(debugColor.g, 0f, 1f),
                GUILayout.HorizontalSlider(debugColor.b, 0f, 1f)
            );
            GUILayout.Label($"R: {debugColor.r:F2}");
            GUILayout.Label($"G: {debugColor.g:F2}");
            GUILayout.Label($"B: {debugColor.b:F2}");

            if (newColor != debugColor)
            {
                debugColor = newColor;
                UpdateDebugMaterialProperties();
            }

            GUILayout.Space(5);
            GUILayout.Label($"Transparency: {debugTransparency:F2}");
            float newTransparency = GUILayout.HorizontalSlider(debugTransparency, 0.0f, 1.0f);
            if (newTransparency != debugTransparency)
            {
                debugTransparency = newTransparency;
                UpdateDebugMaterialProperties();
            }

            // A rect far larger than the window turns every part not taken by a control into a
            // drag handle.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// Call this when hiding the main UI and before OnMainUIOpening; otherwise the saved state
        /// would be stale.
        /// </summary>
        public void OnMainUIClosing()
        {
            ColorWindowWasOpen = ColorWindowOpen;
            ColorWindowOpen = false;
        }

        public void OnMainUIOpening()
        {
            ColorWindowOpen = ColorWindowWasOpen;
        }
    }
}
