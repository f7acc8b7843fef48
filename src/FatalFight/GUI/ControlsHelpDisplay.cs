using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FatalFight.GUI
{
    /// <summary>
    /// On-screen legend of the gamepad and keyboard actions the open screen answers to. Each screen
    /// puts its own actions in place of the previous ones when it opens. The legend is drawn on
    /// Label when the scene has one (the label this sits on, set when the scene starts), and not
    /// with touch controls.
    /// </summary>
    public class ControlsHelpDisplay : MonoBehaviour
    {
        private const string KeySeparator = "/";
        private const string EntrySeparator = "    ";

        private static readonly List<ControlsAction> _actions = new List<ControlsAction>();

        /// <summary>
        /// The label the legend is written on; null when the scene has none.
        /// </summary>
        public static UILabel Label { get; set; }

        /// <summary>
        /// The actions shown now, in the order given; empty when the legend is hidden.
        /// </summary>
        public static IList<ControlsAction> Actions
        {
            get { return _actions.AsReadOnly(); }
        }

        private void Awake()
        {
            Label = GetComponent<UILabel>();
            Refresh();
        }

        public static void ShowActions(params ControlsAction[] actions)
        {
            _actions.Clear();
            _actions.AddRange(actions.Where(a => a != null));
            Refresh();
        }

        public static void Hide()
        {
            _actions.Clear();
            Refresh();
        }

        private static void Refresh()
        {
            if (Label == null)
            {
                return;
            }

            bool visible = _actions.Count > 0 && GUIMouseCursor.ControlType != GUIMouseCursor.ControlDevice.Touch;
            Label.text = visible ? string.Join(EntrySeparator, _actions.Select(Describe).ToArray()) : string.Empty;
            NGUITools.SetActive(Label.gameObject, visible);
        }

        /// <summary>
        /// The keys bound to the action on the device in use, then what it does, e.g. "Escape Back".
        /// </summary>
        private static string Describe(ControlsAction action)
        {
            string text = Localization.Get(action.LocKey);
            var player = Rewired.ReInput.players.GetPlayer(0);
            var controllerType = GUIMouseCursor.ControlType == GUIMouseCursor.ControlDevice.Gamepad
                ? Rewired.ControllerType.Joystick
                : Rewired.ControllerType.Keyboard;
            Rewired.ControllerMap map = player == null ? null : player.controllers.maps.GetMap(controllerType, 0, 0, 0);
            if (map == null)
            {
                return text;
            }

            string keys = string.Join(KeySeparator, map.ElementMapsWithAction(action.ActionId).Select(m => m.elementIdentifierName).ToArray());
            return string.IsNullOrEmpty(keys) ? text : keys + " " + text;
        }
    }
}
