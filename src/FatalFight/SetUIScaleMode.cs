namespace FatalFight
{
	using JetBrains.Annotations;

	using UnityEngine;

	/// <summary>
	/// Устанавливает маленький для большого UI в зависимости от фолдера с дизайном
	/// </summary>
	public class SetUIScaleMode : MonoBehaviour
	{
		/// <summary>
		/// The scale mode is applied every time this object is enabled, so the last enabled
		/// instance wins.
		/// </summary>
		[SerializeField, UsedImplicitly] private bool _smallUI;

		private void OnEnable()
		{
			UIScaleChanger.SmallUI = _smallUI;
		}
	}
}
