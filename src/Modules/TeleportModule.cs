/*
 * Drives the teleport window: the player types X, Y and Z or picks a named spot from a fixed list
 * for each scene, and the local player's transform is moved there. OnSceneChanged must be given
 * the scene name before any location shows, because both the window height and the buttons are
 * looked up by that name. DrawWindow is the window callback and runs on every GUI pass. Typed
 * coordinates go through ParseUtils, so comma decimals work. OnMainUIClosing and OnMainUIOpening
 * hide the window along with the main menu and bring it back only if it was open before.
 */
using System.Collections.Generic;
using SRHM.Common;
using UnityEngine;
using static SRHM.Plugin;

namespace SRHM.Modules
{
    /// <summary>
    /// Manages player teleportation functionality and Locations of Interest.
    /// </summary>
    public class TeleportModule
    {
        /// <summary>
        /// Window height is a fixed 150 for the coordinate section plus 25 for each location
        /// button.
        /// </summary>
        private const float TELEPORT_MENU_MIN_HEIGHT = 150f;
        private const float TELEPORT_MENU_LINE_HEIGHT = 25f;

        public bool ShowTeleportationWindow { get; set; } = false;
        /// <summary>
        /// Remembers whether the window was visible when the main menu closed, so reopening the
        /// menu can restore it.
        /// </summary>
        public bool TeleportationWindowWasOpen { get; set; } = false;
        
        // Use Screen width to ensure it's not cut off if screen is wider/narrower than 1920
        public Rect TeleportationWindowRect = new Rect(Screen.width - 260, 10, 250, 185);

        /// <summary>
        /// The fields hold raw strings so that partial or invalid input stays editable. They are
        /// parsed only when Teleport is pressed.
        /// </summary>
        private string _teleportXInput = "0";
        private string _teleportYInput = "0";
        private string _teleportZInput = "0";

        /// <summary>
        /// Stays empty until OnSceneChanged runs. No table key matches an empty name, so until then
        /// the window shows the no-locations label.
        /// </summary>
        private string _currentSceneName = "";

        /// <summary>
        /// Keys are scene names as passed to OnSceneChanged, and a scene missing from this table
        /// gets no buttons. Each list's order is the order of its buttons.
        /// </summary>
        private readonly Dictionary<string, List<LocationOfInterest>> _locationsOfInterest = new Dictionary<string, List<LocationOfInterest>>
        {
            { "InGame", new List<LocationOfInterest> {
                new LocationOfInterest("Clueboard", new Vector3(-4f, 0f, -16f)),
                new LocationOfInterest("Forklift", new Vector3(20f, 0f, -2f)),
                new LocationOfInterest("Basketball Court", new Vector3(20f, 0f, 10f))
            }},
            { "ZortaganeMapOlan", new List<LocationOfInterest> {
                new LocationOfInterest("Spawn", new Vector3(25f, 0f, 5f)),
                new LocationOfInterest("Exit Gate", new Vector3(5f, 0f, 10f)),
                new LocationOfInterest("Zmotie", new Vector3(-30f, 0f, 3f)),
                new LocationOfInterest("Top Floor Gate", new Vector3(-40f, 0f, -28f)),
                new LocationOfInterest("Arcadia", new Vector3(-50f, 0f, 0f)),
                new LocationOfInterest("Jimmy's Room", new Vector3(-50f, 0f, 18f)),
                new LocationOfInterest("Aminaking", new Vector3(-40f, 0f, 25f)),
                new LocationOfInterest("Top Floor", new Vector3(0f, 0f, 300f)),
				new LocationOfInterest("Locked Room", new Vector3(-12f, 0f, 305f)),
                new LocationOfInterest("Vent Entrance", new Vector3(-10f, 4.5f, 329f)),
                new LocationOfInterest("Zorty", new Vector3(0f, 0f, 332f)),
                new LocationOfInterest("Elevator Room", new Vector3(10f, 0f, 305f)),
                new LocationOfInterest("Secret Hatch Room", new Vector3(24f, -9f, 315f)),
                new LocationOfInterest("Garage", new Vector3(0f, 0f, -652f))
            }},
            { "YozgatMapOlan", new List<LocationOfInterest> {
                new LocationOfInterest("Spawn", new Vector3(74.5f, 15f, -402f)),
                new LocationOfInterest("After Chase", new Vector3(100f, 6f, -135f)),
                new LocationOfInterest("Basketball Court", new Vector3(88f, 1f, -60f)),
                new LocationOfInterest("Big House", new Vector3(65f, 4f, 32f)),
                new LocationOfInterest("Telerick", new Vector3(72f, 1f, 33f)),
                new LocationOfInterest("Concert Stage", new Vector3(65f, 9f, 61f)),
                new LocationOfInterest("Colin's Cabin", new Vector3(172f, 1f, 51f)),
                new LocationOfInterest("Colin's Computer", new Vector3(182f, 4.5f, 65f)),
                new LocationOfInterest("Stanford's Cabin", new Vector3(-24f, 1f, -35f)),
                new LocationOfInterest("Stanford's Computer", new Vector3(-18f, 1f, -64f)),
                new LocationOfInterest("Berry's Cabin", new Vector3(0f, 1f, 129f)),
                new LocationOfInterest("Berry's Computer", new Vector3(-11f, 1f, 126f)),
                new LocationOfInterest("Treasure", new Vector3(0f, 1f, 35f)),
                new LocationOfInterest("Golden Hand", new Vector3(65f, 1f, -97f))
            }},
            { "SeagateMapOlan", new List<LocationOfInterest> {
                new LocationOfInterest("I haven't played episode 3 yet :)", new Vector3(150f, 30f, 0f))
            }}
        };

        /// <summary>
        /// Updates internal state when scene changes, specifically adjusting window height.
        /// </summary>
        public void OnSceneChanged(string sceneName)
        {
            _currentSceneName = sceneName;
            UpdateTeleportationWindowHeight();
        }

        /// <summary>
        /// Dynamically adjusts the height of the teleportation window based on locations.
        /// </summary>
        public void UpdateTeleportationWindowHeight()
        {
            // Example: ZortaganeMapOlan has 14 locations, so the height becomes 150 + 14 × 25 =
            // 500. An unknown scene keeps 150.
            float newHeight = TELEPORT_MENU_MIN_HEIGHT;
            if (_locationsOfInterest.ContainsKey(_currentSceneName))
            {
                int locationCount = _locationsOfInterest[_currentSceneName].Count;
                newHeight += locationCount * TELEPORT_MENU_LINE_HEIGHT;
            }
            // Only the height changes; the position and width set at construction are kept.
            TeleportationWindowRect.height = newHeight;
        }

        /// <summary>
        /// Teleports the player to the specified world position.
        /// </summary>
        public static void TeleportPlayer(Vector3 targetPosition)
        {
            var player = PlayerController.PlayerClient.Value;
            if (player != null)
            {
                // The position is written exactly as given, with no adjustment to the target
                // point.
                player.transform.position = targetPosition;
                Log.LogInfo($"Player teleported to: {targetPosition}");
            }
            else
            {
                Log.LogWarning("Player not found, cannot teleport.");
            }
        }

        /// <summary>
        /// Lays out controls and ends with GUI.DragWindow, so it must run inside the window
        /// function that GUI.Window calls.
        /// </summary>
        public void DrawWindow(int windowID)
        {
            GUILayout.BeginVertical();

            GUILayout.Label("Enter Coordinates (X, Y, Z):");
            GUILayout.BeginHorizontal();
            _teleportXInput = GUILayout.TextField(_teleportXInput, GUILayout.Width(70));
            _teleportYInput = GUILayout.TextField(_teleportYInput, GUILayout.Width(70));
            _teleportZInput = GUILayout.TextField(_teleportZInput, GUILayout.Width(70));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Teleport"))
            {
                // The && chain stops at the first field that fails to parse. Any failure leaves
                // the player in place and logs one warning.
                if (ParseUtils.TryParseFloat(_teleportXInput, out float x) && 
                    ParseUtils.TryParseFloat(_teleportYInput, out float y) && 
                    ParseUtils.TryParseFloat(_teleportZInput, out float z))
                {
                    TeleportPlayer(new Vector3(x, y, z));
                }
                else
                {
                    Log.LogWarning("Invalid coordinates entered for teleportation.");
                }
            }
            if (GUILayout.Button("Clear"))
            {
                _teleportXInput = "0";
                _teleportYInput = "0";
                _teleportZInput = "0";
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(20);
            GUILayout.Label("Locations of Interest:");

            if (_locationsOfInterest.ContainsKey(_currentSceneName))
            {
                foreach (var location in _locationsOfInterest[_currentSceneName])
                {
                    // The label shows coordinates rounded to whole numbers, while the teleport
                    // uses the exact stored values.
                    if (GUILayout.Button($"{location.Name} ({location.Coordinates.x:F0}, {location.Coordinates.y:F0}, {location.Coordinates.z:F0})"))
                    {
                        TeleportPlayer(location.Coordinates);
                        // Copies the chosen spot into the fields with two decimals so it can be
                        // tweaked and sent again. In a culture that writes comma decimals this
                        // gives text such as "4,50", which TryParseFloat still reads because it
                        // turns commas into dots.
                        _teleportXInput = location.Coordinates.x.ToString("F2");
                        _teleportYInput = location.Coordinates.y.ToString("F2");
                        _teleportZInput = location.Coordinates.z.ToString("F2");
                    }
                }
            }
            else
            {
                GUILayout.Label("No specific locations of interest for this scene.");
            }

            GUILayout.EndVertical();
            // A drag area far larger than any window makes the whole window a drag handle. It
            // comes last so the controls drawn above still receive their clicks.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        public void OnMainUIClosing()
        {
            // The flag is saved before the window is hidden; doing it the other way round would
            // always record false.
            TeleportationWindowWasOpen = ShowTeleportationWindow;
            ShowTeleportationWindow = false;
        }

        public void OnMainUIOpening()
        {
            // Restores only what OnMainUIClosing saved. If that never ran, the flag is false and
            // the window stays closed.
            ShowTeleportationWindow = TeleportationWindowWasOpen;
        }
    }
}
