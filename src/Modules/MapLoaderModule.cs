/*
 * Lets the user switch the networked game to the lobby or to one of the three episode maps from a
 * draggable window of buttons. Each button calls TryChangeMap with a scene name. TryChangeMap
 * checks that a MultiplayerNetworkManager exists, then invokes that type's public static
 * map-change method through reflection, trying ChangeMapServer first and ChangeMap second.
 * OnMainUIClosing and OnMainUIOpening hide the window while the main UI is closed and restore its
 * earlier visibility when it reopens.
 */
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SRHM.Modules
{
    public class MapLoaderModule
    {
        public bool ShowMapLoaderWindow { get; set; } = false;
        public Rect MapLoaderWindowRect = new Rect(320, 525, 250, 126);

        public bool MapLoaderWindowWasOpen { get; set; } = false;

        /// <summary>
        /// The instance check only confirms that a manager exists. The method itself is invoked as
        /// static, with a null target and a single string argument, so whichever method is found
        /// must take exactly one parameter that accepts a string.
        /// </summary>
        public void TryChangeMap(string mapName)
        {
            if (Object.FindAnyObjectByType<MultiplayerNetworkManager>() != null)
            {
                Type mgrType = typeof(MultiplayerNetworkManager);
                MethodInfo method = mgrType.GetMethod("ChangeMapServer", BindingFlags.Public | BindingFlags.Static);
                if (method != null)
                {
                    method.Invoke(null, new object[] { mapName });
                    Plugin.Log.LogInfo($"Used ChangeMapServer to load: {mapName}");
                }
                else
                {
                    method = mgrType.GetMethod("ChangeMap", BindingFlags.Public | BindingFlags.Static);
                    if (method != null)
                    {
                        method.Invoke(null, new object[] { mapName });
                        Plugin.Log.LogInfo($"Used ChangeMap to load: {mapName}");
                    }
                    else
                    {
                        Plugin.Log.LogError($"MultiplayerNetworkManager does not contain ChangeMapServer or ChangeMap method. Cannot change map to: {mapName}");
                    }
                }
            }
            else
            {
                Plugin.Log.LogError("MultiplayerNetworkManager instance not found. Cannot change maps.");
            }
        }

        public void DrawMapLoaderWindow(int windowID)
        {
            GUILayout.BeginVertical();

            // This search runs on every GUI pass, so the buttons appear or vanish as the manager
            // comes and goes. While the manager is missing, the error is also logged on each of
            // those passes.
            if (Object.FindAnyObjectByType<MultiplayerNetworkManager>() != null)
            {
                if (GUILayout.Button("Lobby"))
                {
                    // The scene names passed here are the same ones KeypadModule matches when it
                    // scans for codes.
                    TryChangeMap("InGame");
                    Plugin.Log.LogInfo("Map change requested for: Lobby (InGame)");
                }
                if (GUILayout.Button("Zortagane (Episode 1)"))
                {
                    TryChangeMap("ZortaganeMapOlan");
                    Plugin.Log.LogInfo("Map change requested for: ZortaganeMapOlan");
                }
                if (GUILayout.Button("Yozgat (Episode 2)"))
                {
                    TryChangeMap("YozgatMapOlan");
                    Plugin.Log.LogInfo("Map change requested for: YozgatMapOlan");
                }
                if (GUILayout.Button("Seagate (Episode 3)"))
                {
                    TryChangeMap("SeagateMapOlan");
                    Plugin.Log.LogInfo("Map change requested for: SeagateMapOlan");
                }
            }
            else
            {
                GUILayout.Label("MultiplayerNetworkManager not found. Cannot load maps.");
                Plugin.Log.LogError("MultiplayerNetworkManager instance not found. Cannot load maps.");
            }
            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// Closing must run before opening for the restore to work: the current visibility is saved
        /// first, and then the window is hidden.
        /// </summary>
        public void OnMainUIClosing()
        {
            MapLoaderWindowWasOpen = ShowMapLoaderWindow;
            ShowMapLoaderWindow = false;
        }

        public void OnMainUIOpening()
        {
            ShowMapLoaderWindow = MapLoaderWindowWasOpen;
        }
    }
}
