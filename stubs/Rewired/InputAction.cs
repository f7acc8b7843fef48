// Stand-in for Rewired's Rewired.InputAction: one action of the input configuration (id, name and
// the descriptive name the game localizes).
namespace Rewired
{
	public sealed class InputAction
	{
		internal InputAction(int id, string name, string descriptiveName)
		{
			this.id = id;
			this.name = name;
			this.descriptiveName = descriptiveName;
		}

		public int id { get; private set; }

		internal string name { get; private set; }

		public string descriptiveName { get; private set; }
	}
}
