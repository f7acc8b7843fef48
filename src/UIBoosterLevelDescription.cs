/*
 * Holds references to one booster level row's labels, charge markers and root widget.
 */
using UnityEngine;

public class UIBoosterLevelDescription : MonoBehaviour
{
    public UILabel LevelLabel;
    public UILabel DescriptionLabel;
    public GameObject[] Charges;
    public UIWidget RootWidget;
}
