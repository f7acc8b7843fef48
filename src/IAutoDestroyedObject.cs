/// <summary>
/// Marks scene objects that are destroyed together with the interactive objects when a level is
/// cleared, though they are none themselves.
/// </summary>
public interface IAutoDestroyedObject
{
}
