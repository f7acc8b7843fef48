using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI {
    public class ItemTutorialStage : MonoBehaviour {
        [SerializeField, UsedImplicitly]
        private float _delay;

        /// <summary>
        /// Start runs as a coroutine once per component, so reactivating the object does not
        /// restart the timer.
        /// </summary>
        private IEnumerator Start() {
            // With a zero or negative delay the stage stays open until NextStage is called, for
            // example from a UI event.
            if (_delay > 0f) {
                yield return new WaitForSeconds(_delay);
                NextStage();
            }
        }
        
        [UsedImplicitly]
        public void NextStage() {
            gameObject.SetActive(false);
        }
    }
}
