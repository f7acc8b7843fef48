/*
 * Shows a list of action-mapping labels for either the keyboard or the gamepad and lets the user
 * keep or discard the changes. Init must run before Start, because Start reads _useKeyboard to
 * pick the action table. Start saves the current Rewired user data first. CancelClick clears
 * player 0's maps and reloads that saved state, while ApplyClick saves the edits and hides the
 * dialog.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace FatalFight.GUI
{
    public class InputMappingDialog : MonoBehaviour
    {
        [SerializeField]
        [UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private GameObject _inputMappingLabelPrefab;
        [SerializeField]
        [UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private UIGrid _grid;

        private bool _useKeyboard;

        private static readonly int[] _gamepadActionIds =
        {
            RewiredActions.LeftHit, RewiredActions.RightHit, RewiredActions.Mouse0, RewiredActions.Back,
            RewiredActions.GamepadScrollHorizontal, RewiredActions.GamepadScrollVertical,
            RewiredActions.MoveHorizontal, RewiredActions.MoveVertical, RewiredActions.Pause
        };
        private static readonly int[] _keyboardActionIds = { RewiredActions.LeftHit, RewiredActions.RightHit };

        public void Init(bool useKeyboard)
        {
            _useKeyboard = useKeyboard;
        }

        void Start()
        {
            // This saved state is what CancelClick restores when it loads the user data store.
            Rewired.ReInput.userDataStore.Save();

            // Removes rows from an earlier build but keeps the prefab, which sits inside the grid
            // and serves as the template.
            foreach (Transform child in _grid.GetChildList())
            {
                if (child != _inputMappingLabelPrefab.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            // The template is active while it is cloned so the copies start active, then it is
            // deactivated so it does not show as a row.
            _inputMappingLabelPrefab.SetActive(true);

            var mappingTable = _useKeyboard ? _keyboardActionIds : _gamepadActionIds;

            foreach (var actionId in mappingTable)
            {
                var labelGo = NGUITools.AddChild(_grid.gameObject, _inputMappingLabelPrefab);
                var inputMappingLabel = labelGo.GetComponent<InputMappingLabel>();

                // If a label cannot initialise its action, the dialog closes and an error popup
                // appears; rows already added stay in the grid.
                if (!inputMappingLabel.Init(actionId, _useKeyboard))
                {
                    MainMenuController.Instance.HideDialog();
                    DialogUtility.ShowErrorPopup("controller_not_found");
                    return;
                }
            }

            _inputMappingLabelPrefab.SetActive(false);
            _grid.Reposition();
            _grid.repositionNow = true;
        }

        [UsedImplicitly]
        public void ApplyClick()
        {
            Rewired.ReInput.userDataStore.Save();
            MainMenuController.Instance.HideDialog();
        }

        [UsedImplicitly]
        public void CancelClick()
        {
            // Clears player 0's maps and reloads the data saved in Start, which discards edits
            // made since then.
            Rewired.ReInput.players.GetPlayer(0).controllers.maps.ClearAllMaps(true);
            Rewired.ReInput.userDataStore.Load();
            MainMenuController.Instance.HideDialog();
        }
    }
}
