// Stand-in for Rewired's Rewired.PlayerHelper (ReInput.players): the players; this game has one, id 0.
namespace Rewired
{
	public sealed class PlayerHelper
	{
		private readonly Player _player;

		internal PlayerHelper(Player player)
		{
			_player = player;
		}

		// Null for an id that names no player.
		public Player GetPlayer(int playerId)
		{
			return playerId == 0 ? _player : null;
		}
	}
}
