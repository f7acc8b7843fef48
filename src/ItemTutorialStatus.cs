/// <summary>
/// How far the customization shop tutorial has come, kept in the encrypted prefs under
/// "ShowItemTutorial". None, the value of a missing key, means it was never asked for.
/// </summary>
public enum ItemTutorialStatus
{
    None = 0,
    RequestedMap,
    RequestedShop,
    Done
}
