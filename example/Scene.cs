// The scene that Unity would load, built in code as the Unity scene holds it: each script's fields
// are set before it wakes. Art is blank; sounds are named clips. Also the host's frames, taps and
// the text picture of the screen that the start prints.
using System;
using System.Linq;
using System.Text;
using Chartboost;
using GoogleMobileAds.Api;
using UnityEngine;
using Object = UnityEngine.Object;

public class Scene
{
	public const float FrameTime = 1 / 30f;
	public GameManagerScript game;
	public LoadPanelScript panel;
	public AdManagerScript ads;
	public Camera camera, uiCamera;

	public Scene(bool amazon = false, bool quickRestart = false)
	{
		Engine.tags.Add("Scored");
		var cameraObject = Make("Main Camera", null, 2);
		cameraObject.tag = "MainCamera";
		camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<FixedWidthCamera>();
		var track = cameraObject.AddComponent<CameraTrackPlayer>();

		// The lane prefab: a ninja 0.8 high running at 2 units a second, obstacles 0.4 high 3 to 5 apart.
		var lane = Prefab("Lane");
		var laneScript = lane.AddComponent<LaneConfigScript>();
		laneScript.background = Make("Background", lane.transform, 0, 0, 10000).AddComponent<SpriteRenderer>();
		var ninja = Make("Ninja", lane.transform, 0, .4f, .4f, .8f);
		var player = laneScript.player = ninja.AddComponent<PlayerScript>();
		player.jumpSound = Clip("jump");
		player.jumpLandSound = Clip("land");
		player.landSound = Clip("thud");
		player.swordDingSound = Clip("sword ding");
		ninja.AddComponent<Animator>().states = new[] {
			new AnimatorState("ninja_jump", .8f, "ninja_run", 1, (.7f, "Land")),
			new AnimatorState("ninja_death", 1, null, 0, (.3f, "SwordLand"), (.6f, "PlayerBounce")) };
		ninja.AddComponent<AudioSource>();
		ninja.AddComponent<Collider2D>();
		var scenery = laneScript.backgroundScenery = Make("Scenery", lane.transform).AddComponent<SceneryGenerator>();
		scenery.sceneryPrefab = Prefab("Scenery piece", 2).AddComponent<SpriteRenderer>().transform;
		scenery.backgroundOptions = new[] { new Sprite(), new Sprite(), new Sprite() };
		scenery.sceneryStartOffset = -5;
		scenery.sceneryRange = 12;
		scenery.sceneryLayer = 1;
		scenery.trackObject = ninja.transform;
		var obstacles = Make("Obstacles", lane.transform, 0, .2f).AddComponent<ObstacleGenerator>();
		obstacles.obstaclePrefabs = new[] { Prefab("Obstacle", .3f, .4f).AddComponent<Collider2D>().transform };
		obstacles.firstObstacle = 6;
		obstacles.leadingOffset = 8;
		obstacles.retainRange = 12;
		obstacles.obstacleGapMin = 3;
		obstacles.obstacleGapMax = 5;
		obstacles.trackObject = ninja.transform;
		obstacles.gameObject.AddComponent<AudioSource>().clip = Clip("point");

		var attract = Object.Instantiate(lane, new Vector3(0, -3.5f, 0), Quaternion.identity);
		var attractObstacles = attract.GetComponentInChildren<ObstacleGenerator>();
		attractObstacles.attractMode = true;
		attract.GetComponentInChildren<PlayerScript>().attractMode = true;
		attract.GetComponentInChildren<PlayerScript>().gameObject.AddComponent<AutoPlayerScript>().obstacles = attractObstacles;
		track.trackObject = attract.transform;

		var countdown = Make("Countdown");
		countdown.SetActive(false);
		var countdownScript = countdown.AddComponent<CountdownScript>();
		countdownScript.tickSound = Clip("tick");
		countdownScript.whooshSound = Clip("whoosh");
		countdown.AddComponent<AudioSource>().clip = Clip("ninja!");
		countdown.AddComponent<Animator>().states = new[] { new AnimatorState("countdown", 3.5f, null, 0,
			(0, "Tick"), (1, "Tick"), (2, "Tick"), (2.6f, "Whoosh"), (3, "Ninja"), (3.4f, "Finished")) };

		var manager = Make("Game Manager");
		game = manager.AddComponent<GameManagerScript>();
		manager.AddComponent<AudioSource>().clip = Clip("gong");
		game.cameraScript = track;
		game.lanePrefab = lane.transform;
		game.quickRestart = quickRestart;
		game.backgroundColors = Colors(1);
		game.backgroundDetailColors = Colors(.6f);
		game.waitForCountdown = countdown;
		game.attractModeLane = attract;
		game.scoreLabel = Widget<UILabel>("Score", null, false);
		game.scoreLabel.text = "0";

		var panelObject = Make("Load Panel", null, 0, 200);
		panel = game.loadUI = panelObject.AddComponent<LoadPanelScript>();
		var p = panelObject.transform;
		panel.gameManager = game;
		panel.ninjas = Enumerable.Range(0, 5).Select(i => Make("Ninja icon", p).transform).ToArray();
		panel.moreButton = Widget<UIButton>("More", p);
		panel.lessButton = Widget<UIButton>("Less", p);
		panel.bestScore = Widget<UILabel>("Best", p);
		panel.endScore = Widget<UILabel>("End Score", p, false);
		panel.endScore.gameObject.AddComponent<Animator>().states = new[] { new AnimatorState("FadeInScore", .3f), new AnimatorState("PunchScore", .2f) };
		panel.playButton = Widget<UIButton>("Play", p).gameObject;
		panel.shareButton = Widget<UIButton>("Share", p, false).gameObject;
		panel.scoresButton = Widget<UIButton>("Scores", p, false).gameObject;
		Widget<UILabel>("Scores Text", panel.scoresButton.transform);
		panel.moreGames = Widget<UIButton>("More Games", p, false).gameObject;
		panel.titleCaption = Make("Title", p);
		panel.incSound = Clip("tick");
		panel.finalScoreSound = Clip("ding");
		panelObject.AddComponent<AudioSource>();

		ads = Make("Ads").AddComponent<AdManagerScript>();
		ads.androidIsAmazon = amazon;
		ads.usingTouchAnywhere = true;
		ads.androidBannerID = "android-banner-id";
		ads.androidChartboostID = "android-chartboost-id";
		ads.androidChartboostKey = "android-chartboost-key";
		ads.amazonChartboostID = "amazon-chartboost-id";
		ads.amazonChartboostKey = "amazon-chartboost-key";
		ads.unityAdsPrefab = Prefab("Unity Ads").AddComponent<UnityAds>().transform;

		// The UI camera shows the screen above the 50 pixel banner.
		var uiObject = Make("UI Camera");
		uiCamera = uiObject.AddComponent<Camera>();
		var viewport = uiObject.AddComponent<UIViewport>();
		viewport.topLeft = Make("Top Left", cameraObject.transform, -3.3f, 5.5f).transform;
		viewport.bottomRight = Make("Bottom Right", cameraObject.transform, 3.3f, -4.8125f).transform;

		Engine.Frame(FrameTime);
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float width = 1, float height = 1)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0);
		g.transform.localScale = new Vector3(width, height, 1);
		return g;
	}

	static GameObject Prefab(string name, float width = 1, float height = 1)
	{
		var g = Make(name, null, 0, 0, width, height);
		g.SetActive(false);
		return g;
	}

	static T Widget<T>(string name, Transform parent, bool shown = true) where T : Component
	{
		var g = Make(name, parent);
		g.SetActive(shown);
		return g.AddComponent<T>();
	}

	static AudioClip Clip(string name) => new() { name = name };
	static Color[] Colors(float light) => Enumerable.Range(0, 5).Select(i => new Color(light * i / 4, light * .5f, light * (4 - i) / 4)).ToArray();

	public void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / FrameTime) && !Engine.quitting; i++) Engine.Frame(FrameTime);
	}

	// Taps a panel button as NGUI would: only a shown and enabled one calls its method.
	public string Click(string name)
	{
		var (button, clicked) = name switch
		{
			"play" => (panel.playButton.GetComponent<UIButton>(), (Action)panel.OnPlayClicked),
			"more" => (panel.moreButton, panel.OnMoreClicked),
			"less" => (panel.lessButton, panel.OnLessClicked),
			"share" => (panel.shareButton.GetComponent<UIButton>(), panel.OnShareButtonClicked),
			"scores" => (panel.scoresButton.GetComponent<UIButton>(), panel.OnScoresButtonClicked),
			"moregames" => (panel.moreGames.GetComponent<UIButton>(), panel.OnMoreGamesClicked),
			_ => (null, null)
		};
		if (button == null) return "there is no button " + name;
		if (!button.gameObject.activeInHierarchy || !button.isEnabled) return name + " can't be tapped";
		clicked();
		return name + " tapped";
	}

	public static string State(PlayerScript ninja) =>
		new[] { "ninja_run", "ninja_jump", "ninja_death" }.FirstOrDefault(ninja.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName) ?? "standing";

	public string Show()
	{
		var s = new StringBuilder();
		string Button(string name, Component b) => ", " + name + (!b.gameObject.activeInHierarchy ? " hidden" : b.GetComponent<UIButton>().isEnabled ? " on" : " off");
		if (panel.gameObject.activeInHierarchy)
			s.AppendLine("panel: shown at y " + panel.transform.localPosition.y + ", " + panel.bestScore.text
				+ ", end score " + (panel.endScore.gameObject.activeInHierarchy ? panel.endScore.text : "hidden")
				+ ", " + panel.ninjas.Count(n => n.gameObject.activeInHierarchy) + " ninja icons"
				+ Button("play", panel.playButton.transform) + Button("more", panel.moreButton) + Button("less", panel.lessButton)
				+ Button("share", panel.shareButton.transform) + Button("scores", panel.scoresButton.transform)
				+ (panel.scoresButton.activeInHierarchy ? " (" + panel.scoresButton.GetComponentInChildren<UILabel>().text + ")" : "")
				+ Button("moregames", panel.moreGames.transform));
		else s.AppendLine("panel: hidden");
		s.AppendLine("countdown: " + (game.waitForCountdown.activeInHierarchy ? "running" : "off")
			+ ", score label: " + (game.scoreLabel.gameObject.activeInHierarchy ? game.scoreLabel.text : "hidden"));
		foreach (var lane in Engine.Live<LaneConfigScript>())
		{
			var ninja = lane.player;
			float x = ninja.transform.position.x;
			var next = lane.GetComponentInChildren<ObstacleGenerator>().GetObstacles().Select(o => o.position.x).Where(o => o > x).DefaultIfEmpty(float.NaN).Min();
			s.AppendLine((ninja.attractMode ? "attract lane" : "lane " + ninja.playerNo) + ": band " + lane.touchStartY.ToString("0") + ".." + lane.touchEndY.ToString("0")
				+ " px, ninja x " + x.ToString("0.00") + ", " + State(ninja) + (ninja.thisOneDied ? ", died" : "") + (float.IsNaN(next) ? "" : ", next obstacle x " + next.ToString("0.00")));
		}
		s.AppendLine("camera x " + camera.transform.position.x.ToString("0.00") + ", size " + camera.orthographicSize
			+ "; banner: " + BannerView.state + "; Chartboost: " + (CBBinding.visible ?? "nothing shown"));
		return s.ToString();
	}
}
