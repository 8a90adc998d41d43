/*
 * Plays the player automatically: each frame it jumps while running if a point 0.5 units ahead of
 * it lies inside any obstacle's horizontal extent.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoPlayerScript : MonoBehaviour {
	public ObstacleGenerator obstacles;
	private PlayerScript player;
	private Animator animator;
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		player = GetComponent<PlayerScript>();
	}
	
	// Update is called once per frame
	void Update () {
		List<Transform> obs = obstacles.GetObstacles ();

		for (int i = 0; i < obs.Count; i++) {
						Transform o = obs [i];
						
						// An obstacle at x 4 with width 2 spans 3 to 5, so a jump fires while the
						// player's x is between 2.5 and 4.5.
						if (this.transform.position.x + 0.5f > o.position.x - o.localScale.x / 2.0f)
						if (this.transform.position.x + 0.5f < o.position.x + o.localScale.x / 2.0f) {


								// The state check keeps the jump from restarting while it is
								// already playing.
								if (animator.GetCurrentAnimatorStateInfo (0).IsName ("ninja_run")) {
										animator.Play ("ninja_jump");
										audio.PlayOneShot (player.jumpSound);
								}
						}
				}
	}
}
