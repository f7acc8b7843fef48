using UnityEngine;

public class GuiMarker : MonoBehaviour
{
	public enum MarkerType
	{
		Health,
		Skills,
		TimeLeft
	}

	public MarkerType CurrentMarkerType;

	// Объект может быть показан, если режим со времет не запущен. Соответсвенно, если запущен режим на время - готово
	public void SetActiveIfAllowed(bool value)
	{
		var timedModeActive = GameModeController.Instance.CurrentGameMode is TimedMode;

		switch (CurrentMarkerType)
		{
			case MarkerType.Health:
			case MarkerType.Skills:
				gameObject.SetActive(!timedModeActive && value);
				break;
			case MarkerType.TimeLeft:
				gameObject.SetActive(timedModeActive && value);
				break;
		}
	}
}
