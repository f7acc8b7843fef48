// Stand-in for NGUI's UILabel: a text widget that keeps its text.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField]
	private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
