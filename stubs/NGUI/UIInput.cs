// Stand-in for NGUI's UIInput: a text field. Setting its value runs its onChange list, with
// UIInput.current set to it.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value)
			{
				return;
			}
			mValue = value;
			Run(onChange);
		}
	}

	private void Run(List<EventDelegate> list)
	{
		var before = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = before;
		}
	}
}
