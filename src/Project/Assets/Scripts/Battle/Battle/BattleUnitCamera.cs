/*
 * Fits the camera viewport horizontally to the GameScreen aspect ratio at the current screen
 * height, centered between equal side margins.
 */
using UnityEngine;

public class BattleUnitCamera : MonoBehaviour
{
	void Start ()
	{
        float adjustWidthRatio = GameScreen.WIDTH / GameScreen.HEIGHT;
        float adjustHeight = Screen.height * adjustWidthRatio;
        float adjustRatio = adjustHeight / Screen.width;
        // Margin on each side as a fraction of screen width: an adjustRatio of 0.75 gives 0.125.
        float adjustPixcelRatio = (1f - adjustRatio) * 0.5f;

        Camera cam = this.GetComponent<Camera>();
        cam.rect = new Rect(adjustPixcelRatio + (1f - adjustPixcelRatio * 2f) * cam.rect.x, cam.rect.y,
            (1f - adjustPixcelRatio * 2f) * cam.rect.width, cam.rect.height);
	}
}
