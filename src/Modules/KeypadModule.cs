/*
 * Reads the hidden combination of each keypad in the current episode map and shows the codes in a
 * small draggable window. FindKeypadCombo is meant to run once per scene change. It clears every
 * stored code, finds the known keypad objects for that scene by hierarchy path, reads each one's
 * non-public keypadCombo field through reflection, and sizes the window to the number found.
 * DrawKeypadWindow only reads those stored flags and strings on every GUI pass, so it keeps
 * showing whatever the last scan left until the next scan runs.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SRHM.Modules
{
    public class KeypadModule
    {
        public bool ShowKeypadWindow { get; set; } = false;
        /// <summary>
        /// The position is computed from Screen.width when the module is constructed. The window is
        /// 250 pixels wide, and its right edge sits 270 pixels in from the right side of the screen
        /// at that moment. Later resolution changes do not move it.
        /// </summary>
        public Rect KeypadWindowRect = new Rect(Screen.width - 260 - 250 - 10, 10, 250, 100);

        /// <summary>
        /// Each keypad has a found flag and a display string. The flag, not an empty string,
        /// decides whether DrawKeypadWindow shows that keypad's line.
        /// </summary>
        private bool _jimmyKeypadFound = false;
        private string _jimmyKeypadComboValue = "";

        private bool _factoryKeypadFound = false;
        private string _factoryKeypadComboValue = "";

        private bool _ritualKeypadFound = false;
        private string _ritualKeypadComboValue = "";

        private bool _jailKeypadFound = false;
        private string _jailKeypadComboValue = "";

        private bool _coloredKeypadFound = false;
        private string _coloredKeypadComboValue = "";

        /// <summary>
        /// These are used in the height calculation at the end of FindKeypadCombo. The number of
        /// keypads found is capped at MAX_KEYPAD_ROWS, and each one adds KEYPAD_LINE_HEIGHT pixels
        /// on top of the base height.
        /// </summary>
        private const float KEYPAD_LINE_HEIGHT = 25f;
        private const int MAX_KEYPAD_ROWS = 2;
        private const float KEYPAD_WINDOW_BASE_HEIGHT = 0f;

        public void FindKeypadCombo(string currentSceneName)
        {
            Plugin.Log.LogInfo($"Checking keypads in scene: {currentSceneName}");

            // Everything is reset before the scene check. This stops codes from the previous map
            // from surviving into a map where those keypads don't exist, including the lobby and
            // unknown scenes.
            _jimmyKeypadFound = false;
            _jimmyKeypadComboValue = "";
            _factoryKeypadFound = false;
            _factoryKeypadComboValue = "";
            _ritualKeypadFound = false;
            _ritualKeypadComboValue = "";
            _jailKeypadFound = false;
            _jailKeypadComboValue = "";
            _coloredKeypadFound = false;
            _coloredKeypadComboValue = "";
            KeypadWindowRect.height = KEYPAD_WINDOW_BASE_HEIGHT;

            int foundKeypadsCount = 0;

            // Returning here skips the final height calculation, so in the lobby the window height
            // stays at the base value of 0.
            if (currentSceneName == "InGame")
            {
                Plugin.Log.LogInfo("In Lobby scene, clearing all keypad info.");
                return;
            }

            // Each scene branch follows the same chain: find the object by its full hierarchy
            // path, get the component by its type name string, then read the non-public instance
            // field. Any missing link logs a warning and leaves that keypad's flag false, while
            // the other keypads in the branch are still tried.
            if (currentSceneName == "ZortaganeMapOlan")
            {
                Plugin.Log.LogInfo("Searching for Episode 1 keypads.");
                GameObject jimmyKeypadGO = GameObject.Find("PUZZLE2/ArcadeShopAndJimmysRoom/JimmySituation/JimmySecurityRoomKeypad");
                if (jimmyKeypadGO != null)
                {
                    // The component is fetched by type name rather than by a compiled type, and
                    // its runtime type is then used for the field lookup.
                    Component jimmyKeypadComponent = jimmyKeypadGO.GetComponent("Keypad");
                    if (jimmyKeypadComponent != null)
                    {
                        FieldInfo keypadComboField = jimmyKeypadComponent.GetType().GetField("keypadCombo", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (keypadComboField != null)
                        {
                            // The field's value is stored in its ToString form, so whatever type
                            // keypadCombo has, the window only ever shows text.
                            _jimmyKeypadComboValue = keypadComboField.GetValue(jimmyKeypadComponent).ToString();
                            _jimmyKeypadFound = true;
                            foundKeypadsCount++;
                        }
                        else
                        {
                            Plugin.Log.LogWarning("Jimmy's Keypad component found, but 'keypadCombo' field not found.");
                        }
                    }
                    else
                    {
                        Plugin.Log.LogWarning("Jimmy's Keypad component not found on GameObject.");
                    }
                }
                else
                {
                    Plugin.Log.LogWarning("Jimmy's Keypad GameObject not found.");
                }

                GameObject factoryKeypadGO = GameObject.Find("Factory/FactoryParent/networked/FirstDoorPuzzle/FactoryDoorKeypad");
                if (factoryKeypadGO != null)
                {
                    Component factoryKeypadComponent = factoryKeypadGO.GetComponent("Keypad");
                    if (factoryKeypadComponent != null)
                    {
                        FieldInfo keypadComboField = factoryKeypadComponent.GetType().GetField("keypadCombo", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (keypadComboField != null)
                        {
                            _factoryKeypadComboValue = keypadComboField.GetValue(factoryKeypadComponent).ToString();
                            _factoryKeypadFound = true;
                            foundKeypadsCount++;
                        }
                        else
                        {
                            Plugin.Log.LogWarning("Factory Keypad component found, but 'keypadCombo' field not found.");
                        }
                    }
                    else
                    {
                        Plugin.Log.LogWarning("Factory Keypad component not found on GameObject.");
                    }
                }
                else
                {
                    Plugin.Log.LogWarning("Factory Keypad GameObject not found.");
                }
            }
            else if (currentSceneName == "YozgatMapOlan")
            {
                Plugin.Log.LogInfo("Searching for Episode 2 keypads.");
                GameObject ritualKeypadGO = GameObject.Find("BerrysCabin/Puzzle/RitualKeypad");
                if (ritualKeypadGO != null)
                {
                    Component ritualKeypadComponent = ritualKeypadGO.GetComponent("Keypad");
                    if (ritualKeypadComponent != null)
                    {
                        FieldInfo keypadComboField = ritualKeypadComponent.GetType().GetField("keypadCombo", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (keypadComboField != null)
                        {
                            _ritualKeypadComboValue = keypadComboField.GetValue(ritualKeypadComponent).ToString();
                            _ritualKeypadFound = true;
                            foundKeypadsCount++;
                        }
                        else
                        {
                            Plugin.Log.LogWarning("Ritual Keypad component found, but 'keypadCombo' field not found.");
                        }
                    }
                    else
                    {
                        Plugin.Log.LogWarning("Ritual Keypad component not found on GameObject.");
                    }
                }
                else
                {
                    Plugin.Log.LogWarning("Ritual Keypad GameObject not found.");
                }

                GameObject coloredKeypadGO = GameObject.Find("ColinsCabin/Puzzle/ColoredKeypad");
                if (coloredKeypadGO != null)
                {
                    Component coloredKeypadComponent = coloredKeypadGO.GetComponent("ColoredKeypad");
                    if (coloredKeypadComponent != null)
                    {
                        // The field is looked up on the base type because Type.GetField, called on
                        // a derived type, does not return private fields declared in a base class.
                        FieldInfo keypadComboField = coloredKeypadComponent.GetType().BaseType.GetField("keypadCombo", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (keypadComboField != null)
                        {
                            // Each character of the raw value becomes one bold segment. The
                            // characters r, g, b and y become colored word labels using rich-text
                            // color tags, and any other character is shown bold as itself. For
                            // example, a raw value of "ry" becomes the Red and Yellow segments
                            // joined by a comma and a space.
                            string coloredKeypadRawValue = keypadComboField.GetValue(coloredKeypadComponent).ToString();
                            List<string> colorSegments = new List<string>();
                            foreach (char c in coloredKeypadRawValue)
                            {
                                switch (c)
                                {
                                    case 'r': colorSegments.Add("<b><color=red>Red</color></b>"); break;
                                    case 'g': colorSegments.Add("<b><color=green>Green</color></b>"); break;
                                    case 'b': colorSegments.Add("<b><color=#009EFF>Blue</color></b>"); break;
                                    case 'y': colorSegments.Add("<b><color=yellow>Yellow</color></b>"); break;
                                    default: colorSegments.Add("<b>" + c.ToString() + "</b>"); break;
                                }
                            }
                            _coloredKeypadComboValue = string.Join(", ", colorSegments);
                            _coloredKeypadFound = true;
                            foundKeypadsCount++;
                        }
                        else
                        {
                            Plugin.Log.LogWarning("Colored Keypad component found, but 'keypadCombo' field not found in base class.");
                        }
                    }
                    else
                    {
                        Plugin.Log.LogWarning("Colored Keypad component not found on GameObject.");
                    }
                }
                else
                {
                    Plugin.Log.LogWarning("Colored Keypad GameObject not found.");
                }
            }
            else if (currentSceneName == "SeagateMapOlan")
            {
                Plugin.Log.LogInfo("Searching for Episode 3 keypads.");
                // GameObject.Find matches names literally, so the parent's name has to appear here
                // exactly, dashes and bars included.
                GameObject jailKeypadGO = GameObject.Find("----------| Environment |----------/Islands/PirateIsland/PirateIsland_Indoor/puzzle/Keypad");
                if (jailKeypadGO != null)
                {
                    Component jailKeypadComponent = jailKeypadGO.GetComponent("Keypad");
                    if (jailKeypadComponent != null)
                    {
                        FieldInfo keypadComboField = jailKeypadComponent.GetType().GetField("keypadCombo", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (keypadComboField != null)
                        {
                            _jailKeypadComboValue = keypadComboField.GetValue(jailKeypadComponent).ToString();
                            _jailKeypadFound = true;
                            foundKeypadsCount++;
                        }
                        else
                        {
                            Plugin.Log.LogWarning("Jail Keypad component found, but 'keypadCombo' field not found.");
                        }
                    }
                    else
                    {
                        Plugin.Log.LogWarning("Jail Keypad component not found on GameObject.");
                    }
                }
                else
                {
                    Plugin.Log.LogWarning("Jail Keypad GameObject not found.");
                }
            }
            else
            {
                // Any other scene keeps the cleared state and falls through to the height
                // calculation with a count of 0.
                Plugin.Log.LogInfo($"Not in a known keypad scene ({currentSceneName}), clearing all keypad info.");
            }

            // Worked values: Episode 1 or 2 with both keypads found gives 0 + 2 × 25 = 50. Episode
            // 3 with its single keypad gives 25. Nothing found gives 0. Because of the cap, the
            // result never exceeds 50.
            KeypadWindowRect.height = KEYPAD_WINDOW_BASE_HEIGHT + (Mathf.Min(foundKeypadsCount, MAX_KEYPAD_ROWS) * KEYPAD_LINE_HEIGHT);
        }

        /// <summary>
        /// This is called as the window function on every GUI pass. It reads only the state left by
        /// FindKeypadCombo and never searches the scene itself.
        /// </summary>
        public void DrawKeypadWindow(int windowID)
        {
            GUILayout.BeginVertical();

            // Lines appear in this fixed order regardless of which scene produced them.
            if (_jimmyKeypadFound)
            {
                GUILayout.Label($"Jimmy's Keypad: {_jimmyKeypadComboValue}");
            }

            if (_factoryKeypadFound)
            {
                GUILayout.Label($"Factory Keypad: {_factoryKeypadComboValue}");
            }

            if (_ritualKeypadFound)
            {
                GUILayout.Label($"Ritual Keypad: {_ritualKeypadComboValue}");
            }

            if (_jailKeypadFound)
            {
                GUILayout.Label($"Jail Keypad: {_jailKeypadComboValue}");
            }

            // The 20-pixel spacer is added whenever the colored keypad line is absent. That is
            // every case except Episode 2 with that keypad found, so the window always has at
            // least some laid-out content.
            if (_coloredKeypadFound)
            {
                GUILayout.Label($"Colored Keypad: {_coloredKeypadComboValue}");
            }
            else
            {
                GUILayout.Space(20);
            }

            GUILayout.EndVertical();
            // A drag rectangle far larger than the window makes the whole window surface a drag
            // handle. It is called after the labels have been laid out.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }
    }
}
