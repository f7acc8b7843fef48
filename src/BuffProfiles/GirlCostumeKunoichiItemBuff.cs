/*
 * Costume buff that reshapes time warps and grows a currency multiplier with projectile kills.
 * TimeWarpProcessor returns a clone of the warp profile whose curve is stretched in time by
 * TimeWarpDurationMul and whose values are lowered by TimeWarpPowerMul. Each enemy killed by a
 * Projectile adds CurrencyMulAddPerKill.Value to a multiplier that starts at 1, and totals of that
 * currency type are scaled by it.
 */
using System.Linq;
using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
    public class GirlCostumeKunoichiItemBuff : ItemBuffBase<GirlCostumeKunoichiItemBuffProfile>
    {
        private float _currencyMul = 1f;

        void Awake ()
        {
            EventController.TimeWarpProcessors.Add (TimeWarpProcessor);
            EventController.EnemyKilledProcessors.Add (EnemyKilledProcessor);
            EventController.TotalCurrencyProcessors.Add (TotalCurrencyProcessor);
        }

        void OnDestroy ()
        {
            EventController.TimeWarpProcessors.Remove (TimeWarpProcessor);
            EventController.EnemyKilledProcessors.Remove (EnemyKilledProcessor);
            EventController.TotalCurrencyProcessors.Remove (TotalCurrencyProcessor);
        }

        TimeWarpProfile TimeWarpProcessor (TimeWarpProfile profile)
        {
            profile = profile.Clone ();
            // AnimationCurve.keys returns a copy, so the edited keys only take effect once they
            // are written back through the setter.
            var keyframes = profile.WarpCurve.keys.ToArray ();

            var speedDiv = 1f / Profile.TimeWarpPowerMul;

            for (int i = 0; i < keyframes.Length; i++)
            {
                var keyframe = keyframes[i];

                keyframe.time *= Profile.TimeWarpDurationMul;
                // Tangents are slopes over time, so stretching time by the factor divides them by
                // it and the curve keeps its shape.
                keyframe.inTangent /= Profile.TimeWarpDurationMul;
                keyframe.outTangent /= Profile.TimeWarpDurationMul;
                // Lerp clamps t to 0..1, so values near 1 barely change and low values shrink
                // most. With TimeWarpPowerMul 2, a value of 0.5 becomes lerp(0.5, 0.25, 0.5) =
                // 0.375, while 1 stays 1 and 0 stays 0.
                keyframe.value = UnityEngine.Mathf.Lerp (keyframe.value, keyframe.value * speedDiv, 1 - keyframe.value);

                // Keyframe is a struct, so the edited copy has to be stored back.
                keyframes[i] = keyframe;
            }

            profile.WarpCurve.keys = keyframes;
            return profile;
        }

        void EnemyKilledProcessor (Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
        {
            if (killer is Projectile)
            {
                _currencyMul += Profile.CurrencyMulAddPerKill.Value;
            }
        }

        float TotalCurrencyProcessor (CurrencyInfo currency)
        {
            return currency.Type == Profile.CurrencyMulAddPerKill.Type ? currency.Value * _currencyMul : currency.Value;
        }
    }
}
