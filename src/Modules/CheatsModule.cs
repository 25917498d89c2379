/*
 * Holds the run-bending controls: the timescale and a forced frame rate in the main menu, the
 * "Cheats" window that lists the killable entities of the scene, the "Select Entity" dropdown
 * and the "Entity Actions" window that kills an entity or teleports the player to it, and the
 * "SRHM Settings" window that puts the timescale and frame rate back to the game's defaults.
 * Update must run every frame: it keeps a forced frame rate in force and, while the dropdown is
 * open, keeps the entity list current. OnMainUIClosing and OnMainUIOpening hide the three
 * cheats windows along with the main menu and bring back the ones that were open.
 */
using System.Collections.Generic;
using System.Linq;
using SRHM.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SRHM.Modules
{
    public class CheatsModule
    {
        private const float MIN_TIMESCALE = 0.1f;
        private const float MAX_TIMESCALE = 10f;
        /// <summary>The engine's own targetFrameRate when nothing is forced.</summary>
        private const int DEFAULT_FRAME_RATE = -1;

        public Rect CheatsWindowRect = new Rect(320f, 660f, 250f, 90f);
        public Rect EntityDropdownRect = new Rect(580f, 660f, 250f, 200f);
        public Rect EntityActionWindowRect = new Rect(840f, 660f, 250f, 130f);
        public Rect SrhmSettingsWindowRect = new Rect(10f, 900f, 300f, 100f);

        private bool _showCheatsWindow = false;
        /// <summary>
        /// Opening the window scans the scene, so the count it shows is current.
        /// </summary>
        public bool ShowCheatsWindow
        {
            get => _showCheatsWindow;
            set
            {
                if (value && !_showCheatsWindow) RefreshKillableEntities();
                _showCheatsWindow = value;
            }
        }
        public bool EntityDropdownOpen { get; set; } = false;
        public bool ShowEntityActionWindow { get; set; } = false;
        public KillableEntityEntry ActionMenuEntity { get; set; } = null;

        public bool CheatsWindowWasOpen { get; set; } = false;
        public bool EntityDropdownWasOpen { get; set; } = false;
        public bool EntityActionWindowWasOpen { get; set; } = false;

        private string _timescaleInput = "1.00";
        private bool _forceFps = false;
        private int _forcedFps = 60;
        private string _forcedFpsInput = "60";

        /// <summary>Nearest to the player first.</summary>
        private List<KillableEntityEntry> _killableEntities = new List<KillableEntityEntry>();

        public void Update(bool showUI)
        {
            if (_forceFps && Application.targetFrameRate != _forcedFps)
            {
                Application.targetFrameRate = _forcedFps;
            }

            if (showUI && EntityDropdownOpen)
            {
                // Entries whose entity has been destroyed are dropped; the rest are measured again.
                _killableEntities.RemoveAll(entry => entry.GameObject == null);
                foreach (var entry in _killableEntities)
                {
                    entry.Distance = DistanceToPlayer(entry.GameObject);
                }
                _killableEntities = _killableEntities.OrderBy(entry => entry.Distance).ToList();
            }
        }

        /// <summary>
        /// Every active component that implements IDamagable, except those on the local player.
        /// </summary>
        public void RefreshKillableEntities()
        {
            PlayerController player = PlayerController.PlayerClient.Value;
            _killableEntities = Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None)
                .Where(component => component is IDamagable && component.gameObject.activeInHierarchy)
                .Where(component => player == null || component.gameObject != player.gameObject)
                .Select(component => new KillableEntityEntry
                {
                    DisplayName = $"{component.gameObject.name} ({component.GetType().Name})",
                    ShortName = component.gameObject.name,
                    Distance = DistanceToPlayer(component.gameObject),
                    Damagable = (IDamagable)component,
                    GameObject = component.gameObject,
                })
                .OrderBy(entry => entry.Distance)
                .ToList();
            Plugin.Log.LogInfo($"Found {_killableEntities.Count} killable entities.");
        }

        /// <summary>
        /// 0 when there is no player to measure from.
        /// </summary>
        private float DistanceToPlayer(GameObject target)
        {
            PlayerController player = PlayerController.PlayerClient.Value;
            return player != null ? Vector3.Distance(player.transform.position, target.transform.position) : 0f;
        }

        /// <summary>
        /// A typed value is clamped to the slider's range, as the snowball size field is. Text
        /// that doesn't parse changes nothing.
        /// </summary>
        public void DrawTimescaleControls()
        {
            GUILayout.Label($"Timescale: {Time.timeScale:F2}");
            GUILayout.BeginHorizontal();
            float newTimescale = GUILayout.HorizontalSlider(Time.timeScale, MIN_TIMESCALE, MAX_TIMESCALE);
            if (newTimescale != Time.timeScale)
            {
                SetTimescale(newTimescale);
                _timescaleInput = newTimescale.ToString("F2");
            }

            string inputTimescale = GUILayout.TextField(_timescaleInput, GUILayout.Width(70f));
            if (inputTimescale != _timescaleInput)
            {
                _timescaleInput = inputTimescale;
                if (ParseUtils.TryParseFloat(_timescaleInput, out float parsedTimescale))
                {
                    SetTimescale(Mathf.Clamp(parsedTimescale, MIN_TIMESCALE, MAX_TIMESCALE));
                }
            }
            GUILayout.EndHorizontal();
        }

        private void SetTimescale(float timescale)
        {
            Time.timeScale = timescale;
            Plugin.Log.LogInfo($"Timescale set to: {timescale}");
        }

        /// <summary>
        /// Text that doesn't parse as a whole number keeps the last good rate.
        /// </summary>
        public void DrawForcedFpsControls()
        {
            GUILayout.BeginHorizontal();
            bool newForceFps = GUILayout.Toggle(_forceFps, "Force FPS");
            string inputFps = GUILayout.TextField(_forcedFpsInput, GUILayout.Width(70f));
            GUILayout.EndHorizontal();

            if (inputFps != _forcedFpsInput)
            {
                _forcedFpsInput = inputFps;
                if (ParseUtils.TryParseInt(_forcedFpsInput, out int parsedFps))
                {
                    _forcedFps = parsedFps;
                }
            }

            // A new rate typed while forced is put in force by Update.
            if (newForceFps != _forceFps)
            {
                SetForcedFps(newForceFps);
            }
        }

        private void SetForcedFps(bool force)
        {
            _forceFps = force;
            Application.targetFrameRate = force ? _forcedFps : DEFAULT_FRAME_RATE;
            Plugin.Log.LogInfo($"Forced FPS {(force ? $"on at {_forcedFps}" : "off")}.");
        }

        public void DrawCheatsWindow(int windowID)
        {
            GUILayout.BeginVertical();
            GUILayout.Label($"Killable entities: {_killableEntities.Count}");
            if (GUILayout.Button(EntityDropdownOpen ? "Hide Entity List" : "Show Entity List"))
            {
                EntityDropdownOpen = !EntityDropdownOpen;
                if (EntityDropdownOpen)
                {
                    RefreshKillableEntities();
                }
            }
            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        public void DrawEntityDropdownWindow(int windowID)
        {
            GUILayout.BeginVertical();
            if (_killableEntities.Count == 0)
            {
                GUILayout.Label("No killable entities found.");
            }
            foreach (var entry in _killableEntities)
            {
                if (GUILayout.Button($"{entry.DisplayName} ({entry.Distance:F1}m)"))
                {
                    ActionMenuEntity = entry;
                    ShowEntityActionWindow = true;
                    EntityDropdownOpen = false;
                }
            }
            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// An entity that is gone by the time the window is drawn gets a warning, and the window
        /// closes without offering any action.
        /// </summary>
        public void DrawEntityActionWindow(int windowID)
        {
            GUILayout.BeginVertical();
            KillableEntityEntry entry = ActionMenuEntity;
            if (entry.GameObject == null)
            {
                Plugin.Log.LogWarning($"{entry.ShortName} no longer exists. Closing the action window.");
                NotificationModule.Show($"{entry.ShortName} is gone");
                CloseEntityActionWindow();
            }
            else
            {
                GUILayout.Label($"<b>{entry.DisplayName}</b>");
                GUILayout.Label($"Distance: {DistanceToPlayer(entry.GameObject):F1}m");

                if (GUILayout.Button("Kill"))
                {
                    entry.Damagable.TakeDamage(float.MaxValue);
                    Plugin.Log.LogInfo($"Killed {entry.DisplayName}.");
                    NotificationModule.Show($"Killed {entry.ShortName}");
                }
                if (GUILayout.Button("Teleport To"))
                {
                    TeleportModule.TeleportPlayer(entry.GameObject.transform.position);
                    NotificationModule.Show($"Teleported to {entry.ShortName}");
                }
                if (GUILayout.Button("Close"))
                {
                    CloseEntityActionWindow();
                }
            }
            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        private void CloseEntityActionWindow()
        {
            ShowEntityActionWindow = false;
            ActionMenuEntity = null;
        }

        public void DrawSrhmSettingsWindow(int windowID)
        {
            GUILayout.BeginVertical();
            GUILayout.Label($"Timescale: {Time.timeScale:F2}");
            GUILayout.Label(_forceFps ? $"Frame rate: forced to {_forcedFps}" : "Frame rate: not forced");
            if (GUILayout.Button("Reset to Game Defaults"))
            {
                SetTimescale(1f);
                _timescaleInput = "1.00";
                SetForcedFps(false);
                NotificationModule.Show("Timescale and frame rate reset");
            }
            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// Call this before OnMainUIOpening so that the saved state is current.
        /// </summary>
        public void OnMainUIClosing()
        {
            CheatsWindowWasOpen = ShowCheatsWindow;
            EntityDropdownWasOpen = EntityDropdownOpen;
            EntityActionWindowWasOpen = ShowEntityActionWindow;
            ShowCheatsWindow = false;
            EntityDropdownOpen = false;
            ShowEntityActionWindow = false;
        }

        public void OnMainUIOpening()
        {
            ShowCheatsWindow = CheatsWindowWasOpen;
            EntityDropdownOpen = EntityDropdownWasOpen;
            ShowEntityActionWindow = EntityActionWindowWasOpen;
        }
    }
}
