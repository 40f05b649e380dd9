// The start: a console program that does the engine's part. It builds the scenes (Scenes.cs), reads commands
// one a line from standard input, runs frames, and prints the engine's log as it grows and, on "show", the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Level.Bonuses;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public const float FrameTime = 0.05f;

        public static void Main()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Output = Console.WriteLine;
            Scenes.Start();
            Engine.Step(FrameTime);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var before = SavedFiles();
                Run(line.Trim());
                foreach (var file in SavedFiles().Except(before))
                    Console.WriteLine("file written: " + file.Split('|')[0]);
            }
        }

        /// <summary>What the game has saved for the user: Documents/Game under the home folder.</summary>
        private static string[] SavedFiles()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents", Application.productName);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(f => f + "|" + File.GetLastWriteTimeUtc(f).Ticks).ToArray() : new string[0];
        }

        public static void Run(string line)
        {
            if (line == "" || line.StartsWith("#")) return;
            Console.WriteLine("> " + line);
            var at = line.IndexOf(' ');
            var command = at < 0 ? line : line.Substring(0, at);
            var argument = at < 0 ? "" : line.Substring(at + 1).Trim();
            try
            {
                switch (command)
                {
                    case "scene":
                        if (!Scenes.Names.Contains(argument)) throw new ArgumentException("no scene " + argument + "; scenes: " + string.Join(", ", Scenes.Names));
                        Engine.LoadScene(argument);
                        Engine.Step(FrameTime);
                        break;
                    case "wait":
                        var frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FrameTime);
                        for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
                        break;
                    case "click": Click(Find(argument)); Engine.Step(FrameTime); break;
                    case "enter": Pointer(Find(argument), true); Engine.Step(FrameTime); break;
                    case "exit": Pointer(Find(argument), false); Engine.Step(FrameTime); break;
                    case "show": Show(); break;
                    default: throw new ArgumentException("unknown command " + command + "; commands: scene, wait, click, enter, exit, show");
                }
            }
            catch (Exception e)
            {
                // As in Unity, an exception in the game's code is printed and the game goes on.
                Console.WriteLine(e is ArgumentException || e is FormatException ? "error: " + e.Message : "exception: " + e);
            }
        }

        private static GameObject Find(string name) =>
            GameObject.Find(name) ?? throw new ArgumentException("nothing named " + name + " on the screen");

        private static void Click(GameObject target)
        {
            var button = target.GetComponent<Button>();
            var toggle = target.GetComponent<Toggle>();
            if (button != null || toggle != null)
            {
                if (!(button?.interactable ?? toggle.interactable)) throw new ArgumentException(target.name + " is not interactable");
                if (button != null) button.onClick?.Invoke();
                else toggle.isOn = toggle.group != null || !toggle.isOn;
                return;
            }
            if (target.GetComponent<LevelObject>() == null) throw new ArgumentException(target.name + " can't be clicked");
            target.GetComponent<LevelObject>().Send("OnMouseUpAsButton");
        }

        private static void Pointer(GameObject target, bool enter)
        {
            var level = target.GetComponent<LevelObject>();
            if (level != null)
            {
                level.Send(enter ? "OnMouseEnter" : "OnMouseExit");
                return;
            }
            foreach (var handler in target.GetComponents<MonoBehaviour>())
            {
                if (enter) (handler as IPointerEnterHandler)?.OnPointerEnter(new PointerEventData());
                else (handler as IPointerExitHandler)?.OnPointerExit(new PointerEventData());
            }
        }

        /// <summary>Prints the screen: the level's state, the world's objects and every active UI element.</summary>
        private static void Show()
        {
            Console.WriteLine("-- scene " + Engine.SceneName);
            var level = Belmera.Game.Level.Level.Instance;
            if (level)
            {
                Console.WriteLine($"level: {(level.Started ? "started" : "not started")}, time {level.CurrentLevelTime:0.0} s");
                Console.WriteLine("resources: " + string.Join(", ", level.Resources.Select(r => r.name + " " + level.GetResourceCount(r))));
            }
            foreach (var go in Engine.Objects.Where(o => o.transform.parent == null && o.activeInHierarchy))
                Print(go, "");
        }

        private static void Print(GameObject go, string indent)
        {
            var parts = new System.Collections.Generic.List<string> { go.name };
            var state = go.GetComponent<LevelObject>()?.CurrentStateName;
            if (state != null) parts.Add("[" + state + "]");
            var text = go.GetComponent<TextMeshProUGUI>();
            if (text != null) parts.Add("\"" + (text.text ?? "").Replace("\n", "\\n") + "\"" + (text.color.ToString() != "#FFFFFF" ? " color " + text.color : ""));
            var image = go.GetComponent<Image>();
            if (image != null) parts.Add("image " + (image.sprite?.name ?? "none") + (image.fillAmount < 1 ? $" fill {image.fillAmount:0.00}" : ""));
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) parts.Add(toggle.isOn ? "on" : "off");
            if (!(go.GetComponent<Button>()?.interactable ?? toggle?.interactable ?? true)) parts.Add("disabled");
            var renderer = go.GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.color.ToString() != "#FFFFFF") parts.Add("highlighted");
            var canvas = go.GetComponent<Canvas>();
            if (canvas?.worldCamera != null) parts.Add("camera " + canvas.worldCamera.name);
            if (go.transform.localPosition.ToString() != Vector3.zero.ToString()) parts.Add("at " + go.transform.position);
            Console.WriteLine(indent + string.Join(" ", parts));
            foreach (var child in Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild))
                if (child.gameObject.activeSelf) Print(child.gameObject, indent + "  ");
        }
    }
}
