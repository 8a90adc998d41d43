/*
 * Moves one ninja forward, jumps when its lane was touched and plays the death animation when the
 * shared die flag is set. The static fields are shared by all ninjas: run starts them, die stops
 * them, and score and highScores track progress per mode. The first collision ends the game for
 * every lane through GameOver and marks only the colliding ninja with thisOneDied.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {

public float playerSpeed=2;
private Animator animator;
public bool thisOneDied;
private bool dead;
private bool running;
public int playerNo;
public bool attractMode;

public AudioClip jumpSound;
public AudioClip jumpLandSound;
public AudioClip landSound;
public AudioClip swordDingSound;

/// <summary>
/// Index into highScores, from 0 to 3, set by Restart as the lane count minus two.
/// </summary>
public static int gameMode=1;

public static bool die=false;
public static bool run=false;
public static int score=0;
public static int[] highScores=new int[4];

public bool touched;

public GameManagerScript gameManager;

	void Start () {
		animator=GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update () {
		if(!running)
		{
			if (run || attractMode)
			{
				running=true;
				animator.Play("ninja_run");
			}
			// Touches made before running are dropped.
			touched=false;
		}
		else if(!die)
		{
			if(gameManager!=null)
			{
				gameManager.ProcessInput();
			}
			if(Jump())
			{
				// Jumping only from the run state ignores taps made in mid-jump.
				if (animator.GetCurrentAnimatorStateInfo(0).IsName ("ninja_run"))
				{
					animator.Play("ninja_jump");
					audio.PlayOneShot(jumpSound);
				}
			}
			transform.Translate(playerSpeed*Time.deltaTime,0,0);
		}
		else
		{
			if(!dead)
			{
				dead=true;
				animator.Play("ninja_death");
			}
		}
		// Cleared every frame, so a touch triggers at most one jump check.
		touched=false;
	}

	void Land () {
		audio.PlayOneShot(jumpLandSound);
	}

	void SwordLand () {
		if(thisOneDied)
		{
			audio.PlayOneShot(swordDingSound,.3f);
		}
	}

	void PlayerBounce () {
		if(thisOneDied)
		{
			audio.PlayOneShot(landSound);
		}
	}

	void OnTriggerEnter2D (Collider2D col) {
		if(!die && !attractMode)
		{
			// Setting dead here keeps Update from replaying the death animation.
			dead=true;
			thisOneDied=true;
			GameOver();
			animator.Play("ninja_death");
		}
	}

	bool Jump () {
		if(touched)
		{
			return true;
		}
		return false;
	}
	
	public static void GameOver () {
		die=true;
		if(score>highScores[gameMode])
		{
			highScores[gameMode]=score;
			switch(gameMode)
			{
				case 0:
					PlayerPrefs.SetInt("Mode 0 High",score);
					break;
				case 1:
					PlayerPrefs.SetInt("Mode 1 High",score);
					break;
				case 2:
					PlayerPrefs.SetInt("Mode 2 High",score);
					break;
				case 3:
					PlayerPrefs.SetInt("Mode 3 High",score);
					break;
			}
		}
		// Stored as mode plus two, the lane count loaded at the next start.
		PlayerPrefs.SetInt("Last Ninja Count", gameMode+2);
	}
	
	public static void Restart (int newGameMode) {
		die=false;
		score=0;
		gameMode=newGameMode;
	}
}
