// Stand-in for NGUI's UIFont: a font object; a reference font forwards to its replacement.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField]
	private UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			// A font cannot forward to itself, nor through a chain that comes back to it.
			for (var f = value; f != null; f = f.mReplacement)
			{
				if (f == this)
				{
					value = null;
					break;
				}
			}
			mReplacement = value;
		}
	}
}
