/*
 * Keeps share link text and a list of picture addresses. IsValid needs all four strings set and at
 * least one picture, with no empty entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class ShareProfile : ScriptableObject
{
	public string Link;
	public string LinkName;
	public string LinkCaption;
	public string LinkDescription;

	public List<string> PictureUrls = new List<string>();

	public bool IsValid =>
		!string.IsNullOrEmpty(Link)
		&& !string.IsNullOrEmpty(LinkName)
		&& !string.IsNullOrEmpty(LinkCaption)
		&& !string.IsNullOrEmpty(LinkDescription)
		&& PictureUrls.Any()
		&& PictureUrls.All(x => !string.IsNullOrEmpty(x))
	;
}
