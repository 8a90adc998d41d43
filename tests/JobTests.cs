/*
 * Tests drive the game through the Scene harness: each builds a fresh Scene, taps buttons by name
 * with Click, advances time with Wait, and then checks the game's statics, the scene objects and
 * the lines the game writes to the captured console. Sounds, ads, shares and opened URLs show up
 * only as console lines, so most checks count exact lines with Count. The output builds up for the
 * whole test, so counts include every line written since the constructor. Tests that span launches
 * call Relaunch before building a new Scene, and the last test drives PlayerScript's statics
 * without any scene.
 */
using System.IO;
using System.Linq;
using Chartboost;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

// One test for each thing the game does, then the rules that these rest on.
public class JobTests : GameTest
{
	/// <summary>
	/// A component that records which reward message reached it; both methods are private, so
	/// whatever sets message must reach them by name.
	/// </summary>
	class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Stays null until a message arrives; the video test clears it again to prove that no
		/// later message comes.
		/// </summary>
		public string message;
		void DoVideoReward() => message = "DoVideoReward";
		void CancelVideoReward() => message = "CancelVideoReward";
	}

	/// <summary>
	/// Splits the captured output on newlines and trims each line before comparing, so a trailing
	/// carriage return does not matter, but a line that only contains the text is not counted.
	/// </summary>
	int Count(string line) => output.ToString().Split('\n').Count(l => l.Trim() == line);

	[Fact]
	public void TheTitleRunsTheAttractLane()
	{
		var scene = new Scene();
		var lane = scene.game.attractModeLane;
		var ninja = lane.GetComponentInChildren<PlayerScript>().transform;
		// At 30 frames a second this is eight seconds, 240 frames. Overlap is tested with doubled
		// distances against summed full sizes, which is the same as comparing distances with half
		// sizes.
		for (int frame = 0; frame < 8 * 30; frame++)
		{
			scene.Wait(Scene.FrameTime);
			foreach (var o in lane.GetComponentInChildren<ObstacleGenerator>().GetObstacles())
				if (System.Math.Abs(o.position.x - ninja.position.x) * 2 < o.localScale.x + ninja.localScale.x)
					Assert.True((ninja.position.y - o.position.y) * 2 > o.localScale.y + ninja.localScale.y, "the attract ninja ran into an obstacle");
		}
		Assert.InRange(ninja.position.x, 15, 16);
		Assert.InRange(Count("[sound] jump"), 1, 4);
		Assert.Equal(0, PlayerScript.score);
		Assert.NotEmpty(lane.GetComponentInChildren<SceneryGenerator>().GetComponentsInChildren<SpriteRenderer>());
		// The camera trails the ninja by a fixed 2 units on x, checked to three decimal places.
		Assert.Equal(ninja.position.x + 2, scene.camera.transform.position.x, 3);
		// With empty PlayerPrefs the best score is zero, padded to five digits.
		Assert.Equal("BEST: 00000", scene.panel.bestScore.text);
		Assert.Equal(3, scene.panel.ninjas.Count(n => n.gameObject.activeInHierarchy));
	}

	/// <summary>
	/// The count starts at 3, so two taps on more reach 5; a third tap is refused by Click, which
	/// returns a message instead.
	/// </summary>
	[Fact]
	public void MoreAndLessKeepTheCountFrom2To5()
	{
		var scene = new Scene();
		PlayerScript.highScores[0] = 7;
		scene.Click("more");
		scene.Click("more");
		Assert.Equal("more can't be tapped", scene.Click("more"));
		// Calling the handler directly past the limit still shows 5, so the handler keeps the
		// bound itself and not only the button.
		scene.panel.OnMoreClicked();
		Assert.Equal(5, scene.panel.ninjas.Count(n => n.gameObject.activeInHierarchy));
		// Three taps on less go from 5 down to 2, and a fourth is refused.
		for (int i = 0; i < 3; i++) scene.Click("less");
		Assert.Equal("less can't be tapped", scene.Click("less"));
		scene.panel.OnLessClicked();
		Assert.Equal(2, scene.panel.ninjaCount);
		Assert.Equal(2, scene.panel.ninjas.Count(n => n.gameObject.activeInHierarchy));
		// The best score shown for a count of 2 is highScores[0], so the index is the count minus
		// 2.
		Assert.Equal("BEST: 00007", scene.panel.bestScore.text);
		Assert.True(scene.panel.moreButton.isEnabled);
	}

	[Fact]
	public void PlayCountsDownAndBuildsTheLanes()
	{
		var scene = new Scene();
		scene.Click("play");
		// A tenth of a second after play, the attract lane is already gone and the countdown is
		// running; at 3.5 seconds it has ended.
		scene.Wait(.1f);
		Assert.True(scene.game.attractModeLane == null);
		Assert.False(scene.panel.gameObject.activeInHierarchy);
		Assert.True(scene.game.waitForCountdown.activeInHierarchy);
		scene.Wait(3.4f);
		Assert.False(scene.game.waitForCountdown.activeInHierarchy);
		Assert.True(scene.game.scoreLabel.gameObject.activeInHierarchy);
		Assert.Equal(3, Count("[sound] tick"));
		// The product equals 1 only if each of the two sounds played exactly once.
		Assert.Equal(1, Count("[sound] whoosh") * Count("[sound] ninja!"));
		var lanes = Lanes();
		Assert.Equal(new[] { 0, 1, 2 }, lanes.Select(l => l.player.playerNo));
		Assert.All(lanes, l => Assert.Equal("ninja_run", Scene.State(l.player)));
		Assert.Equal(scene.game.backgroundColors[1], lanes[1].background.color);
		// The lanes' touch bands stack upward with no gaps: lane 0 starts at 0, each band starts
		// where the one below ends, and the top one ends near the 800-pixel screen height.
		Assert.Equal(0, lanes[0].touchStartY);
		Assert.Equal(lanes[0].touchEndY, lanes[1].touchStartY, 2);
		Assert.Equal(lanes[1].touchEndY, lanes[2].touchStartY, 2);
		Assert.InRange(lanes[2].touchEndY, 800, 810);
	}

	[Fact]
	public void ATouchJumpsOnlyTheNinjaOfItsLane()
	{
		var scene = new Scene();
		StartGame(scene);
		var lanes = Lanes();
		// A touch on the edge shared by lanes 1 and 2 goes to lane 1 only.
		Engine.Touch(240, lanes[1].touchEndY);
		scene.Wait(Scene.FrameTime);
		Assert.Equal(new[] { "ninja_run", "ninja_jump", "ninja_run" }, lanes.Select(l => Scene.State(l.player)));
		Assert.Equal(1, Count("[sound] jump"));
		// One second is enough for a jump to land.
		scene.Wait(1);
		Assert.Equal("ninja_run", Scene.State(lanes[1].player));
		Assert.Equal(1, Count("[sound] land"));
		Play(scene, () => lanes[0].player.transform.position.x > 30);
		Assert.Equal(lanes[0].player.transform.position.x + 2, scene.camera.transform.position.x, 3);
		// Every obstacle lies between 4.5 units behind and 13 units ahead of its ninja, so
		// obstacles that were passed do not stay behind.
		Assert.All(lanes, l => Assert.All(l.GetComponentInChildren<ObstacleGenerator>().GetObstacles(),
			o => Assert.InRange(o.position.x - l.player.transform.position.x, -4.5f, 13)));
		// The obstacles passed went to the pool and came back ahead: each one shown is in play.
		Assert.All(lanes.Select(l => l.GetComponentInChildren<ObstacleGenerator>()),
			g => Assert.Equal(g.GetObstacles().Count, g.GetComponentsInChildren<Collider2D>().Length));
		// Scenery sprites are likewise kept within 6 units behind and 8 ahead of the ninja.
		Assert.All(lanes, l => Assert.All(l.backgroundScenery.GetComponentsInChildren<SpriteRenderer>(),
			s => Assert.InRange(s.transform.position.x - l.player.transform.position.x, -6, 8)));
	}

	[Fact]
	public void PassingObstaclesScores()
	{
		var scene = new Scene();
		StartGame(scene);
		// Three lanes reach 24 only when obstacles back from the pool score again.
		Play(scene, () => PlayerScript.score >= 24);
		Assert.False(PlayerScript.die);
		int score = PlayerScript.score;
		// Each point plays exactly one point sound.
		Assert.Equal(Count("[sound] point"), score);
		// The score label catches up one frame after the score changes.
		scene.Wait(Scene.FrameTime);
		Assert.Equal(score.ToString(), scene.game.scoreLabel.text);
	}

	[Fact]
	public void GameOverBringsBackThePanel()
	{
		var scene = new Scene();
		// Two taps on more make 5 ninjas, so the best score for this count is highScores[3].
		scene.Click("more");
		scene.Click("more");
		StartGame(scene);
		// A score of at least 2 is reached first, so the best score saved is not zero; the ninjas
		// are then left to crash.
		Play(scene, () => PlayerScript.score >= 2);
		Play(scene, () => PlayerScript.die, jump: false);
		int score = PlayerScript.score;
		// Exactly one lane is marked as the one that died.
		var loser = Lanes().Single(l => l.player.thisOneDied);
		scene.Wait(Scene.FrameTime);
		Assert.Equal(Color.white, loser.background.color);
		Assert.Equal(1, Count("[sound] gong"));
		Assert.NotEqual(0, scene.camera.transform.position.y);
		Assert.Equal(score, PlayerScript.highScores[3]);
		// The panel is back 2.1 seconds after the death, but play stays refused until it has
		// finished coming in; after 1.5 more seconds the end buttons show.
		scene.Wait(2.1f);
		Assert.True(scene.panel.gameObject.activeInHierarchy);
		Assert.Equal("play can't be tapped", scene.Click("play"));
		scene.Wait(1.5f);
		Assert.True(scene.panel.shareButton.activeInHierarchy && scene.panel.scoresButton.activeInHierarchy && scene.panel.moreGames.activeInHierarchy);
		Assert.False(scene.panel.titleCaption.activeInHierarchy);
		Assert.True(scene.panel.moreGames.GetComponent<UIButton>().isEnabled);
		Assert.Equal(score.ToString(), scene.panel.endScore.text);
		// The losing lane is moved to y 1.7 and its background is stretched to 2.4, and it is the
		// only lane left.
		Assert.Equal(1.7f, loser.transform.position.y, 3);
		Assert.Equal(2.4f, loser.background.transform.localScale.y, 3);
		Assert.Equal(new[] { loser }, Lanes());
		Assert.False(scene.game.scoreLabel.gameObject.activeInHierarchy);
	}

	[Fact]
	public void PlayAgainRebuildsTheLanes()
	{
		var scene = new Scene();
		GameOver(scene);
		// Less after the game over takes the count from 3 to 2, so the new game builds two lanes.
		scene.Click("less");
		StartGame(scene);
		Assert.False(PlayerScript.die);
		Assert.Equal(2, Lanes().Count);
		Assert.All(Lanes(), l => Assert.Equal("ninja_run", Scene.State(l.player)));
	}

	[Fact]
	public void QuickRestartPlaysAgainByItself()
	{
		// With quick restart on, 2.1 seconds after a death a new countdown starts instead of the
		// panel, and all three lanes come back fresh.
		var scene = new Scene(quickRestart: true);
		StartGame(scene);
		Play(scene, () => PlayerScript.die, jump: false);
		scene.Wait(2.1f);
		Assert.False(PlayerScript.die);
		Assert.True(scene.game.waitForCountdown.activeInHierarchy);
		Assert.False(scene.panel.gameObject.activeInHierarchy);
		Assert.Equal(3, Lanes().Count(l => !l.player.thisOneDied));
	}

	[Fact]
	public void ShareSendsTheScoreAndTheStoreLink()
	{
		var scene = new Scene();
		GameOver(scene);
		scene.Click("share");
		// The score in the share text is 0 because the ninjas never jumped; the image path is in
		// the working directory, which is a new temporary folder for each test.
		string image = Path.Combine(Directory.GetCurrentDirectory(), "myImage.png");
		Assert.Contains("[share] Ninja Ninja Ninja: NINJA! I got 0 in Ninja Ninja Ninja. Beat that! "
			+ "http://market.android.com/details?id=com.alsatix.ninja | image " + image + " (there)", output.ToString());
	}

	[Fact]
	public void RateOpensTheStoreAndLikeTheFacebookPage()
	{
		var scene = new Scene();
		GameOver(scene);
		// The label is either RATE or LIKE, so the test sets each value in turn to reach both
		// actions.
		var label = scene.panel.scoresButton.GetComponentInChildren<UILabel>();
		Assert.Contains(label.text, new[] { "RATE", "LIKE" });
		label.text = "RATE";
		scene.Click("scores");
		label.text = "LIKE";
		scene.Click("scores");
		Assert.Equal(1, Count("[url] market://details?id=com.alsatix.HappyPooJump.android.free"));
		Assert.Equal(1, Count("[url] http://m.facebook.com/alsatix?v=feed"));
	}

	[Fact]
	public void MoreGamesDisablesThePanelUntilItIsClosed()
	{
		var scene = new Scene();
		GameOver(scene);
		// The more-games view is open while play is refused and more is hidden; one Back closes it
		// without quitting and enables the buttons again.
		scene.Click("moregames");
		Assert.Equal("More Apps", CBBinding.visible);
		Assert.Equal("play can't be tapped", scene.Click("play"));
		Assert.False(scene.panel.moreButton.gameObject.activeInHierarchy);
		Engine.Back();
		scene.Wait(Scene.FrameTime);
		Assert.Null(CBBinding.visible);
		Assert.False(Engine.quitting);
		Assert.All(new[] { scene.panel.playButton, scene.panel.shareButton, scene.panel.scoresButton, scene.panel.moreGames },
			b => Assert.True(b.GetComponent<UIButton>().isEnabled));
		Assert.True(scene.panel.moreButton.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AVideoRewardsItsTargetOnceAndForgetsIt()
	{
		var scene = new Scene();
		scene.Wait(.1f);
		Assert.True(AdManagerScript.videosAvailable);
		var receiver = new GameObject("Reward").AddComponent<Receiver>();
		AdManagerScript.SetVideoCompletionDelegate(receiver.gameObject);
		// With a target set, a shown video sends DoVideoReward to it at once.
		Assert.True(AdManagerScript.ShowVideo());
		Assert.Equal("DoVideoReward", receiver.message);
		// VideoCompleted is private, so it is called through reflection on the scene's ad manager.
		var videoCompleted = typeof(AdManagerScript).GetMethod("VideoCompleted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		AdManagerScript.SetVideoCompletionDelegate(receiver.gameObject);
		videoCompleted.Invoke(scene.ads, new object[] { "", true });
		Assert.Equal("CancelVideoReward", receiver.message);
		receiver.message = null;
		// The target was not set again after the last message, so this call reaches nothing.
		videoCompleted.Invoke(scene.ads, new object[] { "", false });
		Assert.Null(receiver.message);
	}

	[Fact]
	public void ShowAdMaybe_NeverOnTheFirstRequestThenCachesAndShowsAnInterstitial()
	{
		// The first request of a launch never shows, though an interstitial is cached; the odds
		// would show one in 20 launches.
		for (int launch = 0; launch < 20; launch++)
		{
			Relaunch();
			new Scene();
			Assert.Equal(0, AdManagerScript.ShowAdMaybe("game_over"));
		}
		// Once the first request is past, at least one of six further requests shows an ad and
		// returns 1.
		Assert.Contains(1, Enumerable.Range(0, 6).Select(i => AdManagerScript.ShowAdMaybe("level")).ToList());
		string shown = output.ToString();
		// IndexOf gives -1 for a missing line, so the range check fails unless the cached line is
		// present and comes before the shown line.
		Assert.InRange(shown.IndexOf("[ad] Chartboost interstitial cached: level"), 0, shown.IndexOf("[ad] Chartboost shows interstitial level"));
		Assert.Equal("interstitial level", CBBinding.visible);
	}

	[Fact]
	public void BannerPauseTouchesBackAndQuit()
	{
		var scene = new Scene();
		scene.Wait(.1f);
		Assert.Equal("shown at the Bottom", BannerView.state);
		Engine.Pause(true);
		Assert.Equal("hidden", BannerView.state);
		Engine.Pause(false);
		Assert.Equal("shown at the Bottom", BannerView.state);
		Assert.Equal(1, Count("[ad] Chartboost paused") * Count("[ad] Chartboost resumed"));
		bool TouchAt(float y) { Engine.Touch(240, y); scene.Wait(Scene.FrameTime); return AdManagerScript.AnyTouchInput(); }
		// A touch at y 50 is not reported but one at 51 is, matching the 50 pixels at the bottom
		// that the UI viewport leaves for the banner.
		Assert.False(TouchAt(50));
		Assert.True(TouchAt(51));
		// A touch is reported only on the frame it happens.
		scene.Wait(Scene.FrameTime);
		Assert.False(AdManagerScript.AnyTouchInput());
		AdManagerScript.ShowOrCacheInterstitial("game_over");
		// While an interstitial is showing, touches are not reported; the first Back closes the ad
		// and only the second one quits.
		Assert.False(TouchAt(400));
		Engine.Back();
		scene.Wait(Scene.FrameTime);
		Assert.False(Engine.quitting || AdManagerScript.ChartboostAdShowing());
		Engine.Back();
		scene.Wait(Scene.FrameTime);
		Assert.True(Engine.quitting);
		Engine.Quit();
		Assert.Equal("none", BannerView.state);
		Assert.Equal(1, Count("[ad] Chartboost destroyed"));
		Assert.False(AdManagerScript.IsAmazon());
	}

	[Fact]
	public void Amazon_UsesAmazonIdsAndLinksAndNoVideos()
	{
		// The Amazon build uses its own ad id, share link and store scheme, and ShowVideo refuses.
		var scene = new Scene(amazon: true);
		GameOver(scene);
		Assert.Equal(1, Count("[ad] Chartboost started for app amazon-chartboost-id"));
		Assert.False(AdManagerScript.ShowVideo());
		scene.Click("share");
		Assert.Contains("Beat that! http://www.amazon.com/gp/mas/dl/android?p=com.alsatix.ninja |", output.ToString());
		scene.panel.scoresButton.GetComponentInChildren<UILabel>().text = "RATE";
		scene.Click("scores");
		Assert.Equal(1, Count("[url] amzn://apps/android?p=com.alsatix.HappyPooJump.android.free"));
	}

	[Fact]
	public void CamerasFitTheScreenAndTheViewport()
	{
		var scene = new Scene();
		// An orthographic size of 5.5 shows 11 units of height.
		Assert.Equal(5.5f, scene.camera.orthographicSize);
		// 800 pixels over 11 units: 1.01 units are 73.4 pixels, snapped to 73.
		Assert.Equal(73 * 11 / 800f, FixedWidthCamera.PixelPerfect(1.01f), 5);
		// The UI viewport starts 50 pixels up and keeps the other 750 of the 800, and its size of
		// 750 over 800 is 0.9375.
		Assert.Equal(new Rect(0, 50 / 800f, 1, 750 / 800f), scene.uiCamera.rect);
		Assert.Equal(750 / 800f, scene.uiCamera.orthographicSize, 4);
	}

	[Fact]
	public void TheBestScoreAndTheCountAreShownAtTheNextStart()
	{
		var scene = new Scene();
		scene.Click("less");
		StartGame(scene);
		Play(scene, () => PlayerScript.score >= 2);
		Play(scene, () => PlayerScript.die, jump: false);
		int score = PlayerScript.score;
		// Quit and then Relaunch stand for closing and reopening the app, so the count of 2 and
		// the best score must come back from what the game saved.
		Engine.Quit();
		Relaunch();
		scene = new Scene();
		Assert.Equal(2, scene.panel.ninjaCount);
		Assert.Equal("BEST: " + score.ToString("00000"), scene.panel.bestScore.text);
	}

	[Fact]
	public void GameOver_KeepsTheBestScoreOnlyWhenBeaten()
	{
		// In mode 1 a score of 4 leaves the best of 5 alone; a score of 6 replaces it and is also
		// saved under the mode's PlayerPrefs key.
		PlayerScript.Restart(1);
		PlayerScript.highScores[1] = 5;
		PlayerScript.score = 4;
		PlayerScript.GameOver();
		Assert.Equal(5, PlayerScript.highScores[1]);
		PlayerScript.Restart(1);
		PlayerScript.score = 6;
		PlayerScript.GameOver();
		Assert.Equal(6, PlayerScript.highScores[1]);
		Assert.Equal(6, PlayerPrefs.GetInt("Mode 1 High", 0));
	}
}
