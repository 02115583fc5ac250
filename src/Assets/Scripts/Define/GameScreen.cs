/*
 * Static reference screen sizes: widths 720 and 960, height 1280.
 */
using UnityEngine;

public class GameScreen {
	public static float WIDTH = 720;
	public static float WIDTH2 = 960;
	public static float HEIGHT = 1280;
}
