/*
 * Turns holding C into a telescope: while the key is held, the wheel narrows or widens the
 * player's field of view in 5-degree steps between 4 and 80, and releasing it, pausing or opening
 * the mod menu puts it back. Update must run every frame. It records the player's target FOV once,
 * when a zoom starts, then writes the zoom FOV into the controller's private fields through
 * reflection. It also scales a shared throwing multiplier by the zoom ratio. ResetZoom undoes all
 * three and makes the next zoom start again at 30 degrees.
 */
using System.Reflection;
using UnityEngine;

namespace SRHM.Modules
{
    /// <summary>
    /// Handles zoom effects (Telescope on hold 'C') and FOV preservation.
    /// </summary>
    public class ZoomModule
    {
        private const float DefaultZoomFov = 30f;
        private const float MinZoomFov = 4f;
        private const float MaxZoomFov = 80f;
        private float _currentZoomFov = DefaultZoomFov;
        /// <summary>
        /// Fallback used as the restore value until a valid FOV is read from the player.
        /// </summary>
        private float _originalTargetFov = 60f;

        private bool _isZooming = false;
        public bool IsZooming => _isZooming;
        public float CurrentZoomFov => _currentZoomFov;

        /// <summary>
        /// Each lookup gives null if the field does not exist, and every use below checks for that
        /// first.
        /// </summary>
        private static readonly FieldInfo TargetFovField = typeof(PlayerController).GetField("targetFov", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo DefaultFovField = typeof(PlayerController).GetField("defaultFov", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo CamField = typeof(PlayerController).GetField("cam", BindingFlags.NonPublic | BindingFlags.Instance);

        public void Update(bool showUI)
        {
            if (showUI || InGameUI.IsGamePaused)
            {
                if (_isZooming) ResetZoom();
                return;
            }

            var player = PlayerController.PlayerClient.Value;
            if (player == null)
            {
                // With no player there is no FOV field to restore, but ResetZoom still puts back
                // the throwing multiplier and the zoom FOV.
                if (_isZooming) ResetZoom();
                return;
            }

            if (Input.GetKey(KeyCode.C))
            {
                if (!_isZooming)
                {
                    _isZooming = true;
                    // Save original FOV once when Zoom starts
                    if (TargetFovField != null)
                    {
                        // Values of 10 or less are ignored and the last good value (60 at first)
                        // is kept. The read happens only on the frame the zoom starts, so the
                        // zoom's own writes to targetFov are never saved as the original.
                        if (TargetFovField.GetValue(player) is float origTarget && origTarget > 10)
                            _originalTargetFov = origTarget;
                    }
                    else if (DefaultFovField != null && DefaultFovField.GetValue(player) is float origDef && origDef > 10) 
                        _originalTargetFov = origDef;
                }

                float scroll = Input.mouseScrollDelta.y;
                // When the wheel delta reads near zero, the legacy axis is used instead,
                // multiplied by 10.
                if (Mathf.Abs(scroll) < 0.01f) scroll = Input.GetAxis("Mouse ScrollWheel") * 10f;

                // Scrolling up narrows the view: from 30 it goes 25, 20 and so on, and stops at 4.
                // Scrolling down widens it up to 80.
                if (scroll > 0.05f) _currentZoomFov = Mathf.Max(MinZoomFov, _currentZoomFov - 5f);
                else if (scroll < -0.05f) _currentZoomFov = Mathf.Min(MaxZoomFov, _currentZoomFov + 5f);

                // Example: zoom 30 with a saved 60 gives 0.5, and zoom 4 gives about 0.067. The
                // divisor floor of 10 and the clamp keep the result between 0.05 and 1.
                ControllerDetector.throwingFocusMultiplier = Mathf.Clamp(_currentZoomFov / Mathf.Max(10f, _originalTargetFov), 0.05f, 1f);

                TargetFovField?.SetValue(player, _currentZoomFov);
                
                Camera playerCam = (Camera)CamField?.GetValue(player) ?? Camera.main;
                // Eases toward the zoom FOV each frame, at a rate scaled by frame time, instead of
                // snapping to it.
                if (playerCam != null) playerCam.fieldOfView = Mathf.Lerp(playerCam.fieldOfView, _currentZoomFov, Time.deltaTime * 25f);
            }
            else if (_isZooming)
            {
                ResetZoom();
            }
        }

        public void ResetZoom()
        {
            _isZooming = false;
            _currentZoomFov = DefaultZoomFov;
            ControllerDetector.throwingFocusMultiplier = 1f;

            var player = PlayerController.PlayerClient.Value;
            if (player != null) TargetFovField?.SetValue(player, _originalTargetFov);
        }
    }
}
