/// <summary>
/// Marks the profile assets a scene object is initialized from (character, enemy and weapon
/// profiles); each object casts it to the profile type it expects.
/// </summary>
public interface IObjectProfile
{
}
