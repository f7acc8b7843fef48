/*
 * Burn effect settings of a background: a nullable on/off mode, a channel colour, an amount and a
 * texture.
 */
using UnityEngine;

public interface IBurnBackground {
    bool? BurnMode { get; set; }
    Color BurnCannels { get; set; }
    float BurnValue { get; set; }
    Texture BurnTexture { get; set; }
}
