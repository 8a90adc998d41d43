/*
 * Positions one lane's background, colors its scenery and works out the screen-pixel touch band
 * that GameManagerScript checks touches against; ExtendBackground later grows the background
 * upward smoothly.
 */
using UnityEngine;
using System.Collections;

public class LaneConfigScript : MonoBehaviour {

public SceneryGenerator backgroundScenery;
public SpriteRenderer background;
public PlayerScript player;
public float touchStartY;
public float touchEndY;

	/// <summary>
	/// maxHeight is the lane's world height; scenery tiles may be placed up to 0.6 below it.
	/// </summary>
	public void ConfigureLane (Color backgroundColor, Color backgroundDetailColor, int playerNo, float maxHeight) {
		player=GetComponentInChildren<PlayerScript>();
		player.playerNo=playerNo;
		foreach(SpriteRenderer sr in backgroundScenery.GetComponentsInChildren<SpriteRenderer>())
		{
			sr.color=backgroundDetailColor;
		}
		background.color=backgroundColor;
		backgroundScenery.sceneryColor=backgroundDetailColor;
		backgroundScenery.sceneryMaxY=maxHeight-.6f;
		// The center y is 0.6+(h-1.8)/2 and the scale is h, so the bottom edge stays at local -0.3
		// for any height and only the top moves; with h 1.8 the center is 0.6.
		background.transform.localPosition=new Vector3(background.transform.localPosition.x, (.6f)+((maxHeight-1.8f)*.5f), background.transform.localPosition.z);
		background.transform.localScale=new Vector3(background.transform.localScale.x, maxHeight, background.transform.localScale.z);
		if(playerNo==0)
		{
			// The bottom lane's band starts at the screen's bottom edge, so touches below its
			// background still count.
			touchStartY=0;
		}
		else
		{
			touchStartY=Camera.main.WorldToScreenPoint(background.transform.position-background.transform.localScale*.5f).y;
		}
		touchEndY=Camera.main.WorldToScreenPoint(background.transform.position+background.transform.localScale*.5f).y;
	}

	public void ExtendBackground (float minimumHeight) {
		if(background.transform.localScale.y<minimumHeight)
		{
			StartCoroutine(SmoothExtendBackground(minimumHeight));
		}
	}

	IEnumerator SmoothExtendBackground (float minimumHeight) {
		float height=background.transform.localScale.y;
		Vector3 position=background.transform.localPosition;
		Vector3 scale=background.transform.localScale;

		while(height<minimumHeight)
		{
			// Eases toward 0.1 above the target so a step overshoots and the clamp ends the loop
			// instead of approaching forever; going from 1.8 to 2.4 at 60 fps, the first step is
			// (2.5-1.8)*5/60 ≈ 0.058.
			height+=(((minimumHeight+.1f)-height)*5)*Time.deltaTime;
			if(height>minimumHeight)
			{
				height=minimumHeight;
			}
			position.y=(.6f)+((height-1.8f)*.5f);
			scale.y=height;
			background.transform.localPosition=position;
	   		background.transform.localScale=scale;
			yield return null;
		}
	}
}
