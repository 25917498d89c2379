/*
 * Lists the position and size of the open tool windows in a box at the right side of the screen,
 * toggled with F6. Update must run every frame, because the key press is seen only in the frame it
 * happens. DrawWindowPositions must run inside OnGUI and only reads the rects and open flags the
 * caller passes in.
 */
using UnityEngine;

namespace SRHM.Modules
{
    public class DebugOverlay
    {
        public bool DebugModeEnabled { get; set; } = false;

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.F6))
            {
                DebugModeEnabled = !DebugModeEnabled;
                Plugin.Log.LogInfo($"Debug Mode toggled: {DebugModeEnabled}");
            }
        }

        /// <summary>
        /// On a 1920×1080 screen, the area spans x 1620 to 1910 and y 50 to 1070.
        /// </summary>
        public void DrawWindowPositions(
            Rect mainWindowRect,
            bool[] dropdownOpen,
            Rect[] dropdownRects,
            bool colorWindowOpen,
            Rect colorWindowRect,
            bool showKeypadWindow,
            Rect keypadWindowRect,
            bool showMapLoaderWindow,
            Rect mapLoaderWindowRect,
            bool showCheatsWindow,
            Rect cheatsWindowRect,
            bool showPlayerInfo,
            Rect playerInfoWindowRect,
            bool showPlayerInfoSettings,
            Rect playerInfoSettingsWindowRect,
            bool entityDropdownOpen,
            Rect entityDropdownRect,
            Rect snowballWindowRect,
            bool snowballWindowWasOpen,
            bool showTeleportationWindow,
            Rect teleportationWindowRect,
            bool showCrosshairSettingsWindow,
            Rect crosshairSettingsWindowRect
        )
        {
            GUILayout.BeginArea(
                new Rect(Screen.width - 300, 50, 290, Screen.height - 60)
            );
            GUILayout.BeginVertical("box");

            GUILayout.Label("<b><color=yellow>Window Positions (Debug)</color></b>");

            // Built anew on every call, with word wrap so that long lines stay inside the
            // 290-pixel area.
            GUIStyle debugLabelStyle = new GUIStyle(GUI.skin.label);
            debugLabelStyle.normal.textColor = Color.white;
            debugLabelStyle.wordWrap = true;

            DisplayRectInfo("Main Window", mainWindowRect, debugLabelStyle);

            // Each index is looked up in both arrays, so dropdownOpen must be at least as long as
            // dropdownRects.
            if (dropdownRects != null && dropdownOpen != null)
            {
                for (int i = 0; i < dropdownRects.Length; i++)
                {
                    if (dropdownOpen[i])
                    {
                        DisplayRectInfo($"Dropdown {i}", dropdownRects[i], debugLabelStyle);
                    }
                }
            }

            if (colorWindowOpen)
                DisplayRectInfo("Collision Color", colorWindowRect, debugLabelStyle);
            if (showKeypadWindow)
                DisplayRectInfo("Keypad Codes", keypadWindowRect, debugLabelStyle);
            if (showMapLoaderWindow)
                DisplayRectInfo("Map Loader", mapLoaderWindowRect, debugLabelStyle);
            if (showCheatsWindow)
                DisplayRectInfo("Cheats", cheatsWindowRect, debugLabelStyle);
            if (entityDropdownOpen)
                DisplayRectInfo("Entity Dropdown", entityDropdownRect, debugLabelStyle);
            if (showPlayerInfo)
                DisplayRectInfo("Player Info", playerInfoWindowRect, debugLabelStyle);
            if (showPlayerInfoSettings)
                DisplayRectInfo(
                    "Player Info Settings",
                    playerInfoSettingsWindowRect,
                    debugLabelStyle
                );

            // Always listed, whatever its open flag. When snowballWindowWasOpen is set, the same
            // rect is listed a second time under another name.
            DisplayRectInfo("Snowball Options", snowballWindowRect, debugLabelStyle);

            if (showTeleportationWindow)
                DisplayRectInfo("Teleportation Menu", teleportationWindowRect, debugLabelStyle);
            if (showCrosshairSettingsWindow)
                DisplayRectInfo("Crosshair Settings", crosshairSettingsWindowRect, debugLabelStyle);

            if (snowballWindowWasOpen)
                DisplayRectInfo("Snowball Settings", snowballWindowRect, debugLabelStyle);

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        /// <summary>
        /// The F0 format rounds to whole pixels, so an x of 320.6 prints as 321.
        /// </summary>
        private void DisplayRectInfo(string name, Rect rect, GUIStyle style) =>
            GUILayout.Label(
                $"<b>{name}:</b> X: {rect.x:F0}, Y: {rect.y:F0}, W: {rect.width:F0}, H: {rect.height:F0}",
                style
            );
    }
}
