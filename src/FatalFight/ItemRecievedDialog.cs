/*
 * Popup that shows a received item's icon, an optional count and a visual effect, then closes
 * itself after a click or Escape. Init sets the icon, count and effect and must run after the
 * dialog exists. OnClick plays the closing tweens, removes the effect and starts Hide, which waits
 * KillTime seconds before closing through MainMenuController or by destroying itself. The _hide
 * and _isHidden flags keep the close going if the object is deactivated. They also let it happen
 * only once.
 */
using System.Collections;
using System.Collections.Generic;
using ZentaRia.Utility;
using UnityEngine;

namespace FatalFight {
    public class ItemRecievedDialog : MonoBehaviour {

        [System.Serializable]
        public class SpriteEffect {
            public string SpriteName;
            public GameObject EffectPrefab;
        }
        
        /// <summary>
        /// Set on Awake and cleared on destroy only if it still points to this dialog, so a newer
        /// dialog's reference is kept.
        /// </summary>
        public static ItemRecievedDialog Instance { get; private set; }
        
        public UISprite IconSprite;
        public UILabel CountLabel;
        public GameObject CountContainer;
        public GameObject EffectContainer;
        public GameObject DefaultEffectPrefab;
        public TweenScale IconTweenScale;
        public float KillTime = 0.8f;
        /// <summary>
        /// An entry whose SpriteName matches the shown sprite overrides the effect prefab passed to
        /// Init.
        /// </summary>
        public List<SpriteEffect> SpriteNameToFxMap = new List<SpriteEffect>();
        
        private GameObject _effect;
        private bool _hide;
        private bool _isHidden;

        private void Awake() {
            Instance = this;
        }
        
        private void OnDestroy() {
            if (Instance == this) {
                Instance = null;
            }
        }

        /// <summary>
        /// Unity stops a behaviour's coroutines when its object is deactivated, so a close already
        /// in progress is restarted on re-enable.
        /// </summary>
        private void OnEnable() {
            Analytics.LogScreen("Item recieved popup");
            if (_hide) {
                StopCoroutine("Hide");
                StartCoroutine(Hide());
            }
        }

        private void OnClick() {
            ButtonAnalytics.LogClick("Item recieved popup", "Unknown");
            // Only tweeners in group 1 are played; inactive children are included.
            foreach (var tweener in GetComponentsInChildren<UITweener>(true)) {
                if (tweener.tweenGroup == 1) {
                    tweener.PlayForward();
                }
            }
            DeactivateEffects();
            // Disabling the collider blocks further clicks, but Escape in Update can still call
            // OnClick again; _isHidden keeps Hide from closing twice.
            GetComponent<Collider>().enabled = false;
            StartCoroutine(Hide());
            _hide = true;
        }
        
        private void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                OnClick();
            }
        }

        public void Init(string spriteName, int count = 0, GameObject effectPrefab = null, UIAtlas atlas = null) {
            if (atlas != null) {
                IconSprite.atlas = atlas;
            }
            IconSprite.spriteName = spriteName;
            if (SpriteNameToFxMap.Exists(kv => kv.SpriteName == spriteName)) {
                effectPrefab = SpriteNameToFxMap.Find(kv => kv.SpriteName == spriteName).EffectPrefab;
            }
            // A zero count hides the count container; the label is still written.
            if (count == 0) {
                CountContainer.SetActive(false);
            }
            CountLabel.text = count.ToString();
            _effect = NGUITools.AddChild(EffectContainer, effectPrefab == null ? DefaultEffectPrefab : effectPrefab);
            transform.localPosition = transform.localPosition.WithZ(-500f);

            // In the Steam profile any sprite name containing "gold" in any case shrinks the icon
            // tween's target scale to 0.5, for example "Gold_2".
            if (BuildSettings.AppVersionProfile.IsSteam && spriteName.ToLower().Contains("gold")) {
                IconTweenScale.to = Vector3.one * 0.5f;
            }
        }

        private void DeactivateEffects() {
            if (_effect != null) {
                NGUITools.Destroy(_effect);
            }
        }

        private IEnumerator Hide() {
            yield return new WaitForSeconds(KillTime);
            if (_isHidden) {
                yield break;
            }
            _isHidden = true;
            if (MainMenuController.Instance != null) {
                MainMenuController.Instance.HideDialog(false, MainMenuController.Instance.RecievedPopupPrefab);
            } else {
                Destroy(gameObject);
            }
        }
    }
}
