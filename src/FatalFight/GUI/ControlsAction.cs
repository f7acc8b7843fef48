namespace FatalFight.GUI
{
    /// <summary>
    /// One entry of the controls legend: a Rewired action (an id from RewiredActions) and the
    /// localization key of what it does on the open screen.
    /// </summary>
    public class ControlsAction
    {
        public ControlsAction(int actionId, string locKey)
        {
            ActionId = actionId;
            LocKey = locKey;
        }

        public int ActionId { get; private set; }

        public string LocKey { get; private set; }
    }
}
