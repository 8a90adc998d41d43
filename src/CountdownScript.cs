/*
 * Countdown helpers: two one-shot clips, a step that plays the default clip and lets the ninjas
 * run, and one that hides the object.
 */
using UnityEngine;

public class CountdownScript : MonoBehaviour {

public AudioClip tickSound;
public AudioClip whooshSound;

	void Ninja () {
		audio.Play();
		PlayerScript.run=true;
	}

	void Finished () {
			gameObject.SetActive(false);
	}

	void Tick () {
		audio.PlayOneShot(tickSound);
	}

	void Whoosh () {
		audio.PlayOneShot(whooshSound);
	}
}
