// Stand-in for NGUI's UIScrollView: moves its panel's content (the object and, the other way, the
// panel's clip offset) along the axes its movement allows. With no content bounds headless,
// ResetPosition puts it back where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;

	private UIPanel mPanel;
	private bool mStartSaved;
	private Vector3 mStartPosition;
	private Vector2 mStartOffset;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	private bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	private void Awake()
	{
		SaveStart();
	}

	private void SaveStart()
	{
		if (mStartSaved)
		{
			return;
		}
		mStartSaved = true;
		mStartPosition = transform.localPosition;
		mStartOffset = panel != null ? panel.clipOffset : Vector2.zero;
	}

	// Moves the content by this many pixels; the panel's clip region follows the other way.
	private void MoveRelative(Vector3 relative)
	{
		SaveStart();
		transform.localPosition += relative;
		if (panel != null)
		{
			var offset = panel.clipOffset;
			panel.clipOffset = new Vector2(offset.x - relative.x, offset.y - relative.y);
		}
	}

	// A scroll-wheel step: positive shows the content above (or to the left).
	public void Scroll(float delta)
	{
		if (!enabled || delta == 0f)
		{
			return;
		}
		MoveRelative(new Vector3(canMoveHorizontally && !canMoveVertically ? delta : 0f, canMoveVertically ? -delta : 0f, 0f));
	}

	public void ResetPosition()
	{
		SaveStart();
		transform.localPosition = mStartPosition;
		if (panel != null)
		{
			panel.clipOffset = mStartOffset;
		}
	}
}
