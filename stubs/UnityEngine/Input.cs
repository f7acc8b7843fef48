// Stand-in for Unity's UnityEngine.Input: keys, mouse buttons and mouse position come from events the
// host queues; there is no axis. The engine loop calls BeginFrame() once at the start of every frame;
// each queued event then takes effect in its own frame, in the order queued.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly object Sync = new object();
		// Pending[0] takes effect at the next BeginFrame, Pending[1] at the one after, and so on.
		private static readonly List<FrameEvents> Pending = new List<FrameEvents>();
		private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> DownThisFrame = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> UpThisFrame = new HashSet<KeyCode>();
		private static readonly Gyroscope Gyro = new Gyroscope();

		// In screen pixels, from the bottom-left corner, as in Unity.
		public static Vector3 mousePosition { get; private set; }

		public static bool touchSupported { get { return false; } }

		public static Gyroscope gyro { get { return Gyro; } }

		// Mouse buttons count as keys here, as in Unity.
		public static bool anyKeyDown { get { return DownThisFrame.Count > 0; } }

		public static bool GetKey(KeyCode key) { return Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return DownThisFrame.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return UpThisFrame.Contains(key); }

		public static bool GetMouseButton(int button) { return Held.Contains(MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return DownThisFrame.Contains(MouseKey(button)); }
		public static bool GetMouseButtonUp(int button) { return UpThisFrame.Contains(MouseKey(button)); }

		// No joystick or axis here: 0.
		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		// Host hook: a key press: down (and held) in one frame, up in the next.
		public static void QueueKey(KeyCode key)
		{
			lock (Sync)
			{
				int frame = NextFreeFrame(key);
				At(frame).Down.Add(key);
				At(frame + 1).Up.Add(key);
			}
		}

		// Host hook: the key goes down and stays held until QueueKeyUp.
		public static void QueueKeyDown(KeyCode key)
		{
			lock (Sync)
				At(NextFreeFrame(key)).Down.Add(key);
		}

		// Host hook: a held key goes up.
		public static void QueueKeyUp(KeyCode key)
		{
			lock (Sync)
				At(NextFreeFrame(key)).Up.Add(key);
		}

		// Host hook: the mouse moves to position and the button goes down in one frame, up in the
		// next.
		public static void QueueMouseClick(int button, Vector3 position)
		{
			lock (Sync)
			{
				int frame = NextFreeMouseFrame();
				FrameEvents down = At(frame);
				down.MousePosition = position;
				down.Down.Add(MouseKey(button));
				FrameEvents up = At(frame + 1);
				up.MousePosition = position;
				up.Up.Add(MouseKey(button));
			}
		}

		// Called by the engine loop once at the start of every frame: what went down or up last
		// frame is no longer "down"/"up", and the next queued frame of events takes effect.
		public static void BeginFrame()
		{
			lock (Sync)
			{
				DownThisFrame.Clear();
				UpThisFrame.Clear();
				if (Pending.Count == 0)
					return;
				FrameEvents events = Pending[0];
				Pending.RemoveAt(0);
				if (events.MousePosition.HasValue)
					mousePosition = events.MousePosition.Value;
				foreach (KeyCode key in events.Up)
				{
					if (Held.Remove(key))
						UpThisFrame.Add(key);
				}
				foreach (KeyCode key in events.Down)
				{
					Held.Add(key);
					DownThisFrame.Add(key);
				}
			}
		}

		private static KeyCode MouseKey(int button)
		{
			return KeyCode.Mouse0 + button;
		}

		private static bool IsMouseKey(KeyCode key)
		{
			return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
		}

		private static FrameEvents At(int frame)
		{
			while (Pending.Count <= frame)
				Pending.Add(new FrameEvents());
			return Pending[frame];
		}

		// The first frame after every frame already queued for this key.
		private static int NextFreeFrame(KeyCode key)
		{
			for (int i = Pending.Count - 1; i >= 0; i--)
				if (Pending[i].Down.Contains(key) || Pending[i].Up.Contains(key))
					return i + 1;
			return 0;
		}

		// The first frame after every frame already queued for the mouse.
		private static int NextFreeMouseFrame()
		{
			for (int i = Pending.Count - 1; i >= 0; i--)
			{
				FrameEvents events = Pending[i];
				if (events.MousePosition.HasValue || events.Down.Exists(IsMouseKey) || events.Up.Exists(IsMouseKey))
					return i + 1;
			}
			return 0;
		}

		private class FrameEvents
		{
			public readonly List<KeyCode> Down = new List<KeyCode>();
			public readonly List<KeyCode> Up = new List<KeyCode>();
			public Vector3? MousePosition;
		}
	}
}
