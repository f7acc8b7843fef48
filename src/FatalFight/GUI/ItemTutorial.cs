/*
 * Walks the player through the customization shop as a fixed sequence of hint objects. Each hint
 * is activated, and the coroutine waits one frame at a time until the hint deactivates itself, for
 * example through ItemTutorialStage.NextStage. Between hints it drives the parent shop directly.
 * It switches the shop to hat items, clicks the tab found under the child name
 * "item_monk_hat_peasant_hat" and later triggers that tab's action click. After the last hint it
 * exits the shop. It needs a CustomizationShop among its parents and that named child somewhere
 * below the shop.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI {
    public class ItemTutorial : MonoBehaviour {
        
        [SerializeField, UsedImplicitly]
        private GameObject _characters;
        
        [SerializeField, UsedImplicitly]
        private GameObject _selectHat;
        
        [SerializeField, UsedImplicitly]
        private GameObject _seeDescription;
        
        [SerializeField, UsedImplicitly]
        private GameObject _equipHat;
        
        [SerializeField, UsedImplicitly]
        private GameObject _unlockOther;
        
        [SerializeField, UsedImplicitly]
        private GameObject _starCount;
        
        [SerializeField, UsedImplicitly]
        private GameObject _returnToGame;

        private void Start() {
            StartCoroutine(TutorialCoroutine());
        }
        
        private IEnumerator TutorialCoroutine() {
            var shop = GetComponentInParent<Shop.CustomizationShop>();
            
            _characters.SetActive(true);
            while (_characters.activeSelf) {
                yield return null;
            }
            
            _selectHat.SetActive(true);
            while (_selectHat.activeSelf) {
                yield return null;
            }

            shop.ChangeItemType(UniversalLib.ItemType.Hat);

            _seeDescription.SetActive(true);
            while (_seeDescription.activeSelf) {
                yield return null;
            }
            
            var peasantHatObj = shop.transform.FindChildRecursive("item_monk_hat_peasant_hat");
            var peasantHatTab = peasantHatObj.GetComponent<Shop.CustomizationShopItemTab>();
            peasantHatTab.OnClick();
            
            _equipHat.SetActive(true);
            while (_equipHat.activeSelf) {
                yield return null;
            }

            peasantHatTab.ActionClick();

            _unlockOther.SetActive(true);
            while (_unlockOther.activeSelf) {
                yield return null;
            }
            
            _starCount.SetActive(true);
            while (_starCount.activeSelf) {
                yield return null;
            }
            
            _returnToGame.SetActive(true);
            while (_returnToGame.activeSelf) {
                yield return null;
            }

            shop.Exit();
        }
        
    }
}
