/*
 * Once the character gets within full hit range, this turns the enemy into a randomly chosen
 * masking profile, plays the switch effect and removes itself so the switch happens only once.
 */
using UnityEngine;

public class ChameleonEnemyFeature : EnemyFeatureBase<ChameleonEnemyFeatureProfile>
{
    private void Update()
    {
        if (Global.Instance.Character.IsInFullHitRange(Enemy))
        {
            EnemyProfile ep = Profile.MaskingEnemyProfiles[UnityEngine.Random.Range(0, Profile.MaskingEnemyProfiles.Length)];
            if (ep.SubBossProfile != null)
                Enemy.ReplacePrefab(ep);
            else
                Enemy.InitProfile(ep);

            Enemy.OnFxEvent(FxEventMapProfile.FxEvent.ChameleonSwitch, true);

            Destroy(this);
        }
    }
}
