/*
 * Keeps the camera locked horizontally to one ninja while y and z stay put. SeekPlayer must run
 * before following works: it resets the camera, swaps trackObject from the lane to the
 * PlayerScript inside it and records the x gap. LateUpdate applies that gap every frame after
 * movement. ScreenShake jitters both the position and offsetPosition so the shake survives the
 * follow step.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraTrackPlayer : MonoBehaviour {

public Transform trackObject;
/// <summary>
/// Horizontal distance from the tracked player to the camera, held constant by LateUpdate.
/// </summary>
private float offsetPosition;
private Vector3 cameraStart;

	void Start () {
		cameraStart=transform.position;
		if(trackObject!=null)
		{
			SeekPlayer();
		}
	}

	public IEnumerator ScreenShake (float time, float range) {
		float originalXOffset=offsetPosition;
		Vector3 original=transform.position;
		Vector3 workVec=original;
		while(time>0)
		{
			time -= Time.deltaTime;
			// The x jitter goes into offsetPosition because LateUpdate rewrites x from it every
			// frame, so the direct x write alone would be overwritten.
			offsetPosition=originalXOffset+UnityEngine.Random.Range(-range,range);
			workVec.y=original.y+ UnityEngine.Random.Range(-range,range);
			workVec.x=original.x+ UnityEngine.Random.Range(-range,range);
			transform.position=workVec;
			yield return null;
		}
		// The saved x may be stale after the player moved, but LateUpdate replaces x on the same
		// frame; only y really depends on this restore.
		transform.position=original;
		offsetPosition=originalXOffset;
	}

	public void SeekPlayer ()
	{
		// Resetting first makes the recorded offset independent of where the camera ended the last
		// round.
		transform.position=cameraStart;
		PlayerScript myPlayer=trackObject.GetComponentInChildren<PlayerScript>();
		// trackObject arrives as a lane; from here on it is the player itself.
		trackObject=myPlayer.transform;
		offsetPosition=transform.position.x-trackObject.position.x;
	}
	// Update is called once per frame
	void LateUpdate () {
		if(trackObject!=null)
		{
			transform.position=new Vector3(offsetPosition+trackObject.position.x,transform.position.y,transform.position.z);
		}
	}
}
