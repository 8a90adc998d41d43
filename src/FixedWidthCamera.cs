/*
 * Sizes the orthographic camera from the screen's height-to-width ratio so the visible width stays
 * fixed, and records the pixels per world unit that the static PixelPerfect uses to snap values.
 * Runs in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedWidthCamera : MonoBehaviour {

bool changeResolution;
static float pixelMult=1;
static float pixelDiv=1;

public float baseRatioWidth=1.5f;
public float baseOrthoScale=5;

	// Use this for initialization
	void Start () {
		SetToFixedWidthResolution();
	}

	// Update is called once per frame
	void Update () {
	
	}

	void SetToFixedWidthResolution ()
	{
		float ratio=camera.pixelHeight/camera.pixelWidth;
		// Rounds the size down to a multiple of 0.5: a raw size of 3.7 gives Floor(7.4)=7, then
		// 3.5.
		camera.orthographicSize=Mathf.Floor(2*(baseOrthoScale*(ratio/baseRatioWidth)))*.5f;
		// Screen pixels per world unit, since the visible height is twice the orthographic size.
		pixelMult=Screen.currentResolution.height/(camera.orthographicSize*2);
		pixelDiv=1/pixelMult;
	}

	void OnGUI () {
		if(changeResolution)
		{
			SetToFixedWidthResolution();
			changeResolution=false;
		}
	}

	/// <summary>
	/// The cast truncates toward zero: with pixelMult 100, 1.237 becomes 123, then 1.23.
	/// </summary>
	public static float PixelPerfect (float val) {
		return (int)(val*pixelMult)*pixelDiv;
	}
}
