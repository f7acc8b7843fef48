using System.Linq;
using FatalFight;
using UnityEngine;

namespace ZentaRia.Utility
{
    /// <summary>
    /// Окно всплывающих сообщений
    /// </summary>
    public static class DialogUtility
    {
        /// <summary>
        /// Префаб диалога.
        /// </summary>
        private static PrefabWeakReference _popupDialogPrefab = new PrefabWeakReference("GUI/Dialogs/Popup");

        /// <summary>
        /// Префаб диалога.
        /// </summary>
        private static PrefabWeakReference _itemReceivedPopupPrefab = new PrefabWeakReference("GUI/Dialogs/ItemReceivedPopup");

        /// <summary>
        /// Показывает простейший диалог с текстом и кнопками ok и cancel.
        /// Если колбэки не указаны, то кнопки-ссылки не будет.
        /// Вызывается кликом по указанной кнопке.
        /// </summary>
        /// <param name="textKey">Ключ в локализации, по которому будет получен текст.</param>
        /// <param name="yesButtonCallback">Обработчик клика на кнопку ок.</param>
        /// <param name="noButtonCallback">Обработчик клика на кнопку cancel.</param>
        /// <param name="type">Тип диалога.</param>
        /// <param name="twoButtons"> Показать две кнопки.</param>
        /// <param name="okButtonDelay"> Задержка появления ok.</param>
        /// <returns> Созданный объект.</returns>
        public static GameObject ShowPopup(
            string textKey,
            System.Action yesButtonCallback = null,
            System.Action noButtonCallback = null,
            PopupController.PopupType type = PopupController.PopupType.None,
            bool twoButtons = true,
            int okButtonDelay = 0)
        {
            var dialog = ShowDialog(_popupDialogPrefab, MainMenuController.MainMenuState.Popup);
            // ShowDialog returns null when no UIRoot is found or the menu controller creates
            // nothing.
            if (dialog == null)
            {
                Debug.LogError("dialog == null");
                return null;
            }

            var popupController = dialog.GetComponent<PopupController>();
            popupController.Init(textKey, type, twoButtons, okButtonDelay);
            if (yesButtonCallback != null)
            {
                // Callbacks are attached only when given, so a null one adds no handler.
                popupController.YesClick += yesButtonCallback;
            }

            if (noButtonCallback != null)
            {
                popupController.NoClick += noButtonCallback;
            }

            return dialog;
        }

        /// <summary>
        /// Показывает простейший диалог ошибки.
        /// </summary>
        /// <param name="textKey">Ключ в локализации, по которому будет получен текст.</param>
        /// <returns> Созданный объект.</returns>
        public static GameObject ShowErrorPopup(
            string textKey)
        {
            // Only one error popup at a time; further requests return null until its ok button
            // resets the flag or the popup is gone.
            if (error && _errorPopup != null)
            {
                return null;
            }

            error = true;
            System.Action yesButtonCallback= () => error = false;
            _errorPopup = ShowPopup(textKey, yesButtonCallback, null, PopupController.PopupType.Error, false);
            return _errorPopup;
        }

        private static bool error = false;

        private static GameObject _errorPopup;

        /// <summary>
        /// Показывает диалог приемки награды.
        /// </summary>
        /// <param name="iconSprite">Спрайт иконки.</param>
        /// <param name="count">Количество награды.</param>
        /// <param name="effectPrefab">Префаб эффекта.</param>
        /// <param name="atlas">Атлас иконки.</param>
        /// <returns>Созданный объект.</returns>
        public static GameObject ShowRecievedPopup(string iconSprite, int count = 0, GameObject effectPrefab = null, UIAtlas atlas = null)
        {
            // Unlike ShowPopup, a null dialog here is not checked and would throw at GetComponent.
            var dialog = ShowDialog(_itemReceivedPopupPrefab, MainMenuController.MainMenuState.GiftReceivedPopup);

            FatalFight.ItemRecievedDialog requestDialogController = dialog.GetComponent<FatalFight.ItemRecievedDialog>();
            requestDialogController.Init(iconSprite, count, effectPrefab, atlas);

            return dialog;
        }

        /// <summary>
        /// Возвращает UIRoot.
        /// </summary>
        private static UIRoot GetUIRoot()
        {
            UIRoot root = null;
            if (CombatSceneGuiMap.Instance != null)
            {
                root = CombatSceneGuiMap.Instance.NearRoot;
            }
            // The main menu root wins over the combat root when both exist, because it is checked
            // last.
            if (MainMenuController.Instance != null)
            {
                root = MainMenuController.Instance.UIRoot2D;
            }
            // List lookup first, then a scene search as the slower last resort.
            if (root == null)
            {
                root = UIRoot.list.FirstOrDefault();
            }
            if (root == null)
            {
                root = Object.FindObjectOfType<UIRoot>();
            }
            return root;
        }

        /// <summary>
        /// Любое окно с типом можно сделать, поменяв только префаб.
        /// Создает указанный префаб для диалога.
        /// </summary>
        public static GameObject ShowDialog(GameObject prefab, MainMenuController.MainMenuState type, GameObject parent = null, bool disableIfNewDialogShown = false)
        {
            if (parent == null)
            {
                UIRoot root = GetUIRoot();
                if (root == null)
                {
                    Debug.LogError("UIRoot not found");
                    return null;
                }
                parent = root.gameObject;
            }
            GameObject obj;

            // With a menu controller the dialog goes through it, and the parent found above is not
            // used.
            if (MainMenuController.Instance != null)
            {
                obj = MainMenuController.Instance.ShowDialog(prefab, type, true, true, disableIfNewDialogShown);
            }
            else
            {
                obj = NGUITools.AddChild(parent, prefab);
                NGUITools.SetActive(obj, true);
            }

            return obj;
        }
    }
}
