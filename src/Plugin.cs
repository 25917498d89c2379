/*
 * Hosts the overlay: it builds every helper module once in Awake, forwards per-frame updates to
 * them, and draws their IMGUI windows in OnGUI. A RightShift press flips the main menu, but only
 * while a player exists, and each module is told whether the menu is opening or closing so it can
 * refresh or tidy up. Scene changes are passed on so modules can reload per-scene data such as
 * keypad codes, teleport points and available items. Window rectangles live in the modules; OnGUI
 * hands each one to GUILayout.Window and stores the returned rect back, and every window uses its
 * own fixed ID.
 */
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SRHM
{
    /// <summary>
    /// Value type pairing a display name with a world position; being a struct, each copy carries
    /// its own fields.
    /// </summary>
    public struct LocationOfInterest
    {
        public string Name;
        public Vector3 Coordinates;
        public LocationOfInterest(string name, Vector3 coords)
        {
            Name = name;
            Coordinates = coords;
        }
    }

    /// <summary>
    /// The identity comes from PluginInfo, whose version statusText in Awake also shows.
    /// </summary>
    [BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    public class Plugin: BaseUnityPlugin
    {
        /// <summary>
        /// Assigned in Awake, so it is null before the plugin has woken and any logging through it
        /// before then would throw.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;

        /// <summary>
        /// Main menu visibility; passed into several module Update calls each frame and gates the
        /// main menu, slot dropdowns, color, settings and snowball windows in OnGUI.
        /// </summary>
        private bool showUI = false;
        private string statusText;

        private Modules.CheatsModule _cheats;
        private Modules.TeleportModule _teleport;
        private Modules.InventoryModule _inventory;
        private Modules.CollisionVisualizer _collisionVisualizer;
        private Modules.CrosshairModule _crosshair;
        private Modules.KeypadModule _keypad;
        private Modules.SnowballModule _snowball;
        private Modules.MapLoaderModule _mapLoader;
        private Modules.PlayerInfoModule _playerInfo;
        private Modules.DebugOverlay _debugOverlay;
        private Modules.ZoomModule _zoom;
        private Modules.NotificationModule _notification;

        /// <summary>
        /// Starts at y 40, just below the status label area drawn in OnGUI (y 10 to 40). It is also
        /// used to place the snowball window and is handed to the debug overlay.
        /// </summary>
        private Rect windowRect = new Rect(10, 40, 300, 720); // Main Menu

        /// <summary>
        /// Modules are built before the scene hook is added, and the item list is fetched here only
        /// if a player already exists; otherwise the next scene change fills it.
        /// </summary>
        void Awake()
        {
            Log = this.Logger;
            Log.LogInfo($"Plugin {PluginInfo.PLUGIN_NAME} is loaded!");
            statusText = $"SRHM {PluginInfo.PLUGIN_VERSION} by BELRENIX CLASSIC";

            _cheats = new Modules.CheatsModule();
            _teleport = new Modules.TeleportModule();
            // Rect is a struct, so the inventory receives the menu's starting rect by value and
            // does not see later drags of the main menu through it.
            _inventory = new Modules.InventoryModule(windowRect);
            _collisionVisualizer = new Modules.CollisionVisualizer();
            _crosshair = new Modules.CrosshairModule();
            _keypad = new Modules.KeypadModule();
            _snowball = new Modules.SnowballModule();
            _mapLoader = new Modules.MapLoaderModule();
            _playerInfo = new Modules.PlayerInfoModule();
            _debugOverlay = new Modules.DebugOverlay();
            _zoom = new Modules.ZoomModule();
            _notification = new Modules.NotificationModule(); // Initialize notification module

            // Scene loads after startup reach keypad, teleport, snowball and inventory through
            // OnActiveSceneChanged.
            SceneManager.activeSceneChanged += OnActiveSceneChanged;
            if (PlayerController.PlayerClient.Value != null)
            {
                _inventory.UpdateAvailableItems();
            }
            _collisionVisualizer.Initialize();
        }

        /// <summary>
        /// The toggle is read first so every module below sees this frame's showUI value rather
        /// than the previous one.
        /// </summary>
        void Update()
        {
            HandleToggleUIInput();
            _cheats.Update(showUI);
            _snowball.Update();
            _inventory.Update(showUI);
            _collisionVisualizer.Update();
            _debugOverlay.Update();
            _zoom.Update(showUI);
            _notification.Update();
        }

        private void HandleToggleUIInput()
        {
            // GetKeyDown is true only in the frame the key goes down, so holding RightShift flips
            // the menu once.
            if (Input.GetKeyDown(KeyCode.RightShift))
            {
                Log.LogInfo("RightShift key pressed.");
                // Without a player the menu cannot be opened or closed, and showUI keeps its
                // current value.
                if (PlayerController.PlayerClient.Value != null)
                {
                    Log.LogInfo("PlayerController found. Toggling UI.");
                    showUI = !showUI;
                    Log.LogInfo($"Main UI toggled: {showUI}");

                    if (showUI)
                    {
                        // Opening refreshes module state before the menu is drawn in this frame's
                        // OnGUI.
                        _inventory.RequestRefresh();
                        _collisionVisualizer.OnMainUIOpening();
                        _mapLoader.OnMainUIOpening();
                        _teleport.OnMainUIOpening();

                        _cheats.OnMainUIOpening();
                        _crosshair.OnMainUIOpening();
                        _playerInfo.OnMainUIOpening();
                    }
                    else
                    {
                        _collisionVisualizer.OnMainUIClosing();
                        _mapLoader.OnMainUIClosing();
                        // The snowball module is given its own HasSnowball flag so its closing
                        // logic can depend on whether a snowball is held.
                        _snowball.OnMainUIClosing(_snowball.HasSnowball);
                        _teleport.OnMainUIClosing();

                        _cheats.OnMainUIClosing();
                        _crosshair.OnMainUIClosing();
                        _playerInfo.OnMainUIClosing();
                        // DropdownOpen flags persist, so without this a dropdown left open would
                        // reappear the next time the menu is opened.
                        _inventory.CloseAllDropdowns();
                    }
                }
                else
                {
                    Log.LogWarning("PlayerController not found when RightShift pressed. Cannot toggle Main UI.");
                    Log.LogWarning("Player not found, cannot toggle Main UI.");
                }
            }
        }

        // Runs when a new scene loads/unloads
        private void OnActiveSceneChanged(Scene current, Scene next)
        {
            Log.LogInfo($"Scene changed from {current.name} to {next.name}");

            _snowball.OnSceneChanged();

            // Keypad codes are looked up by the new scene's name.
            _keypad.FindKeypadCombo(next.name);

            _teleport.OnSceneChanged(next.name);

            // The item list is refreshed only when the new scene has a player.
            if (PlayerController.PlayerClient.Value != null)
            {
                _inventory.UpdateAvailableItems();
            }
        }

        /// <summary>
        /// Windows are drawn in a fixed order each pass. The status label, crosshair and
        /// notification are drawn whether or not the menu is shown.
        /// </summary>
        void OnGUI()
        {
            GUILayout.BeginArea(new Rect(10, 10, 300, 30));
            GUILayout.Label(statusText);
            GUILayout.EndArea();

            // Drawn outside the showUI check, so the crosshair stays visible with the menu hidden.
            if (_crosshair.ShowCrosshair)
            {
                _crosshair.DrawCrosshair();
            }

            if (showUI)
            {
                // GUILayout.Window returns the rect after dragging and layout; storing it back is
                // what lets the window move and stay where it was put.
                windowRect = GUILayout.Window(
                    WindowId.Main,
                    windowRect,
                    ModWindow,
                    "Speedrun Routing Helper Mod"
                );

                // Dropdowns take window IDs 1 up to SelectedItems.Length, so the slot count must
                // stay at five or fewer to keep clear of ID 6 used by the color window.
                for (int i = 0; i < _inventory.SelectedItems.Length; i++)
                {
                    // A for-loop variable is shared by every iteration, so a lambda using i
                    // directly would read whatever value i holds when it runs; the copy pins each
                    // dropdown to its own slot.
                    int slotIndexCopy = i;
                    if (_inventory.DropdownOpen[i])
                    {
                        _inventory.DropdownRects[i] = GUILayout.Window(
                            WindowId.SlotDropdownBase + i,
                            _inventory.DropdownRects[i],
                            (int id) => { _inventory.DrawDropdownWindow(id, slotIndexCopy); },
                            "Select Item"
                        );
                    }
                }

                if (_collisionVisualizer.ColorWindowOpen)
                {
                    _collisionVisualizer.ColorWindowRect = GUILayout.Window(
                        WindowId.CollisionColor,
                        _collisionVisualizer.ColorWindowRect,
                        _collisionVisualizer.DrawColorWindow,
                        "Collision Display Settings"
                    );
                }

                // Drawn whenever the menu is shown; it has no visibility flag of its own.
                _cheats.SrhmSettingsWindowRect = GUILayout.Window(
                    WindowId.SrhmSettings,
                    _cheats.SrhmSettingsWindowRect,
                    _cheats.DrawSrhmSettingsWindow,
                    "SRHM Settings"
                );
            }

            // This and the following windows sit outside the showUI check, so they stay on screen
            // after the menu is hidden and only their own flags control them.
            if (_keypad.ShowKeypadWindow)
            {
                _keypad.KeypadWindowRect = GUILayout.Window(WindowId.KeypadCodes, _keypad.KeypadWindowRect, _keypad.DrawKeypadWindow, "Keypad Codes");
            }
            if (_mapLoader.ShowMapLoaderWindow)
            {
                _mapLoader.MapLoaderWindowRect = GUILayout.Window(WindowId.MapLoader, _mapLoader.MapLoaderWindowRect, _mapLoader.DrawMapLoaderWindow, "Map Loader");
            }

            if (_cheats.ShowCheatsWindow)
            {
                _cheats.CheatsWindowRect = GUILayout.Window(WindowId.Cheats, _cheats.CheatsWindowRect, _cheats.DrawCheatsWindow, "Cheats");
                // Nested under ShowCheatsWindow, so hiding the cheats window also hides the entity
                // dropdown and action windows. The action window also needs a non-null
                // ActionMenuEntity.
                if (_cheats.EntityDropdownOpen)
                {
                    _cheats.EntityDropdownRect = GUILayout.Window(WindowId.EntityDropdown, _cheats.EntityDropdownRect, _cheats.DrawEntityDropdownWindow, "Select Entity");
                }
                if (_cheats.ShowEntityActionWindow && _cheats.ActionMenuEntity != null)
                {
                    _cheats.EntityActionWindowRect = GUILayout.Window(WindowId.EntityActionMenu, _cheats.EntityActionWindowRect, _cheats.DrawEntityActionWindow, "Entity Actions");
                }
            }

            if (_playerInfo.ShowPlayerInfoWindow)
            {
                _playerInfo.PlayerInfoWindowRect = GUILayout.Window(WindowId.PlayerInfo, _playerInfo.PlayerInfoWindowRect, _playerInfo.DrawMainWindow, "Player Info");
            }
            if (_playerInfo.ShowPlayerInfoSettingsWindow)
            {
                _playerInfo.PlayerInfoSettingsWindowRect = GUILayout.Window(WindowId.PlayerInfoSettings, _playerInfo.PlayerInfoSettingsWindowRect, _playerInfo.DrawSettingsWindow, "Player Info Settings");
            }

            if (showUI && _snowball.HasSnowball)
            {
                // While the snowball window is still in the menu's column (x 10) and its top is
                // above the menu's bottom plus 5, it is pushed to 10 below the menu. For example,
                // with the menu at y 40 and height 720, yMax is 760, so a window at (10, 500)
                // moves to y 770. Once dragged to another x it is left where it is.
                if (_snowball.SnowballWindowRect.x == 10 && _snowball.SnowballWindowRect.y < (windowRect.yMax + 5))
                {
                    _snowball.SnowballWindowRect.y = windowRect.yMax + 10;
                }
                _snowball.SnowballWindowRect = GUILayout.Window(
                    WindowId.Snowball,
                    _snowball.SnowballWindowRect,
                    _snowball.DrawSnowballWindow,
                    "Snowball Options"
                );
            }

            if (_teleport.ShowTeleportationWindow)
            {
                _teleport.TeleportationWindowRect = GUILayout.Window(WindowId.Teleportation, _teleport.TeleportationWindowRect, _teleport.DrawWindow, "Teleportation Menu");
            }

            if (_crosshair.ShowCrosshairSettingsWindow)
            {
                _crosshair.CrosshairSettingsWindowRect = GUILayout.Window(WindowId.CrosshairSettings, _crosshair.CrosshairSettingsWindowRect, _crosshair.DrawCrosshairSettingsWindow, "Crosshair Settings");
            }

            if (_debugOverlay.DebugModeEnabled)
            {
                // Each window's visibility flag and rect are passed as pairs, except the snowball,
                // whose rect comes before SnowballWindowWasOpen, and the main menu, whose rect is
                // passed alone.
                _debugOverlay.DrawWindowPositions(
                    windowRect,
                    _inventory.DropdownOpen,
                    _inventory.DropdownRects,
                    _collisionVisualizer.ColorWindowOpen,
                    _collisionVisualizer.ColorWindowRect,
                    _keypad.ShowKeypadWindow,
                    _keypad.KeypadWindowRect,
                    _mapLoader.ShowMapLoaderWindow,
                    _mapLoader.MapLoaderWindowRect,
                    _cheats.ShowCheatsWindow,
                    _cheats.CheatsWindowRect,
                    _playerInfo.ShowPlayerInfoWindow,
                    _playerInfo.PlayerInfoWindowRect,
                    _playerInfo.ShowPlayerInfoSettingsWindow,
                    _playerInfo.PlayerInfoSettingsWindowRect,
                    _cheats.EntityDropdownOpen,
                    _cheats.EntityDropdownRect,
                    _snowball.SnowballWindowRect,
                    _snowball.SnowballWindowWasOpen,
                    _teleport.ShowTeleportationWindow,
                    _teleport.TeleportationWindowRect,
                    _crosshair.ShowCrosshairSettingsWindow,
                    _crosshair.CrosshairSettingsWindowRect
                );
            }

            _notification.DrawNotificationWindow();
        }

        /// <summary>
        /// Body of the main menu window. Each toggle returns its new value, which is written
        /// straight back to the module, so a click takes effect on the same pass.
        /// </summary>
        private void ModWindow(int windowID)
        {
            _inventory.DrawSlotButtons();
            _cheats.DrawTimescaleControls();
            _cheats.DrawForcedFpsControls();
            GUILayout.Space(10);

            _keypad.ShowKeypadWindow = GUILayout.Toggle(_keypad.ShowKeypadWindow, "Show Keypad Codes");
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            _playerInfo.ShowPlayerInfoWindow = GUILayout.Toggle(_playerInfo.ShowPlayerInfoWindow, "Show Player Info");
            if (GUILayout.Button(_playerInfo.ShowPlayerInfoSettingsWindow ? "Hide Settings" : "Settings"))
            {
                _playerInfo.ShowPlayerInfoSettingsWindow = !_playerInfo.ShowPlayerInfoSettingsWindow;
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            _crosshair.ShowCrosshair = GUILayout.Toggle(_crosshair.ShowCrosshair, "Show Crosshair");
            if (GUILayout.Button(_crosshair.ShowCrosshairSettingsWindow ? "Hide Crosshair Settings" : "Show Crosshair Settings"))
            {
                _crosshair.ShowCrosshairSettingsWindow = !_crosshair.ShowCrosshairSettingsWindow;
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            // The old and new values are compared so SetCollisionVisualizationEnabled runs only
            // when the toggle actually changes, not on every OnGUI pass.
            bool newShowCollisions = GUILayout.Toggle(_collisionVisualizer.ShowCollisions, "Show Colliders");
            if (newShowCollisions != _collisionVisualizer.ShowCollisions)
            {
                _collisionVisualizer.ShowCollisions = newShowCollisions;
                _collisionVisualizer.SetCollisionVisualizationEnabled(newShowCollisions);
            }
            if (GUILayout.Button(_collisionVisualizer.ColorWindowOpen ? "Hide Color Settings" : "Show Color Settings"))
            {
                _collisionVisualizer.ColorWindowOpen = !_collisionVisualizer.ColorWindowOpen;
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.Space(10);

            if (GUILayout.Button(_cheats.ShowCheatsWindow ? "Hide Cheats" : "Show Cheats"))
            {
                _cheats.ShowCheatsWindow = !_cheats.ShowCheatsWindow;
            }
            GUILayout.Space(10);

            if (GUILayout.Button(_mapLoader.ShowMapLoaderWindow ? "Hide Map Loader" : "Show Map Loader"))
            {
                _mapLoader.ShowMapLoaderWindow = !_mapLoader.ShowMapLoaderWindow;
            }
            GUILayout.Space(10);

            if (GUILayout.Button(_teleport.ShowTeleportationWindow ? "Hide Teleportation Menu" : "Show Teleportation Menu"))
            {
                _teleport.ShowTeleportationWindow = !_teleport.ShowTeleportationWindow;
                if (_teleport.ShowTeleportationWindow)
                {
                    // The height is recomputed only when the teleport window opens, not while it
                    // stays open.
                    _teleport.UpdateTeleportationWindowHeight();
                }

            }

            // The drag area is far larger than any window, so the whole main menu can be dragged.
            // It is called after the controls so buttons and toggles still receive their clicks.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }
    }
}
