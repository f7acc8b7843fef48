/*
 * Whenever a LesserDeflectionBuff starts, sets its OnReflect callback so that a reflection gives
 * the character a ready WingsOfPhoenix buff, with the last argument true.
 */
using JetBrains.Annotations;

namespace BuffProfiles
{
    public class GirlAccessoryMagicCrystalItemBuff : ItemBuffBase<GirlAccessoryMagicCrystalItemBuffProfile>
    {
        void Awake ()
        {
            EventController.BuffStartedProcessors.Add (BuffStartedProcessor);
        }

        void OnDestroy ()
        {
            EventController.BuffStartedProcessors.Remove (BuffStartedProcessor);
        }

        void BuffStartedProcessor ([NotNull] AbstractBuff abstractBuff)
        {
            var lesserDeflectionBuff = abstractBuff as LesserDeflectionBuff;
            if (lesserDeflectionBuff != null)
            {
                // The lambda reads Profile and Character when it runs, not when it is assigned.
                lesserDeflectionBuff.OnReflect = () => Character.AddReadyBuff (Profile.WingsOfPhoenix, null, true);
            }
        }
    }
}
