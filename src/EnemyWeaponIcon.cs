using UnityEngine;

/// <summary>
/// Sits on the weapon icon effect above an enemy; Icon shows the weapon the enemy holds.
/// </summary>
public class EnemyWeaponIcon : MonoBehaviour
{
    public SpriteRenderer Icon;
}
