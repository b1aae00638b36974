using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: plays Unity's part. Registers the data folder, the scenes and the prefabs,
    /// loads the front-end scene and runs frames, standing in for the keyboard, the mouse and the
    /// EventSystem through commands read one a line from standard input (see README).
    /// Options: --dev (a development build), --data DIR (where saves and settings go),
    /// --build-appearances (rebuilds the appearance cache from the sprite-sheet folders).
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; ++i) {
                if (args[i] == "--dev") {
                    UnityEngine.Debug.SetDebugBuild(true);
                }
                else if (args[i] == "--data" && i + 1 < args.Length) {
                    Application.persistentDataPath = args[++i];
                }
                else if (args[i] == "--build-appearances") {
                    // The editor's menu command: rebuild the appearance cache from the sprite sheets.
                    Boomtown.AppearanceData.Create();
                    UnityEngine.Debug.Log("Appearance cache written to " + Application.dataPath + "/Resources/" + Boomtown.ResourcePath.APPEARANCE_CACHE);
                    return 0;
                }
            }
            Start();
            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null) {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) {
                    continue;
                }
                Console.WriteLine("> " + line);
                try {
                    Run(line);
                }
                catch (Exception e) {
                    Console.WriteLine("[Host] " + e.Message);
                }
            }
            return 0;
        }

        /// <summary>Registers the scenes and prefabs and loads the front end.</summary>
        public static void Start()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Frontend);
            Frames(1);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !Application.QuitRequested; ++i) {
                EngineLoop.RunFrame(FrameTime);
            }
        }

        /// <summary>Runs one command line.</summary>
        public static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0]) {
            case "frames":
                Frames(int.Parse(parts[0]));
                break;
            case "wait":
                Frames(Mathf.CeilToInt(Float(parts[0]) / FrameTime));
                break;
            case "key":
                Input.SetKey(Key(parts[0]), true);
                Frames(1);
                Input.SetKey(Key(parts[0]), false);
                Frames(1);
                break;
            case "keydown":
                Input.SetKey(Key(parts[0]), true);
                break;
            case "keyup":
                Input.SetKey(Key(parts[0]), false);
                break;
            case "button":
                Input.SetButton(parts[0], true);
                Frames(1);
                Input.SetButton(parts[0], false);
                Frames(1);
                break;
            case "buttondown":
                Input.SetButton(parts[0], true);
                break;
            case "buttonup":
                Input.SetButton(parts[0], false);
                break;
            case "axis":
                Input.SetAxis(parts[0], Float(parts[1]));
                break;
            case "scroll":
                Input.SetScroll(Float(parts[0]));
                Frames(1);
                break;
            case "mouse":
                Input.SetMousePosition(new Vector3(Float(parts[0]), Float(parts[1]), 0f));
                break;
            case "mouseworld":
                Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(Float(parts[0]), Float(parts[1]), Float(parts[2]))));
                break;
            case "click":
                Button button = Find<Button>(rest);
                if (button.IsActive() && button.IsInteractable()) {
                    button.onClick.Invoke();
                }
                else {
                    Console.WriteLine("[Host] " + rest + " is inactive or not interactable: the click does nothing");
                }
                break;
            case "text":
                Find<InputField>(parts[0]).text = rest.Substring(parts[0].Length).Trim();
                break;
            case "invoke":
                Invoke(parts);
                break;
            case "pointer":
                Pointer(FindObject(parts[0]), parts[1], parts.Length > 2 ? parts[2] : "left");
                break;
            case "dialog":
                UIWidgets.Dialog.Press(rest);
                break;
            case "gui":
                GUILayout.Click(rest);
                break;
            case "slider":
                GUILayout.Slide(Float(parts[0]));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("[Host] unknown command: " + words[0]);
                break;
            }
        }

        /// <summary>
        /// invoke OBJECT COMPONENT.METHOD [ARG...]: calls a handler the editor would have wired,
        /// as a button or an event does. An argument is a number, true/false, @OBJECT (that object
        /// or its component of the parameter's type) or text. A value it returns is printed.
        /// </summary>
        static void Invoke(string[] parts)
        {
            string[] target = parts[1].Split('.');
            GameObject go = FindObject(parts[0]);
            Component component = go.GetComponents<Component>().First(c => c.GetType().Name == target[0]);
            MethodInfo method = component.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == target[1] && m.GetParameters().Length == parts.Length - 2);
            ParameterInfo[] parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; ++i) {
                values[i] = Argument(parts[i + 2], parameters[i].ParameterType);
            }
            object result = method.Invoke(component, values);
            if (result is System.Collections.IEnumerator) {
                ((MonoBehaviour)component).StartCoroutine((System.Collections.IEnumerator)result);
            }
            else if (result != null) {
                Console.WriteLine("[Host] " + result);
            }
        }

        /// <summary>
        /// pointer OBJECT enter|exit|down|up|click [left|right|middle]: what the EventSystem sends
        /// to the handlers on that object when the mouse acts on it.
        /// </summary>
        static void Pointer(GameObject go, string action, string button)
        {
            var data = new PointerEventData(EventSystem.current);
            data.button = (PointerEventData.InputButton)Enum.Parse(typeof(PointerEventData.InputButton), button, true);
            data.position = Input.mousePosition;
            switch (action) {
            case "enter": ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler); break;
            case "exit": ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler); break;
            case "down": ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler); break;
            case "up": ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler); break;
            default: ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler); break;
            }
        }

        static object Argument(string text, Type type)
        {
            if (text == "null") {
                return null;
            }
            if (text.StartsWith("@")) {
                GameObject go = FindObject(text.Substring(1));
                return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
            }
            if (type.IsEnum) {
                return Enum.Parse(type, text);
            }
            if (type == typeof(string)) {
                return text.Replace('_', ' ');
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static float Float(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        /// <summary>
        /// The live object of that name (active ones first), also inside inactive parents;
        /// NAME#N is the Nth (from 0) of several with that name; `_` stands for a space; NAME/CHILD
        /// is a child of that object (Transform.Find).
        /// </summary>
        public static GameObject FindObject(string name)
        {
            int slash = name.IndexOf('/');
            if (slash > 0) {
                Transform child = FindObject(name.Substring(0, slash)).transform.Find(name.Substring(slash + 1));
                if (child == null) {
                    throw new ArgumentException("no object named " + name);
                }
                return child.gameObject;
            }
            string[] parts = name.Split('#');
            GameObject found = UnityEngine.Object.FindObjectsOfType<Transform>(true)
                .Select(t => t.gameObject)
                .Where(g => g.name == parts[0] || g.name == parts[0].Replace('_', ' '))
                .OrderBy(g => g.activeInHierarchy ? 0 : 1)
                .Skip(parts.Length > 1 ? int.Parse(parts[1]) : 0)
                .FirstOrDefault();
            if (found == null) {
                throw new ArgumentException("no object named " + name);
            }
            return found;
        }

        static T Find<T>(string name) where T : Component
        {
            return FindObject(name).GetComponent<T>();
        }
    }
}
