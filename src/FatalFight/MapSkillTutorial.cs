/*
 * Shows a tutorial panel's contents after GuiDelay seconds, keeps them visible for GuiLifetime
 * seconds, then destroys the whole tutorial root.
 */
using System.Collections;
using UnityEngine;

namespace FatalFight
{
    public class MapSkillTutorial : MonoBehaviour
    {
        public GameObject MapSkillTutorialRoot;
        public GameObject DelayedContainer;

        public float GuiDelay;
        public float GuiLifetime;

        IEnumerator Start()
        {
            DelayedContainer.SetActive(false);
            // WaitForSeconds uses scaled time, so lowering Time.timeScale stretches both phases.
            yield return new WaitForSeconds(GuiDelay);
            DelayedContainer.SetActive(true);
            yield return new WaitForSeconds(GuiLifetime);
            Close();
        }

        public void Close()
        {
            Destroy(MapSkillTutorialRoot);
        }
    }
}
