/*
 * At start, turns the object's forward axis to match the main camera's, if a main camera exists.
 */
namespace MasterGame
{
	using UnityEngine;

	public class OrientToCamera : MonoBehaviour
	{
		#region methods

		private void Start()
		{
			if (this.transform == null || Camera.main == null)
			{
				return;
			}

			this.transform.forward = Camera.main.transform.forward;
		}
		#endregion
	}
}
