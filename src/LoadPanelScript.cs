/*
 * Drives the menu and game-over panel. It lets the player choose 2 to 5 ninjas, shows the best
 * score for that count, and starts a game through the manager's startGame flag. It also handles
 * the share, rate or like, and more-apps buttons. At game over the panel is moved below view and
 * its buttons are locked by AdStart. An ad may then show, after which the panel scrolls up, counts
 * up the score and unlocks the buttons through AdResume.
 */
using UnityEngine;
using System.Collections;

public class LoadPanelScript : MonoBehaviour {

public GameManagerScript gameManager;

public Transform[] ninjas;
public int ninjaCount;

public UIButton moreButton;
public UIButton lessButton;
public UILabel bestScore;
public GameObject playButton;
public GameObject titleCaption;
public GameObject moreGames;
public GameObject shareButton;
public GameObject scoresButton;
public UILabel endScore;

public AudioClip incSound;
public AudioClip finalScoreSound;

	// Use this for initialization
	void Start () {
		ninjaCount=gameManager.laneCount;
		SetupNinjas();
	}

	public void SetupNinjas () {
		// Centers the figures 30 apart, so 3 ninjas sit at -30, 0 and 30.
		float x=(-.5f*(ninjaCount-1)*30);
		// Walks all five slots so unused ones are hidden; ninjaCount must stay between 2 and 5 for
		// this index and the high-score lookup.
		for(int i=0;i<5;i++)
		{
			if(i<ninjaCount)
			{
				ninjas[i].gameObject.SetActive(true);
				ninjas[i].localPosition=new Vector3(x,ninjas[i].localPosition.y,0);
			}
			else
			{
				ninjas[i].gameObject.SetActive(false);
			}
			x+=30;
		}
		// The high-score slot is the count minus two, matching the game mode.
		bestScore.text="BEST: "+PlayerScript.highScores[ninjaCount-2].ToString("00000");
		if(ninjaCount==5)
		{
			moreButton.isEnabled=false;
			lessButton.isEnabled=true;
		}
		if(ninjaCount==2)
		{
			lessButton.isEnabled=false;
			moreButton.isEnabled=true;
		}
	}

	public void OnPlayClicked () {
		gameManager.startGame=true;
	}

	public void OnMoreGamesClicked () {
		AdStart();
		AdManagerScript.ShowMoreApps(gameObject);
		Debug.Log("MORE");
	}

	public void OnShareButtonClicked () {
		string shareText="NINJA! I got "+PlayerScript.score+" in Ninja Ninja Ninja. Beat that! ";
		string filename="myImage.png";
		// The path handed to the share call is persistentDataPath plus the screenshot filename;
		// the store check below picks which link is appended.
		string filePath=Application.persistentDataPath+"/"+filename;
		Application.CaptureScreenshot(filename);
		if(AdManagerScript.IsAmazon())
		{
			shareText+="http://www.amazon.com/gp/mas/dl/android?p=com.alsatix.ninja";
		}
		else
		{
			shareText+="http://market.android.com/details?id=com.alsatix.ninja";
		}
		ImageShare.Share(filePath,shareText,"Ninja Ninja Ninja");
		Debug.Log("SHARE");
	}

	public void OnScoresButtonClicked () {
		DoAndroidScoresButtonAction();
		Debug.Log("RATE");
	}

	public void SetupForGameOver () {
		scoresButton.SetActive(true);
		shareButton.SetActive(true);
		moreGames.SetActive(true);
		titleCaption.SetActive(false);
		endScore.gameObject.SetActive(false);
		// Starts 300 below center; ScrollToZero then moves it up to 200.
		transform.localPosition=new Vector3(0,-300,0);
		gameObject.SetActive(true);
		SetupNinjas();
		AdStart();
		PlayerPrefs.Save();
		SetAndroidScoresButtonText();
		// A result of 1 adds a one-second wait before the scroll.
		if(AdManagerScript.ShowAdMaybe("game_over")==1)
		{
			StartCoroutine(WaitThenScroll());
		}
		else
		{
			StartCoroutine(ScrollToZero());
		}
	}

	public void AdStart () {
		playButton.GetComponent<UIButton>().isEnabled=false;
		scoresButton.GetComponent<UIButton>().isEnabled=false;
		shareButton.GetComponent<UIButton>().isEnabled=false;
		moreGames.GetComponent<UIButton>().isEnabled=false;
		moreButton.gameObject.SetActive(false);
		lessButton.gameObject.SetActive(false);
	}

	public void AdResume () {
		playButton.GetComponent<UIButton>().isEnabled=true;
		scoresButton.GetComponent<UIButton>().isEnabled=true;
		shareButton.GetComponent<UIButton>().isEnabled=true;
		moreGames.GetComponent<UIButton>().isEnabled=true;
		moreButton.gameObject.SetActive(true);
		lessButton.gameObject.SetActive(true);
	}

	IEnumerator WaitThenScroll () {
		yield return new WaitForSeconds(1);
		StartCoroutine(ScrollToZero());
	}

	IEnumerator ScrollToZero () {
		// Rises 1200 units per second and clamps at 200; from -300 this takes about 0.42 s.
		while(transform.localPosition.y<200)
		{
			transform.localPosition=new Vector3(0,transform.localPosition.y+(1200*Time.deltaTime),0);
			if(transform.localPosition.y>200)
			{
				transform.localPosition=new Vector3(0,200,0);
			}
			yield return null;
		}
		audio.PlayOneShot(incSound);
		StartCoroutine(CountScore(PlayerScript.score));
		AdResume();
	}

	IEnumerator CountScore (int target) {
		endScore.gameObject.SetActive(true);
		endScore.GetComponent<Animator>().Play("FadeInScore");
		// The step makes the count take about 20 ticks: for 47 the step is 2 and it shows 1, 3 and
		// so on up to 47; for 50 it jumps from 49 to 51 and is then clamped to 50.
		int increment=1;
		if(target>20)
		{
			increment=target/20;
		}
		// Starting at -1 makes the first value shown 0 when the step is 1, and lets a target of 0
		// reach the final sound in one pass.
		int score=-1;
		while(score<target)
		{
			score+=increment;
			endScore.text=score.ToString();
			if(score<target)
			{
				audio.PlayOneShot(incSound);
				yield return new WaitForSeconds(.05f);
			}
			else
			{
				audio.PlayOneShot(finalScoreSound);
				if(score>target)
				{
					score=target;
					endScore.text=score.ToString();
				}
			}
		}
		endScore.GetComponent<Animator>().Play("PunchScore");
	}

    void SetAndroidScoresButtonText () {
    	
    	// Draws an integer from 0 to 99, so RATE comes up for 51 to 99, 49 times in 100.
    	if(UnityEngine.Random.Range(0,100)>50)
    	{
     		scoresButton.GetComponentInChildren<UILabel>().text="RATE";
     	}
     	else
     	{
      		scoresButton.GetComponentInChildren<UILabel>().text="LIKE";
      	}
    }

    void DoAndroidScoresButtonAction () {
    	// The label text is the only record of which action was offered.
    	if(scoresButton.GetComponentInChildren<UILabel>().text.Equals("RATE"))
    	{
     		AdManagerScript.RatePrompt();
     	}
     	else
     	{
      		AdManagerScript.LikeOnFB();
      	}
    }

	public void OnMoreClicked () {
		// The limits keep the count within 2 to 5 and disable the button at the matching end.
		if(ninjaCount<5)
		{
			ninjaCount++;
			SetupNinjas();
		}
		if(ninjaCount==5)
		{
			moreButton.isEnabled=false;
		}
		if(!lessButton.isEnabled)
		{
			lessButton.isEnabled=true;
		}
	}

	public void OnLessClicked () {
		if(ninjaCount>2)
		{
			ninjaCount--;
			SetupNinjas();
		}
		if(ninjaCount==2)
		{
			lessButton.isEnabled=false;
		}
		if(!moreButton.isEnabled)
		{
			moreButton.isEnabled=true;
		}
	}
}
