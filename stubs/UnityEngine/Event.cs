// Stand-in for Unity's UnityEngine.Event (IMGUI events). No GUI events happen headless, so
// `current` is one fixed empty event.
namespace UnityEngine
{
	public sealed class Event
	{
		private static readonly Event Empty = new Event();

		public static Event current { get { return Empty; } }

		public KeyCode keyCode { get; }
		public float pressure { get; }
	}
}
