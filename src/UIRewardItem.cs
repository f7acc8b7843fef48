/*
 * Holds the icon, name, amount and modifier widgets of one reward entry.
 */
using UnityEngine;

public class UIRewardItem : MonoBehaviour
{

	public UISprite IconSprite;

	public UILabel NameLabel;

	public UILabel AmountLabel;

	public UISprite ModifierSprite;
}
