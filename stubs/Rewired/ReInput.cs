// Stand-in for Rewired's Rewired.ReInput: the input manager's entry point. It starts on first use with
// one player whose keyboard map is the saved one or the default layout (InputConfiguration).
namespace Rewired
{
	public static class ReInput
	{
		private static PlayerHelper _players;
		private static ControllerHelper _controllers;
		private static MappingHelper _mapping;
		private static UserDataStore _userDataStore;

		public static PlayerHelper players
		{
			get { EnsureStarted(); return _players; }
		}

		public static ControllerHelper controllers
		{
			get { EnsureStarted(); return _controllers; }
		}

		public static MappingHelper mapping
		{
			get { EnsureStarted(); return _mapping; }
		}

		public static UserDataStore userDataStore
		{
			get { EnsureStarted(); return _userDataStore; }
		}

		private static void EnsureStarted()
		{
			if (_players != null)
			{
				return;
			}
			var player = new Player();
			_players = new PlayerHelper(player);
			_controllers = new ControllerHelper();
			_mapping = new MappingHelper();
			_userDataStore = new UserDataStore(player);
			_userDataStore.Load();
		}
	}
}
