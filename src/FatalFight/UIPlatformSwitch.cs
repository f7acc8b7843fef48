/*
 * Shows or hides UI when the scene starts, depending on whether the current build type shares any
 * bit with the TargetPlatform mask. Awake decides between active and inactive from that match and
 * the chosen Action. SetActive then applies the result to the whole GameObject, or, when
 * Components is non-empty, only to the listed colliders and behaviours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FatalFight
{
	internal class UIPlatformSwitch : MonoBehaviour
	{
		private void Awake()
		{
			// Any shared bit counts as a match, so a mask with two platforms set matches a build
			// of either one.
			bool flag = (int)(this.TargetPlatform & BuildSettings.AppVersionProfile.Profile.CurrentBuildType) != 0;
			if ((this.Action == UIPlatformSwitch.SwitchAction.EnableOnTarget && flag) || (this.Action == UIPlatformSwitch.SwitchAction.DisableOnTarget && !flag))
			{
				this.SetActive(true);
			}
			else
			{
				this.SetActive(false);
			}
		}

		private void SetActive(bool active)
		{
			if (this.Components.Count == 0)
			{
				base.gameObject.SetActive(active);
			}
			else
			{
				// Components that are neither a Collider nor a MonoBehaviour are left as they are.
				foreach (Component component in this.Components)
				{
					Collider collider = component as Collider;
					if (collider != null)
					{
						collider.enabled = active;
					}
					MonoBehaviour monoBehaviour = component as MonoBehaviour;
					if (monoBehaviour != null)
					{
						monoBehaviour.enabled = active;
					}
				}
			}
		}

		[EnumFlags]
		public BuildSettings.BuildType TargetPlatform;

		public UIPlatformSwitch.SwitchAction Action;

		public List<Component> Components = new List<Component>();

		public enum SwitchAction
		{
			EnableOnTarget,
			DisableOnTarget
		}
	}
}
