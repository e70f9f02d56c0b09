// Stand-in for NGUI's UISlider: a progress bar the user can set (the player sets value).
public class UISlider : UIProgressBar
{
}
