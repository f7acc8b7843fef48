/*
 * Lets the user choose the game language from a popup list. The two lists are parallel, so the
 * same index gives the internal language name kept in Localization.language and the name shown to
 * the user. On Awake an unknown current language is reset to English before its index is looked
 * up. A selection is mapped back through that index and passed to InGameData.ChangeLanguage.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI {
    public class LanguagePopup : MonoBehaviour {
        private readonly List<string> _languages = new List<string> {
            "English",
            "Russian",
            "Turkish",
            "Portuguese",
        };

        private readonly List<string> _localizedLanguages = new List<string> {
            "English",
            "Русский",
            "Türk",
            "Portuguese",
        };
        
        [SerializeField, UsedImplicitly]
        private ScrollablePopupList _popup;

        private void Awake() {
            if (!_languages.Contains(Localization.language)) {
                Localization.language = "English";
            }
            var currentLang = _languages.IndexOf(Localization.language);
            _popup.ElementStrings = _localizedLanguages;
            _popup.CurrentValue = _localizedLanguages[currentLang];
            _popup.OnElementSelected += PopupOnOnElementSelected;
        }

        private void PopupOnOnElementSelected(string resStr) {
            var index = _localizedLanguages.IndexOf(resStr);
            InGameData.ChangeLanguage(_languages[index]);
        }
    }
}
