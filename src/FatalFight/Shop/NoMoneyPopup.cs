/*
 * Removes a notice after Lifetime seconds: hides it through the main menu if one is present,
 * destroys it, then runs OnCompleteAction.
 */
using System;
using System.Collections;
using UnityEngine;
using UniversalLib;

namespace FatalFight.Shop
{
	public class NoMoneyPopup : MonoBehaviour
	{
		public UILabel NoMoneyLabel;
		public float Lifetime = 1;
		public Action OnCompleteAction;

		IEnumerator Start()
		{
			yield return new WaitForSeconds(Lifetime);
			if (MainMenuController.Instance != null)
			{
				MainMenuController.Instance.HideDialog(false,null,gameObject);
			}
			NGUITools.Destroy (gameObject);
			OnCompleteAction.SafeInvoke ();
		}
	}
}
