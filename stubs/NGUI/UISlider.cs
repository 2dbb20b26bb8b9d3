// Replaces NGUI (the NGUI widget kit): UISlider, a progress bar the player can drag; sliderValue is old NGUI's name.
public class UISlider : UIProgressBar
{
	public float sliderValue { get { return value; } set { this.value = value; } }
}
