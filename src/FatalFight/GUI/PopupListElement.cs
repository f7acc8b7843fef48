/*
 * Exposes an assigned label's text as a string property, reading and writing the label directly.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI
{
	class PopupListElement : MonoBehaviour
	{
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private UILabel _text;

		public string Text
		{
			get { return _text.text; }
			set { _text.text = value; }
		}
	}
}
