/*
 * Shows the key or button bindings of one input action for player 0, on either the keyboard or the
 * first joystick map, and lets the user rebind each slot. Init stores the action and device
 * choice, runs Refresh to load the controller map and fill the slot labels, then sets the action
 * name. Each Click method opens a KeyMappingPopup for its slot. The popup reports the changed or
 * removed binding back through OnMapChanged, which updates only that slot's entry and label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI {
    class InputMappingLabel : MonoBehaviour {
        
        private int _actionId;
        
        private bool _useKeyboard;

        [SerializeField, UsedImplicitly]
        private UILabel _nameLabel;

        [SerializeField, UsedImplicitly]
        private List<UILabel> _keyLabels;

        /// <summary>
        /// One entry per key label once a controller map is found; a null entry is an empty slot.
        /// It stays empty when no map exists, so no label is written.
        /// </summary>
        private List<Rewired.ActionElementMap> _elementMaps = new List<Rewired.ActionElementMap>();
        
        private Rewired.ControllerMap _controllerMap;

        /// <summary>
        /// Returns false when player 0 has no map for the chosen device; clicks then do nothing.
        /// </summary>
        public bool Init(int actionId, bool useKeyboard) {
            _actionId = actionId;
            _useKeyboard = useKeyboard;
            
            Refresh();

            _nameLabel.text = Localization.Get(
                Rewired.ReInput.mapping.Actions.First((a) => a.id == actionId).descriptiveName);

            return _controllerMap != null;
        }

        [UsedImplicitly]
        public void Click1() {
            Click(0);
        }

        [UsedImplicitly]
        public void Click2() {
            Click(1);
        }
        
        [UsedImplicitly]
        public void Click3() {
            Click(2);
        }

        /// <summary>
        /// The slot's current element map may be null, which the popup treats as creating a new
        /// binding.
        /// </summary>
        private void Click(int index) {
            if (_controllerMap != null) {
                var go = MainMenuController.Instance.ShowKeyMappingPopup();
                var comp = go.GetComponent<KeyMappingPopup>();
                comp.Init(_controllerMap, _elementMaps[index], _actionId, _useKeyboard, aem => OnMapChanged(index, aem));
            }
        }

        /// <summary>
        /// A null map, sent when the binding was removed, blanks the label.
        /// </summary>
        private void OnMapChanged(int index, Rewired.ActionElementMap map) {
            _elementMaps[index] = map;
            _keyLabels[index].text = _elementMaps[index] == null ? string.Empty :  _elementMaps[index].elementIdentifierName;
        }

        private void Refresh() {
            var player = Rewired.ReInput.players.GetPlayer(0);
            
            _controllerMap = player.controllers.maps.GetMap(
                _useKeyboard ? Rewired.ControllerType.Keyboard : Rewired.ControllerType.Joystick, 0, 0, 0);
            
            if (_controllerMap != null) {
                var list =
                    _controllerMap.ElementMapsWithAction(_actionId)
                        .Take(_keyLabels.Count)
                        .ToList();
                
                // Pads with nulls so every label has an entry: with 3 labels and 1 binding the
                // list becomes [binding, null, null] and the labels read [key name, "", ""].
                while (list.Count < _keyLabels.Count) {
                    list.Add(null);
                }

                _elementMaps = list;
            }
            
            for (int i = 0; i < _keyLabels.Count && i < _elementMaps.Count; i++) {
                _keyLabels[i].text = _elementMaps[i] == null ? string.Empty : _elementMaps[i].elementIdentifierName;
            }
        }
    }
}
