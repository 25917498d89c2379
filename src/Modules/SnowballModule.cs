/*
 * Finds the lobby's rolling snowball object and lets the user resize it, move it to a fixed spot
 * and stop its motion from a draggable window. The object is found by hierarchy path on scene
 * change, and again on every Update while it is missing. Once found, Update copies its current
 * scale into the slider value and the text field whenever the scale differs from the slider's, so
 * the window follows changes made elsewhere. Every action checks the cached reference first and
 * logs a warning if it is missing.
 */
using SRHM.Common;
using UnityEngine;

namespace SRHM.Modules
{
    public class SnowballModule
    {
        public Rect SnowballWindowRect = new Rect(10f, 770f, 300f, 120f);
        public bool SnowballWindowWasOpen = false;

        /// <summary>
        /// Unity's overloaded null check makes this compare equal to null after the object is
        /// destroyed, for example when its scene unloads. That sends Update back to searching.
        /// </summary>
        private GameObject _rollableSnowball;
        private float _snowballSize = 1f;
        private string _snowballSizeInput = "1.0";

        private Vector3 _basketballCourtCoordinates = new Vector3(20f, 0f, 10f);

        public bool HasSnowball
        {
            get
            {
                return _rollableSnowball != null;
            }
        }

        public void OnSceneChanged()
        {
            // GameObject.Find only returns active objects, so this stays null while the object or
            // any of its parents is inactive, and Update keeps retrying.
            _rollableSnowball = GameObject.Find("ChristmasManager/activateWhenChristmas/RollableSnow");
            if (_rollableSnowball != null)
            {
                _snowballSize = _rollableSnowball.transform.localScale.x;
                _snowballSizeInput = _snowballSize.ToString("F2");
                Plugin.Log.LogInfo($"Found RollableSnow in new scene. Initial size: {_snowballSize}");
            }
            else
            {
                Plugin.Log.LogWarning("RollableSnow not found in new scene. It will be re-found on the next update.");
            }
        }

        public void Update()
        {
            if (_rollableSnowball == null)
            {
                _rollableSnowball = GameObject.Find("ChristmasManager/activateWhenChristmas/RollableSnow");
                if (_rollableSnowball != null)
                {
                    _snowballSize = _rollableSnowball.transform.localScale.x;
                    _snowballSizeInput = _snowballSize.ToString("F2");
                    Plugin.Log.LogInfo($"Found RollableSnow. Initial size: {_snowballSize}");
                }
                return;
            }

            // Scale is assumed to be uniform: only the x component is read, matching the uniform
            // scale that SetSnowballSize writes. The text is rewritten only when the scale was
            // changed elsewhere, so text being typed is kept.
            if (_rollableSnowball.transform.localScale.x != _snowballSize)
            {
                _snowballSize = _rollableSnowball.transform.localScale.x;
                _snowballSizeInput = _snowballSize.ToString("F2");
            }
        }

        public void SetSnowballSize(float size)
        {
            if (_rollableSnowball != null)
            {
                // The object is turned off and back on around the scale change, which runs its
                // components' OnDisable and OnEnable callbacks around the new scale.
                _rollableSnowball.SetActive(false);
                _rollableSnowball.transform.localScale = new Vector3(size, size, size);
                _rollableSnowball.SetActive(true);
                Plugin.Log.LogInfo($"Lobby Snowball size set to: {size}");
            }
            else
            {
                Plugin.Log.LogWarning("Cannot set snowball size: RollableSnow GameObject not found.");
            }
        }

        public void TeleportSnowballToBasketballCourt()
        {
            if (_rollableSnowball != null)
            {
                _rollableSnowball.transform.position = _basketballCourtCoordinates;
                Plugin.Log.LogInfo($"Snowball teleported to Basketball Court at {_basketballCourtCoordinates}.");
                // Stopping after the move clears the velocity the snowball had before, so it does
                // not keep rolling away from the new position.
                StopSnowball();
            }
            else
            {
                Plugin.Log.LogWarning("Snowball not found, cannot teleport snowball to Basketball Court.");
            }
        }

        public void StopSnowball()
        {
            if (_rollableSnowball != null)
            {
                Rigidbody rb = _rollableSnowball.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                    Plugin.Log.LogInfo("Snowball movement stopped.");
                }
                else
                {
                    Plugin.Log.LogWarning("Snowball does not have a Rigidbody component, cannot stop movement.");
                }
            }
            else
            {
                Plugin.Log.LogWarning("Snowball not found, cannot stop snowball movement.");
            }
        }

        public void DrawSnowballWindow(int windowID)
        {
            GUILayout.BeginVertical();

            // GUI.enabled is global GUI state. Every control below is drawn disabled while no
            // snowball is held, and the flag is reset to true before the coordinates label so
            // later GUI code is not left disabled.
            GUI.enabled = _rollableSnowball != null;

            GUILayout.Label("Snowball Size:");

            GUILayout.BeginHorizontal();
            float newSize = GUILayout.HorizontalSlider(_snowballSize, 0.5f, 50f);
            if (newSize != _snowballSize)
            {
                _snowballSize = newSize;
                _snowballSizeInput = _snowballSize.ToString("F2");
                SetSnowballSize(_snowballSize);
            }

            // A typed value is clamped to the slider's 0.5 to 50 range: typing 80 applies 50 and
            // the text stays as typed. Text that doesn't parse changes nothing.
            string inputNewSize = GUILayout.TextField(_snowballSizeInput, GUILayout.Width(70f));
            if (inputNewSize != _snowballSizeInput)
            {
                _snowballSizeInput = inputNewSize;
                if (ParseUtils.TryParseFloat(_snowballSizeInput, out float parsedSize))
                {
                    _snowballSize = Mathf.Clamp(parsedSize, 0.5f, 50f);
                    SetSnowballSize(_snowballSize);
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            if (GUILayout.Button("Teleport to Basketball Court"))
            {
                TeleportSnowballToBasketballCourt();
            }

            GUILayout.Space(10);

            if (GUILayout.Button("Stop Snowball"))
            {
                StopSnowball();
            }

            GUI.enabled = true;

            GUILayout.Space(10);
            Vector3 currentCoord = _rollableSnowball != null ? _rollableSnowball.transform.position : Vector3.zero;
            GUILayout.Label($"Coordinates: X: {currentCoord.x:F2} Y: {currentCoord.y:F2} Z: {currentCoord.z:F2}");

            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// Unlike the other modules, this one does not own the window's visibility: the caller
        /// passes it in on close and gets it back on open.
        /// </summary>
        public void OnMainUIClosing(bool isSnowballWindowOpen)
        {
            SnowballWindowWasOpen = isSnowballWindowOpen;
        }

        public bool OnMainUIOpening()
        {
            return SnowballWindowWasOpen;
        }
    }
}
