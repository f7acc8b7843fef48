// Stand-in for NGUI's UISlider: a progress bar the player drags (UIProgressBar.value).
public class UISlider : UIProgressBar
{
}
