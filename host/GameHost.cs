// The start: plays the engine's part. It registers a builder for each scene the game loads, loads the
// first scene and runs frames, driven by typed commands (see Execute).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class GameHost
	{
		// The first scene: a root object with GameLoader, which loads "Map".
		public const string FirstScene = "Boot";

		private static readonly string[] Scenes = { FirstScene, "Map", "CombatScene" };

		public static string ScenesFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Scenes"); }
		}

		public static void RegisterScenes()
		{
			foreach (var scene in Scenes)
			{
				string file = Path.Combine(ScenesFolder, scene + ".json");
				if (File.Exists(file))
				{
					SceneManager.RegisterSceneBuilder(scene, () => EngineLoop.BuildScene(file));
				}
			}
		}

		// Registers the scenes and asks for the first one; it is built in the next frame.
		public static void Start()
		{
			// The project's script execution order: the combat scene's Global starts before the
			// controllers it adds to itself, which read the level and the hero it sets up.
			EngineLoop.SetExecutionOrder(typeof(Global), -100);
			RegisterScenes();
			SceneManager.LoadScene(FirstScene);
		}

		// Runs one typed command: wait <seconds>, tap left|right, key <KeyCode>, click <object name>,
		// drag <object name> <target name>, show, quit. Returns false once the program should stop.
		public static bool Execute(string line, TextWriter output)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
			{
				return !EngineLoop.QuitRequested;
			}
			string argument = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "wait":
					EngineLoop.RunSeconds(float.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "tap":
					Tap(argument, output);
					break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(argument, true, out key))
					{
						Input.QueueKey(key);
						EngineLoop.RunFrames(2);
					}
					else
					{
						output.WriteLine("Unknown key: " + argument);
					}
					break;
				case "click":
					Click(argument, output);
					break;
				case "drag":
					Drag(argument, output);
					break;
				case "show":
					Show(output);
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					output.WriteLine("Commands: wait <seconds>, tap left|right, key <KeyCode>, click <object name>, drag <object name> <target name>, show, quit");
					break;
			}
			return !EngineLoop.QuitRequested;
		}

		private static void Tap(string side, TextWriter output)
		{
			float x;
			if (side == "left")
			{
				x = Screen.width * 0.25f;
			}
			else if (side == "right")
			{
				x = Screen.width * 0.75f;
			}
			else
			{
				output.WriteLine("tap left|right");
				return;
			}
			Input.QueueMouseClick(0, new Vector3(x, Screen.height * 0.5f, 0f));
			EngineLoop.RunFrames(2);
		}

		// Finds the active object of that name, preferring one that reacts to a click. A name with '/'
		// ends a path of names ("body_17/Action": an Action right below a body_17); "name#n" is the n-th
		// (from 1) active object of that name, counted in the order show lists them.
		public static GameObject FindActive(string name)
		{
			return FindActive(name, go => go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null);
		}

		private static GameObject FindActive(string name, Func<GameObject, bool> preferred)
		{
			int n = 0;
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
			{
				name = name.Substring(0, hash);
			}
			var candidates = Roots().SelectMany(root => root.GetComponentsInChildren<Transform>())
				.Select(t => t.gameObject)
				.Where(go => go.name == name || ("/" + PathBelow(null, go.transform)).EndsWith("/" + name))
				.ToList();
			if (n > 0)
			{
				return candidates.Skip(n - 1).FirstOrDefault();
			}
			return candidates.FirstOrDefault(preferred) ?? candidates.FirstOrDefault();
		}

		// The active root objects, in the order show lists them.
		private static GameObject[] Roots()
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
		}

		private static void Click(string name, TextWriter output)
		{
			var target = FindActive(name);
			if (target == null)
			{
				output.WriteLine("No active object named '" + name + "'");
				return;
			}
			Action click = null;
			click = () =>
			{
				EngineLoop.FrameStarted -= click;
				UICamera.SimulateClick(target);
			};
			EngineLoop.FrameStarted += click;
			EngineLoop.RunFrames(2);
		}

		// An NGUI drag of the first active object of that name that can be dragged (or of the n-th of
		// that name), dropped on the target.
		private static void Drag(string names, TextWriter output)
		{
			string[] parts = names.Split(' ');
			Func<GameObject, bool> draggable = go => go.GetComponent<UIDragDropItem>() != null && go.GetComponent<UIDragDropItem>().enabled;
			var item = FindActive(parts[0], draggable);
			var target = parts.Length == 2 ? FindActive(parts[1]) : null;
			if (item == null || !draggable(item) || target == null)
			{
				output.WriteLine("Nothing to drag: " + names);
				return;
			}
			Drag(item, target);
		}

		// The object is pressed, dragged over the target, dropped there and released.
		public static void Drag(GameObject item, GameObject target)
		{
			Action drag = null;
			drag = () =>
			{
				EngineLoop.FrameStarted -= drag;
				UICamera.SimulatePress(item, true);
				UICamera.SimulateDrag(item, Vector2.zero);
				UICamera.SimulateDragOver(target);
				UICamera.SimulateDragEnd();
				UICamera.SimulatePress(item, false);
			};
			EngineLoop.FrameStarted += drag;
			EngineLoop.RunFrames(2);
		}

		// The object's path under the root, e.g. "StartScreen(Clone)/PlayButton/Label", so that a label
		// names the button it sits on.
		private static string PathBelow(Transform root, Transform t)
		{
			string path = t.name;
			for (var p = t.parent; p != null && p != root; p = p.parent)
			{
				path = p.name + "/" + path;
			}
			return path;
		}

		// Prints the active screens (root objects) and the labels shown on them.
		public static void Show(TextWriter output)
		{
			output.WriteLine("Scene: " + SceneManager.activeSceneName);
			foreach (var root in Roots())
			{
				output.WriteLine("[" + root.name + "]");
				foreach (var panel in root.GetComponentsInChildren<UIPanel>())
				{
					output.WriteLine("  panel " + panel.gameObject.name);
				}
				foreach (var label in root.GetComponentsInChildren<UILabel>())
				{
					output.WriteLine("  " + PathBelow(root.transform, label.transform) + ": " + label.text);
				}
				// Named sprites (stars, open and closed markers, icons), those of one parent on one line.
				var sprites = root.GetComponentsInChildren<UISprite>()
					.Where(sprite => !string.IsNullOrEmpty(sprite.spriteName))
					.GroupBy(sprite => sprite.transform.parent == null ? "" : PathBelow(root.transform, sprite.transform.parent));
				foreach (var group in sprites)
				{
					output.WriteLine("  " + group.Key + ": " + string.Join(" ", group.Select(sprite => sprite.spriteName)));
				}
				foreach (var text in root.GetComponentsInChildren<UnityEngine.UI.Text>())
				{
					output.WriteLine("  " + text.gameObject.name + ": " + text.text);
				}
			}
		}
	}
}
