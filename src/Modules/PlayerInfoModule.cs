/*
 * Shows live readings of the local player in one draggable window and lets the user choose which
 * readings appear in a second settings window. The six Show flags drive both the rows
 * DrawMainWindow draws and the height UpdateWindowHeight computes. The settings window
 * recalculates the height as soon as any flag changes. OnMainUIClosing and OnMainUIOpening hide
 * and restore only the settings window; the readings window keeps its own visibility.
 */
using UnityEngine;

namespace SRHM.Modules
{
    public class PlayerInfoModule
    {
        public bool ShowPlayerInfoWindow { get; set; } = false;
        public bool ShowPlayerInfoSettingsWindow { get; set; } = false;

        public Rect PlayerInfoWindowRect = new Rect(Screen.width / 2 - 140, 10, 280, 70);
        public Rect PlayerInfoSettingsWindowRect = new Rect(Screen.width / 2 + 150, 10, 240, 165);

        public bool PlayerInfoSettingsWindowWasOpen { get; set; } = false;

        public bool ShowPosition { get; set; } = true;
        public bool ShowSpeed { get; set; } = true;
        public bool ShowGrounded { get; set; } = false;
        public bool ShowHealth { get; set; } = false;
        public bool ShowAngles { get; set; } = false;
        public bool ShowSanity { get; set; } = false;

        /// <summary>
        /// The height calculation runs once here so the starting rectangle matches the default
        /// flags.
        /// </summary>
        public PlayerInfoModule()
        {
            UpdateWindowHeight();
        }

        /// <summary>
        /// Each visible row adds 22 pixels to a base of 26, with 50 as the floor. The defaults
        /// (position and speed) give 26 + 2 × 22 = 70, which matches the initial rectangle. No rows
        /// gives 26, which is raised to 50. All six rows give 158.
        /// </summary>
        public void UpdateWindowHeight()
        {
            int rows = 0;
            if (ShowPosition) rows++;
            if (ShowSpeed) rows++;
            if (ShowGrounded) rows++;
            if (ShowHealth) rows++;
            if (ShowAngles) rows++;
            if (ShowSanity) rows++;
            PlayerInfoWindowRect.height = Mathf.Max(50f, 26f + (rows * 22f));
        }

        public void DrawMainWindow(int windowID)
        {
            GUILayout.BeginVertical();

            // The player is looked up on every draw, so the window switches to the "Player not
            // found" label when there is no local player and switches back when one appears.
            PlayerController pc = PlayerController.PlayerClient.Value;
            if (pc != null)
            {
                GUIStyle statusStyle = new GUIStyle(GUI.skin.label)
                {
                    normal = { textColor = Color.white },
                    alignment = TextAnchor.MiddleLeft
                };

                if (ShowPosition)
                {
                    Vector3 pos = pc.transform.position;
                    GUILayout.Label($"<b>Pos:</b> X: {pos.x:F2} Y: {pos.y:F2} Z: {pos.z:F2}", statusStyle);
                }

                if (ShowSpeed)
                {
                    float hVel = pc.Data.velocityXZ.magnitude;
                    float vVel = pc.Data.velocityY;
                    GUILayout.Label($"<b>Speed (XZ):</b> {hVel:F2} m/s | <b>Y:</b> {vVel:F2}", statusStyle);
                }

                if (ShowGrounded)
                {
                    string stateText;
                    // Swimming is checked before grounded, so a player who is both swimming and
                    // grounded is shown as swimming, with the swim state's own name in brackets.
                    if (pc.Data.swimState != SwimFlags.NOT_SWIMMING)
                    {
                        stateText = $"Swimming ({pc.Data.swimState})";
                    }
                    else if (pc.Data.isGrounded)
                    {
                        stateText = "Grounded";
                    }
                    else
                    {
                        stateText = "In Air";
                    }
                    GUILayout.Label($"<b>State:</b> {stateText}", statusStyle);
                }

                if (ShowHealth)
                {
                    string deadText = pc.IsDead ? "<color=red>Dead</color>" : "<color=green>Alive</color>";
                    GUILayout.Label($"<b>Health:</b> {pc.Health} ({deadText})", statusStyle);
                }

                if (ShowAngles)
                {
                    GUILayout.Label($"<b>Facing:</b> Yaw: {pc.Data.yaw:F1}° | Pitch: {pc.Data.pitch:F1}°", statusStyle);
                }

                if (ShowSanity)
                {
                    // With no Syncer the reading falls back to 0 and is still shown, as 0.0%.
                    float sanity = (pc.Syncer != null) ? pc.Syncer.Sanity : 0f;
                    GUILayout.Label($"<b>Sanity:</b> {sanity:F1}%", statusStyle);
                }
            }
            else
            {
                GUIStyle naStyle = new GUIStyle(GUI.skin.label)
                {
                    normal = { textColor = Color.white },
                    alignment = TextAnchor.MiddleCenter
                };
                GUILayout.Label("Player not found", naStyle);
            }

            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        public void DrawSettingsWindow(int windowID)
        {
            GUILayout.BeginVertical();

            // Each toggle returns the possibly changed value. The height is recalculated only when
            // that value differs, so a pass with no clicks does no extra work.
            bool newShowPos = GUILayout.Toggle(ShowPosition, " Show Position (X, Y, Z)");
            if (newShowPos != ShowPosition)
            {
                ShowPosition = newShowPos;
                UpdateWindowHeight();
            }

            bool newShowSpeed = GUILayout.Toggle(ShowSpeed, " Show Speed & Y Velocity");
            if (newShowSpeed != ShowSpeed)
            {
                ShowSpeed = newShowSpeed;
                UpdateWindowHeight();
            }

            bool newShowGrounded = GUILayout.Toggle(ShowGrounded, " Show Grounded / Swim State");
            if (newShowGrounded != ShowGrounded)
            {
                ShowGrounded = newShowGrounded;
                UpdateWindowHeight();
            }

            bool newShowHealth = GUILayout.Toggle(ShowHealth, " Show Health & Status");
            if (newShowHealth != ShowHealth)
            {
                ShowHealth = newShowHealth;
                UpdateWindowHeight();
            }

            bool newShowAngles = GUILayout.Toggle(ShowAngles, " Show Facing Angles");
            if (newShowAngles != ShowAngles)
            {
                ShowAngles = newShowAngles;
                UpdateWindowHeight();
            }

            bool newShowSanity = GUILayout.Toggle(ShowSanity, " Show Sanity Level");
            if (newShowSanity != ShowSanity)
            {
                ShowSanity = newShowSanity;
                UpdateWindowHeight();
            }

            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// Only the settings window is saved and hidden here. Call closing before opening so the
        /// saved state is current.
        /// </summary>
        public void OnMainUIClosing()
        {
            PlayerInfoSettingsWindowWasOpen = ShowPlayerInfoSettingsWindow;
            ShowPlayerInfoSettingsWindow = false;
        }

        public void OnMainUIOpening()
        {
            ShowPlayerInfoSettingsWindow = PlayerInfoSettingsWindowWasOpen;
        }
    }
}
