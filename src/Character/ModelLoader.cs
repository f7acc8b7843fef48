/*
 * Turns the serialized prefab array into a lookup keyed by each prefab's name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Character
{
    public class ModelLoader : ScriptableObject
    {
        [SerializeField]
        private GameObject[] Prefabs;
        public Dictionary<string, GameObject> GetCharacters()
        {
            var dict = new Dictionary<string, GameObject>();
            foreach (var item in Prefabs)
            {
                // Dictionary.Add throws if two prefabs share a name.
                dict.Add(item.name, item);
            }
            return dict;
        }
    }
}
