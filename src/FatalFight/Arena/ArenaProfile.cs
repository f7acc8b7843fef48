namespace FatalFight.Arena
{
    using UnityEngine;

    /// <summary>
    /// One arena as an asset of its own, so arena events can share it.
    /// </summary>
    public class ArenaProfile : ScriptableObject
    {
        public EventCollectionProfile.Arena Arena = new EventCollectionProfile.Arena();
    }
}
