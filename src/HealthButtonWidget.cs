/*
 * Holds inspector references for a health button's sprites, labels, containers and click button;
 * it has no behavior of its own.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

public class HealthButtonWidget : MonoBehaviour
{
	public UISprite BackgroundSprite;
	public UISprite ImageSprite;
	public GameObject PriceContainer;
	public GameObject TimeContainer;
	public GameObject LifeCountContainer;
	public UILabel PriceLabel;
	public UILabel TimeLabel;
	public UILabel LifeCountLabel;
	public UILabel Text;
	public UILocalize TextLocalize;
	public ButtonAnalytics Analytics;
	public UIButton ClickButton;
}
