// Stand-in for NGUI's UIAtlas: the sprite sheet a UISprite names its sprite in; it holds no art.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
