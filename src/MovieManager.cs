/*
 * Plays trailler.mp4 full screen on black, scaled to fill and cancelled by any input.
 */
using UnityEngine;

public class MovieManager : MonoBehaviour {
	public void PlayFullScreenMovie () {
		Handheld.PlayFullScreenMovie ("trailler.mp4", Color.black, UnityEngine.FullScreenMovieControlMode.CancelOnInput, UnityEngine.FullScreenMovieScalingMode.Fill);
	}
}
