/*
 * Stand-in for the host program, the game's player with BepInEx in it: it does the host's part
 * and no more. Start loads every BepInEx plug-in class of SRHM onto a kept GameObject, as the
 * chainloader would, and loads the lobby. Run takes one command a line (see Help) and runs the
 * engine's frame loop; the plug-in's log lines print as they happen, and "frame" prints what
 * OnGUI drew in the last frame.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public class GameHost
    {
        public const string Help = "commands: frame [n] | key K | hold K | release K | scroll D | click WINDOW / TEXT | type WINDOW / N TEXT | slide WINDOW / N VALUE | drag WINDOW / DX DY | scene NAME | pause on|off | world";

        public static void Main()
        {
            var host = new GameHost();
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Run(line);
            }
        }

        /// <summary>A new host starts from an empty engine, as a new game process would.</summary>
        public GameHost()
        {
            EngineLoop.Reset();
        }

        public void Start()
        {
            var manager = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(manager);
            // Only SRHM's own assembly is searched here, and each plug-in class with a BepInPlugin
            // attribute is added in the order reflection returns it, whereas the BepInEx
            // chainloader scans the assemblies in its plugins folder, sorts plug-ins by their
            // declared dependencies and skips those whose process filter or dependencies are not
            // met.
            foreach (Type type in typeof(SRHM.Plugin).Assembly.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t)))
            {
                BepInPlugin info = type.GetCustomAttribute<BepInPlugin>();
                if (info == null) continue;
                Console.WriteLine($"[Info   :BepInEx] Loading [{info.Name} {info.Version}]");
                manager.AddComponent(type);
            }
            SceneManager.LoadScene("InGame");
        }

        public void Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] aimed = rest.Split(new[] { '/' }, 2);
            string window = aimed[0].Trim();
            string[] args = aimed.Length > 1 ? aimed[1].Trim().Split(new[] { ' ' }, 2) : new string[0];
            try
            {
                switch (words[0])
                {
                    case "": break;
                    case "frame": Frames(rest == "" ? 1 : int.Parse(rest)); break;
                    case "key": Input.Press(Key(rest)); break;
                    case "hold": Input.Hold(Key(rest)); break;
                    case "release": Input.Release(Key(rest)); break;
                    case "scroll": Input.Scroll(Number(rest)); break;
                    case "click": GUI.Click(window, aimed[1].Trim()); break;
                    case "type": GUI.Type(window, int.Parse(args[0]), args.Length > 1 ? args[1] : ""); break;
                    case "slide": GUI.Slide(window, int.Parse(args[0]), Number(args[1])); break;
                    case "drag": GUI.Drag(window, Number(args[0]), Number(args[1])); break;
                    case "scene": SceneManager.LoadScene(rest); break;
                    case "pause": InGameUI.IsGamePaused = rest == "on"; break;
                    case "world": World(); break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine($"cannot read \"{line}\": {e.Message}");
                Console.WriteLine(Help);
            }
        }

        private static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.RunFrame();
            }
            Console.WriteLine($"-- drawn in the last of {count} frame(s) --");
            GUI.Drawn.ForEach(Console.WriteLine);
            GUI.Unused.ForEach(input => Console.WriteLine($"no control took: {input}"));
            GUI.Unused.Clear();
        }

        private static void World()
        {
            Console.WriteLine($"scene {SceneManager.GetActiveScene().name}");
            PlayerController player = PlayerController.PlayerClient.Value;
            if (player != null)
            {
                Console.WriteLine($"player at {player.transform.position}, health {Show(player.Health)}, dead {player.IsDead}, "
                    + $"targetFov {Show(Field(player, "targetFov"))}, defaultFov {Show(Field(player, "defaultFov"))}, "
                    + $"camera FOV {Show(((Camera)Field(player, "cam")).fieldOfView)}");
                Console.WriteLine("item slots: " + string.Join(", ", player.ItemSlots.Select(id => Enum.GetName(typeof(SRHM.AllItems), id) ?? id.ToString())));
            }
            else
            {
                Console.WriteLine("player: none");
            }
            Console.WriteLine($"timescale {Show(Time.timeScale)}, target frame rate {Application.targetFrameRate}, "
                + $"throwing multiplier {Show(ControllerDetector.throwingFocusMultiplier)}, paused {InGameUI.IsGamePaused}");
            foreach (GameObject root in GameObject.Live.Where(go => go.transform.parent == null).ToList())
            {
                Print(root.transform, root.name);
            }
        }

        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        private static void Print(Transform transform, string path)
        {
            GameObject go = transform.gameObject;
            Console.WriteLine($"{path} [{(go.activeSelf ? "active" : "inactive")}] at {transform.position} scale {transform.localScale}");
            foreach (Component component in go.Components.Where(c => !(c is Transform)))
            {
                Console.WriteLine($"    {component.GetType().Name} {Fields(component, component.GetType(), typeof(Component))}".TrimEnd());
            }
            foreach (Transform child in transform.children.ToList())
            {
                Print(child, path + "/" + child.name);
            }
        }

        /// <summary>
        /// The fields declared from the given type up to the stop type, public or not. The mod's
        /// own classes are named only.
        /// </summary>
        private static string Fields(object target, Type type, Type stop)
        {
            if (type.Assembly != typeof(Object).Assembly) return "";
            var fields = Enumerable.Empty<string>();
            for (Type t = type; t != stop && t != typeof(object); t = t.BaseType)
            {
                fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Select(f => $"{f.Name}={Show(f.GetValue(target))}").Concat(fields);
            }
            return string.Join(", ", fields);
        }

        private static string Show(object value)
        {
            switch (value)
            {
                case null: return "null";
                case Material material: return material.ToString();
                case Object obj: return obj == null ? "destroyed" : obj.name;
                case string text: return $"\"{text}\"";
                case float number: return number.ToString("0.##", CultureInfo.InvariantCulture);
                case IEnumerable items: return "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";
            }
            Type type = value.GetType();
            return type.IsPrimitive || type.IsEnum || type.Namespace == "UnityEngine" ? value.ToString() : "{" + Fields(value, type, typeof(object)) + "}";
        }
    }
}
