/*
 * Switches an NGUI UIRoot between its authored manualHeight and a smaller height, through a static
 * property backed by the last awakened instance. The setter acts only on Steam builds and only
 * while an instance exists. The getter reads the instance directly, so it needs one to exist.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight
{
	public class UIScaleChanger : MonoBehaviour
	{
		public static bool SmallUI
		{
			get
			{
				return UIScaleChanger._instance._root.manualHeight == UIScaleChanger._instance._smallHeight;
			}
			set
			{
				if (UIScaleChanger._instance != null && BuildSettings.AppVersionProfile.IsSteam)
				{
					// True selects _smallHeight and false restores the height captured in Awake.
					UIScaleChanger._instance._root.manualHeight = ((!value) ? UIScaleChanger._instance._normalHeight : UIScaleChanger._instance._smallHeight);
				}
			}
		}

		private void Awake()
		{
			UIScaleChanger._instance = this;
			this._root = base.GetComponent<UIRoot>();
			// Captured before any switch, so turning SmallUI off always returns to the height the
			// root was authored with.
			this._normalHeight = this._root.manualHeight;
		}

		private void OnDestroy()
		{
			UIScaleChanger._instance = null;
		}

		private UIRoot _root;

		private int _normalHeight;

		[SerializeField]
		[UsedImplicitly(ImplicitUseKindFlags.Assign)]
		private int _smallHeight = 1024;

		private static UIScaleChanger _instance;
	}
}
