/*
 * Reports a used consumable to the server. Each call builds one record holding the consumable
 * type, the current UTC time and a new unique id, then sends it.
 */
using ZentaRia.Utility;
using UniversalLib;
using UniversalLib.Messages;

public static class ConsumablesController
{
    #region Constants

    public const string SaveKey = "LiveLostData";

    #endregion

    #region Methods

    public static void Consume(ConsumableType type)
    {
        var usedConsumable = new ProgressMessage.UsedConsumable
        {
            Type = type, 
            UseTimeUtc = TimeUtility.UtcNow,
            Guid = System.Guid.NewGuid().ToString(),
        };

        ServerController.Instance.UseConsumable(usedConsumable);
    }

    #endregion
}
