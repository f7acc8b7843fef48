/// <summary>
/// What a social network posts to the player's wall.
/// </summary>
public interface IWallData
{
}
