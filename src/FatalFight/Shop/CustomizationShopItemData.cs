/*
 * Shop item data for a customization: an item buff profile plus the mesh, texture and model
 * GameObject.
 */
using FatalFight.Shop;
using UnityEngine;

namespace FatalFight.Shop
{
    public class CustomizationShopItemData : ScriptableObject
    {
        public ItemBuffProfile Buff;
        public Mesh Mesh;
        public Texture Texture;
        public GameObject FBX;
    }
}
