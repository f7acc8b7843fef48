/*
 * Waits for the user to press an input and binds it to one action in a given controller map, then
 * closes itself and reports the result. Init must be called first with the map, the binding being
 * replaced (or null for a new one), the action and the callback. Each frame Update polls the
 * keyboard, then the mouse when no key was found, and always the first joystick. It uses the
 * keyboard-or-mouse result or the joystick result according to the device chosen in Init. Escape
 * removes the existing binding instead of assigning one.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Rewired;
using UnityEngine;

namespace FatalFight.GUI {
    class KeyMappingPopup : MonoBehaviour {

        private Action<ActionElementMap> _callback;
        
        private ControllerMap _controllerMap;

        [CanBeNull]
        private ActionElementMap _elementMap;
        
        private int _actionId;
        
        private bool _useKeyboard;
        
        public void Init(ControllerMap controllerMap, [CanBeNull] ActionElementMap elementMap, int actionId, bool useKeyboard, Action<ActionElementMap> callback) {
            _controllerMap = controllerMap;
            _elementMap = elementMap;
            _useKeyboard = useKeyboard;
            _actionId = actionId;
            _callback = callback;
        }

        private void Update() {
            var key = PollKeyboardForAssignment();
            if (!key.success) {
                key = PollMouseForAssigment();
            }
            var joystickInput = PollJoystickForAssigment();
            // Escape is checked on the keyboard result even in joystick mode, so it always removes
            // the binding.
            var inputInfo = _useKeyboard ? key : joystickInput;

            ActionElementMap newElement = null;
            if (inputInfo.success || (key.success && key.keyboardKey == KeyCode.Escape)) {
                if (key.keyboardKey != KeyCode.Escape) {
                    // A new binding has no map of its own, so it borrows the first existing
                    // binding of the action only for its axis range.
                    bool firstTime = _elementMap == null;
                    if (_elementMap == null) {
                        _elementMap = _controllerMap.ElementMapsWithAction(_actionId).First();
                    }
                    var assignment = new ElementAssignment(_useKeyboard ? ControllerType.Keyboard : ControllerType.Joystick,
                        inputInfo.elementType, inputInfo.elementIdentifierId, _elementMap.axisRange, inputInfo.keyboardKey,
                            0, _actionId, inputInfo.axisPole, false);
                    // Ids from before the change let the new or replaced element map be picked out
                    // afterwards as the one whose id is not among them.
                    var prevElements = _controllerMap.ElementMapsWithAction(_actionId).ToList();
                    if (firstTime) {
                        _controllerMap.CreateElementMap(assignment);
                    } else {
                        assignment.elementMapId = _elementMap.id;
                        _controllerMap.ReplaceElementMap(assignment);
                    }
                    newElement = _controllerMap.ElementMapsWithAction(_actionId).First(ne => !prevElements.Exists(pe => pe.id == ne.id));
                } else {
                    if (_elementMap != null) {
                        _controllerMap.DeleteElementMap(_elementMap.id);    
                    }
                }

                // The dialog is hidden before the callback runs. After Escape the callback
                // receives null, which clears the caller's slot.
                MainMenuController.Instance.HideDialog(false, null, gameObject);
                _callback.SafeInvoke(newElement);
            }
        }
        
        private ControllerPollingInfo PollKeyboardForAssignment() {
            foreach (var key in Rewired.ReInput.controllers.Keyboard.PollForAllKeys()) {
                // AltGr and modifier keys are skipped so they cannot be bound alone; a
                // default-constructed result stands for no key found.
                if (key.keyboardKey == KeyCode.AltGr) continue;
                if (Keyboard.IsModifierKey(key.keyboardKey)) continue;
                return key;
            }
            return new ControllerPollingInfo();
        }

        private ControllerPollingInfo PollJoystickForAssigment() {
            // Only joystick 0 is polled; with no joystick connected an empty result is returned.
            if (Rewired.ReInput.controllers.joystickCount == 0) {
                return new ControllerPollingInfo();
            }

            var joy = Rewired.ReInput.controllers.GetJoystick(0);
            return joy.PollForAllElements().FirstOrDefault();
        }

        private ControllerPollingInfo PollMouseForAssigment() {
            Mouse mouse = Rewired.ReInput.controllers.Mouse;
            return mouse.PollForAllButtons().FirstOrDefault();
        }
    }
}
