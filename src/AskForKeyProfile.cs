/*
 * Stores a link with its name, caption, description and picture address as asset data. IsValid is
 * true only when none of the five strings is null or empty.
 */
using UnityEngine;

public class AskForKeyProfile : ScriptableObject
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
