/*
 * Keeps a link with its name, caption, description and picture address. IsValid requires all five
 * strings to be non-empty.
 */
using UnityEngine;

public class AskForLiveProfile : ScriptableObject
{
	public string Link;
	public string LinkName;
	public string LinkCaption;
	public string LinkDescription;

	public string PicureUrl;

	public bool IsValid =>
		!string.IsNullOrEmpty(Link)
		&& !string.IsNullOrEmpty(LinkName)
		&& !string.IsNullOrEmpty(LinkCaption)
		&& !string.IsNullOrEmpty(LinkDescription)
		&& !string.IsNullOrEmpty(PicureUrl);
}
