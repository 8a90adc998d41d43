/*
 * Runs rounds of the lane game. A round starts when startGame is set: the lane count picks the
 * mode, the old lanes are destroyed, new lanes are built and the countdown plays. Every frame,
 * touches are mapped to lanes and the score label is refreshed. When the shared die flag rises,
 * the losing lane flashes and the camera shakes. Two seconds later either a new round starts or
 * the game-over panel appears with only the losing lane left. restarting holds the pending
 * coroutine, so a death is handled once per round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManagerScript : MonoBehaviour {

public CameraTrackPlayer cameraScript;
public Transform lanePrefab;
public int laneCount;
public Color[] backgroundColors;
public Color[] backgroundDetailColors;
public bool startGame;
public bool quickRestart;
private int currentLanes;
public UILabel scoreLabel;
int labelScore;
List<LaneConfigScript> lanes=new List<LaneConfigScript>();

int loserLane;

public GameObject waitForCountdown;
public GameObject attractModeLane;
public LoadPanelScript loadUI;

IEnumerator restarting;

	void Start () {
		// Defaults to 3 lanes; PlayerScript.GameOver writes this key back as mode plus two.
		laneCount=PlayerPrefs.GetInt("Last Ninja Count",3);
		PlayerScript.highScores[0]=PlayerPrefs.GetInt("Mode 0 High",0);
		PlayerScript.highScores[1]=PlayerPrefs.GetInt("Mode 1 High",0);
		PlayerScript.highScores[2]=PlayerPrefs.GetInt("Mode 2 High",0);
		PlayerScript.highScores[3]=PlayerPrefs.GetInt("Mode 3 High",0);
		loadUI.ninjaCount=laneCount;
		loadUI.SetupNinjas();
	}

	void OnGUI () {
		ProcessInput();
	}

	/// <summary>
	/// Touch y is in screen pixels and is checked against each lane's band; a touch marks at most
	/// one lane, the first whose band contains it.
	/// </summary>
	public void ProcessInput () {
		for(int i=0; i<Input.touchCount; i++)
		{
			Touch nextTouch=Input.touches[i];
			if(nextTouch.phase==TouchPhase.Began)
			{
				for(int j=0;j<currentLanes;j++)
				{
					if(nextTouch.position.y>=lanes[j].touchStartY && nextTouch.position.y<=lanes[j].touchEndY)
					{
						lanes[j].player.touched=true;
						break;
					}
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if(startGame)
		{
			// The mode is the lane count minus two, so 2 to 5 lanes give modes 0 to 3, which is
			// also the high-score index.
			laneCount=loadUI.ninjaCount;
			if(restarting!=null)
			{
				StopCoroutine(restarting);
				restarting=null;
			}
			PlayerScript.Restart(laneCount-2);
			// StartCoroutine runs the coroutine up to its first yield right away, so its destroy
			// loop still sees the previous currentLanes before the next line updates it.
			StartCoroutine(SetupLanesWithCountdown());
			currentLanes=laneCount;
			startGame=false;
		}

		if(labelScore!=PlayerScript.score)
		{
			labelScore=PlayerScript.score;
			scoreLabel.text=labelScore+"";
		}
		// die stays true until PlayerScript.Restart, so the null check keeps this block from
		// running again every frame.
		if(PlayerScript.die && restarting==null)
		{
			for(int i=0;i<currentLanes;i++)
			{
				if(lanes[i].GetComponentInChildren<PlayerScript>().thisOneDied)
				{
					StartCoroutine(Flash(i));
					break;
				}
			}
			audio.Play();
			cameraScript.StartCoroutine(cameraScript.ScreenShake(.25f,.2f));
			if(quickRestart)
			{
				restarting=Restart();
				StartCoroutine(restarting);
			}
			else
			{
				restarting=UIEnd();
				StartCoroutine(restarting);
			}
		}
	}

	IEnumerator Flash (int laneNumber) {
		lanes[laneNumber].background.color=Color.white;
		foreach(SpriteRenderer sr in lanes[laneNumber].backgroundScenery.GetComponentsInChildren<SpriteRenderer>())
		{
			sr.color=Color.black;
		}
		yield return new WaitForSeconds(.1f);
		lanes[laneNumber].background.color=backgroundColors[laneNumber];
		foreach(SpriteRenderer sr in lanes[laneNumber].backgroundScenery.GetComponentsInChildren<SpriteRenderer>())
		{
			sr.color=backgroundDetailColors[laneNumber];
		}
		// Recorded for IsolateLoser, which runs two seconds later.
		loserLane=laneNumber;
	}

	IEnumerator Restart () {
		yield return new WaitForSeconds(2);
		PlayerScript.Restart(laneCount-2);
		StartCoroutine(SetupLanesWithCountdown());
		restarting=null;
	}

	IEnumerator UIEnd () {
		yield return new WaitForSeconds(2);
		loadUI.SetupForGameOver();
		IsolateLoser();
	}

	void IsolateLoser () {
		for(int i=0;i<currentLanes;i++)
		{
			if(i==loserLane)
			{
				// Lifts the losing lane to y 1.7 in a quarter second and makes its background at
				// least 2.4 tall.
				StartCoroutine(ScrollToY(lanes[i].transform,1.7f,.25f));
				lanes[i].ExtendBackground(2.4f);
			}
			else
			{
				lanes[i].gameObject.SetActive(false);
			}
		}
		scoreLabel.gameObject.SetActive(false);
	}

	IEnumerator ScrollToY (Transform t, float targetY, float time) {
		Vector3 startVec=t.position;
		// Moves at constant speed: going from y 0.2 to 1.7 in 0.25 s is 6 units per second, and
		// the step that crosses the target snaps progress to the exact distance.
		float distance=targetY-startVec.y;
		float speed=distance/time;
		Vector3 progress=Vector3.zero;
		bool done=false;
		while(!done)
		{
			progress.y+=speed*Time.deltaTime;
			if(speed>0 && startVec.y+progress.y>=targetY)
			{
				progress.y=distance;
				done=true;
			}
			else if(speed<0 && startVec.y+progress.y<=targetY)
			{
				progress.y=distance;
				done=true;
			}
			t.position=startVec+progress;
			yield return null;
		}
	}

	IEnumerator SetupLanesWithCountdown () {
		for(int i=0;i<currentLanes;i++)
		{
			DestroyImmediate(lanes[i].gameObject);
		}
		lanes.Clear();
		PlayerScript.run=false;
		if(attractModeLane!=null)
		{
			DestroyImmediate(attractModeLane.gameObject);
		}
		if(loadUI.gameObject.activeInHierarchy)
		{
			loadUI.gameObject.SetActive(false);
		}
		if(!waitForCountdown.activeInHierarchy)
		{
			waitForCountdown.SetActive(true);
		}
		// The wait below ends when the countdown object deactivates itself.
		waitForCountdown.GetComponent<Animator>().Play("countdown");
		SetupLanes();
		while(waitForCountdown.activeInHierarchy)
		{
			yield return null;
		}
		scoreLabel.gameObject.SetActive(true);
		PlayerScript.run=false;
	}

	void SetupLanes () {
		// With an orthographic size of 5 and 3 lanes, each lane is (10-0.8)/3 ≈ 3.07 tall and the
		// first sits at 0.25-4.6+0.35 = -4.0.
		float laneHeight=((Camera.main.orthographicSize*2)-.8f)/laneCount;
		float laneBottom=.25f + (-.5f*laneHeight*laneCount) + (.35f);
		for(int i=0;i<laneCount;i++)
		{
			Transform nextLane=Instantiate(lanePrefab,new Vector3(0,laneBottom,0),Quaternion.identity) as Transform;
			LaneConfigScript laneScript=nextLane.GetComponent<LaneConfigScript>();

			// The top lane gets 0.15 of extra height.
			if(laneCount-1==i)
			{
				laneScript.ConfigureLane(backgroundColors[i],backgroundDetailColors[i],i,laneHeight+.15f);
			}
			else
			{
				laneScript.ConfigureLane(backgroundColors[i],backgroundDetailColors[i],i,laneHeight);
			}
			if(i==0)
			{
				// The camera follows the bottom lane's ninja.
				cameraScript.trackObject=nextLane;
				cameraScript.SeekPlayer();
			}
			laneScript.player.gameManager=this;
			laneBottom+=laneHeight;

			lanes.Add(laneScript);
		}
	}
}
