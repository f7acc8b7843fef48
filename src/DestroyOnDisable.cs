/*
 * Destroys its GameObject when the object is disabled, or once the parent Unit is destroyed. Start
 * polls every 0.25 s until a Unit exists among the parents, then checks each frame until
 * IsDestroyed is set or the Unit is gone.
 */
using System.Collections;
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour {
    // unity
    private void Start()
    {
        StartCoroutine(UnitSearchCoroutine());
    }

    // unity
    private void OnDisable()
    {
        Destroy(this.gameObject);
    }

    private IEnumerator UnitSearchCoroutine()
    {
        Unit unit;
        while ((unit = this.GetComponentInParent<Unit>()) == null)
        {
            yield return new WaitForSeconds(0.25f);
        }

        while (unit != null && !unit.IsDestroyed)
        {
            yield return null;
        }

        Destroy(this.gameObject);
    }
}
