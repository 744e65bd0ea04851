/*
 * Builds every scene the game loads out of plain game objects and components, in place of the
 * engine player's scene files. Register binds each scene name to a builder on the host, and the
 * host calls that builder when the scene loads. Each builder first makes a Root carrying the
 * Managers prefab, then adds its own objects and wires their button and page signals to handlers
 * named by string. Prefabs shared between scenes (managers, flyers, the particle effect) are built
 * on first use and kept in static fields, so later scene loads reuse them. Every level name gets
 * the same builder, so all levels share one layout.
 */
using System.IO;
using UnityEngine;
using DALTETEC.UI;

/// <summary>
/// The engine player's part: one builder per scene the game loads (startup, ui, level_1, level_2),
/// the prefabs they hand on, and blank placeholder clips and sounds. Names, tags and layers are the
/// ones the game's scripts look up.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Caches for objects built once and shared by every later scene build; each stays null until
	/// its builder first runs, and nothing here resets them.
	/// </summary>
	static GameObject managersPrefab, flyerBig, flyerSmall, flyerText, effect;

	/// <summary>
	/// Must run before the first Host.LoadScene, because a scene is built only through the builder
	/// registered under its name; every entry of FKGameManager.LevelNames is bound to BuildLevel.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("startup", BuildStartup);
		Host.RegisterScene("ui", BuildUI);
		foreach (string level in FKGameManager.LevelNames)
			Host.RegisterScene(level, BuildLevel);
	}

	// ---------------------------------------------------------------- helpers
	static GameObject Go(string name, GameObject parent, float x = 0, float y = 0, float z = 0, string tag = null)
	{
		// Every object in these scenes is made here; the parent is set before localPosition, so
		// the coordinates are relative to the parent, e.g. the ball at x = 22 under the Root at x
		// = -50 ends up at world x = -28.
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		// A null tag leaves the object's tag as it was created.
		if (tag != null) go.tag = tag;
		return go;
	}

	/// <summary>
	/// Creates a signal of type T with a single target; the handler is named by string, so renaming
	/// a handler on the target's scripts means renaming it here too.
	/// </summary>
	static Signal Sig<T>(GameObject target, string method)
	{
		Signal signal = Signal.Create<T>();
		signal.AddTarget(target, method);
		return signal;
	}

	static UITextField Text(string name, GameObject parent)
	{
		return Go(name, parent).AddComponent<UITextField>();
	}

	/// <summary>
	/// A clickable button: a 2D box collider, the Button component and a child text field named
	/// label. The Screen command reports that label under the button's own name, and the click,
	/// over and out commands find a button by its object name, taking the first active match.
	/// </summary>
	static Button Btn(string name, GameObject parent, GameObject target, string click, int inputLayer = 0)
	{
		GameObject go = Go(name, parent);
		go.AddComponent<BoxCollider2D>();
		Button button = go.AddComponent<Button>();
		button.inputLayer = inputLayer;
		// A null handler leaves onClick unset; Lock relies on this for its hover-only buttons.
		if (click != null) button.onClick = Sig<Button>(target, click);
		Text("label", go);
		return button;
	}

	/// <summary>
	/// A blank clip: a name and a length, 1 by default, with no sound data.
	/// </summary>
	static AudioClip Clip(string name, float length = 1f) { return new AudioClip(name, length); }

	static AudioClip[] Clips(string name, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		// Numbered from 1: Clips("kickBall", 4) gives kickBall1 to kickBall4.
		for (int i = 0; i < count; i++) clips[i] = Clip(name + (i + 1));
		return clips;
	}

	static GameObject Effect()
	{
		// One particle-effect object serves every effect field in every scene; it is created and
		// passed to Host.Prefab only on the first call, and later calls return the object kept in
		// the field.
		if (effect == null)
		{
			effect = Go("fx", null);
			effect.AddComponent<ParticleSystem>();
			Host.Prefab(effect);
		}
		return effect;
	}

	static GameObject Piece(string name, GameObject parent, float x, float y, float z)
	{
		GameObject go = Go(name, parent, x, y, z);
		// Each piece gets a renderer with its own new material.
		go.AddComponent<MeshRenderer>().material = new Material();
		return go;
	}

	// ---------------------------------------------------------------- prefabs
	static GameObject Managers()
	{
		// Built once: the first Root in any scene builds the Managers prefab, and every later Root
		// reuses the cached one.
		if (managersPrefab != null) return managersPrefab;
		GameObject managers = Go("Managers", null, tag: "Managers");
		managers.AddComponent<TimeManager>();
		GameObject game = Go("GameManagers", managers, tag: "GameManagers");
		FKGameManager gm = game.AddComponent<FKGameManager>();
		// Stage data comes from Data/stages.xml under the executable's folder and is read at build
		// time; a missing file makes File.ReadAllText throw and stops the first scene load.
		gm.StageInfoXML = new TextAsset(File.ReadAllText(DALTETEC.Core.CoreUtils.GetFullPath("stages.xml", false)));
		gm.crowdMaterials = new Material[] { new Material(), new Material() };
		FKSoundsManager s = game.AddComponent<FKSoundsManager>();
		// Each sound slot gets a blank clip named after it; clicks and tics get length 0.2 and the
		// music tracks 30.
		s.popup = Clip("popup"); s.click = Clip("click", .2f); s.perfectClip = Clip("perfect"); s.greatClip = Clip("great");
		s.goodClip = Clip("good"); s.balloonPlayerClip = Clip("balloonPlayer"); s.bonusBall = Clip("bonusBall");
		s.bonusTime = Clip("bonusTime"); s.bonusMoney = Clip("bonusMoney"); s.crowdClap = Clip("crowdClap", 2);
		s.crowdGeneric = Clip("crowdGeneric", 10); s.fireworks = Clip("fireworks", 2); s.kickBallFired = Clip("kickBallFired");
		s.startPageMusic = Clip("startPageMusic", 5); s.offgameMusic = Clip("offgameMusic", 30); s.ingameMusic = Clip("ingameMusic", 30);
		s.jinglePos = Clip("jinglePos", 3); s.jingleNeg = Clip("jingleNeg", 3); s.post = Clip("post"); s.intro = Clip("intro", 8);
		s.ticSnd = Clip("tic", .2f); s.balloonExplosionSnd = Clip("balloonExplosion"); s.balloonBouncingSnd = Clip("balloonBouncing");
		s.timesUpSnd = Clip("timesUp"); s.clickKickSnd = Clip("clickKick", .2f); s.tackledSnd = Clip("tackled");
		// Array slots get numbered sets, e.g. comboClip holds combo1 to combo8.
		s.happyAnimClip = Clips("happy", 6); s.sadAnimClip = Clips("sad", 3); s.comboClip = Clips("combo", 8);
		s.crowdBallOut = Clips("crowdBallOut", 2); s.crowdCombo = Clips("crowdCombo", 3); s.crowdExult = Clips("crowdExult", 2);
		s.crowdNoPoints = Clips("crowdNoPoints", 2); s.kickBall = Clips("kickBall", 4);
		// The remaining managers go on the same GameManagers object with default settings.
		game.AddComponent<LocalizationsManager>();
		game.AddComponent<LocalizationUtils>();
		game.AddComponent<MiniclipAPIManager>();
		game.AddComponent<NorronorAPIManager>();
		game.AddComponent<CheatsManager>();
		// What Host.Prefab returns is the object cached and handed to every ManagersAdder.
		return managersPrefab = Host.Prefab(managers);
	}

	/// <summary>
	/// prefab is passed by ref, so the caller's static field doubles as the cache: the first call
	/// builds the flyer and stores it there, and later calls return it and ignore the other
	/// arguments. Each field becomes a text field under an animation child, e.g. FlyerSmall gets
	/// animation/textField.
	/// </summary>
	static GameObject Flyer(ref GameObject prefab, string name, bool small, params string[] fields)
	{
		if (prefab != null) return prefab;
		// Only the small flyer is tagged, as Flyer_SMALL; the others keep their default tag.
		GameObject root = Go(name, null, tag: small ? "Flyer_SMALL" : null);
		GameObject anim = Go("animation", root);
		foreach (string field in fields) Text(field, anim);
		return prefab = Host.Prefab(root);
	}

	// The scene's Root: the level root and the adder of the Managers prefab.
	static GameObject Root()
	{
		// Calling Managers() here is what builds the shared prefab on the first scene load.
		GameObject root = Go("Root", null);
		root.AddComponent<LevelRoot>();
		root.AddComponent<ManagersAdder>().managersSrc = Managers();
		return root;
	}

	// ---------------------------------------------------------------- startup
	static void BuildStartup()
	{
		// The start-page controller lives on the camera and is given every other object it drives;
		// each animated object carries its own Animation component.
		GameObject root = Root();
		GameObject cam = Go("StartPageCamera", root, 10, 3, 0);
		cam.AddComponent<Animation>();
		StartPageController controller = cam.AddComponent<StartPageController>();
		controller.fakeBall = Go("fakeBall", root);
		controller.fakeBall.AddComponent<Animation>();
		controller.puffEffect = Go("puff", root).AddComponent<ParticleSystem>();
		controller.logoAnim = Go("logo", root);
		controller.logoAnim.AddComponent<Animation>();

		controller.player1 = Go("kicker", root, 2, 0, 0);
		controller.player1.AddComponent<Animation>();
		// Kicker and runner both point at the shared object from Effect().
		controller.player1.AddComponent<KickerAnim>().fxTackledDustEffect = Effect();

		controller.player2 = Go("runner", root, 4, 0, 4);
		controller.player2.AddComponent<Animation>();
		HordeAnim runner = controller.player2.AddComponent<HordeAnim>();
		// The runner is handed the logo object, the same one the controller animates.
		runner.logo = controller.logoAnim;
		runner.fxDustEffect = Effect();
		// ballAnimated is a child of the runner, so it moves with it.
		runner.ballAnimated = Go("ballAnimated", controller.player2);
	}

	// ---------------------------------------------------------------- ui
	static void BuildUI()
	{
		// The UI root holds the manager; pages, popups, nav bars, fader and flyer manager are all
		// its direct children. Pages and popups are built inactive.
		GameObject ui = Go("UI", null);
		UIManager2 manager = ui.AddComponent<UIManager2>();
		Go("UICameraUnity", ui, 0, 10, 0);

		// Pages
		GameObject start = Page(ui, "StartPage", "OnEnterStartPage", "OnExitStartPage");
		start.AddComponent<Animation>();
		StartPage sp = start.AddComponent<StartPage>();
		// Each mode button calls its handler on the page object itself, where StartPage is
		// attached.
		sp.ButtonCollege = Btn("ButtonCollege", start, start, "OnCollegeButtonClick");
		sp.ButtonPro = Btn("ButtonPro", start, start, "OnProButtonClick");
		sp.ButtonTimeAttack = Btn("ButtonTimeAttack", start, start, "OnTimeAttackButtonClick");
		sp.ButtonSurvival = Btn("ButtonSurvival", start, start, "OnSurvivalButtonClick");
		sp.ButtonMoregames = Btn("ButtonMoregames", start, start, "OnMoreGamesButtonClick");
		// The three locked modes each get an invisible button, plus a lock marker at local x = -2,
		// 0 and 2, y = 1.
		sp.ButtonProInvisible = Lock(start, "ButtonProInvisible", "OnProOver");
		sp.ButtonTimeAttackInvisible = Lock(start, "ButtonTimeAttackInvisible", "OnTimeAttackOver");
		sp.ButtonSurvivalInvisible = Lock(start, "ButtonSurvivalInvisible", "OnSurvivalOver");
		sp.LockPro = Go("LockPro", start, -2, 1, 0);
		sp.LockTimeAttack = Go("LockTimeAttack", start, 0, 1, 0);
		sp.LockSurvival = Go("LockSurvival", start, 2, 1, 0);
		sp.LockTooltip = Go("LockTooltip", start);
		// The lock hint text sits three levels down, LockTooltip/frame/inner/LockText, offset by
		// frame's (0, 0.5) and inner's (0.5, 0).
		sp.LockText = Text("LockText", Go("inner", Go("frame", sp.LockTooltip, 0, .5f, 0), .5f, 0, 0));

		GameObject loading = Page(ui, "LoadingPage", "OnEnterLoadingPage", "OnExitLoadingPage");
		// Tagged Modal_UI; it is the only page given a tag here.
		loading.tag = "Modal_UI";
		LoadingPage lp = loading.AddComponent<LoadingPage>();
		lp.LoadingTextNum = Text("LoadingTextNum", loading);
		lp.TextField_Loading = Text("TextLoading", loading).gameObject;
		// The five help texts are bound by position: aim, kick, target, power, wind.
		HelpTexts(loading, out lp.TextField_AimWith, out lp.TextField_KickWith, out lp.TextField_TryToHit, out lp.TextField_PressAndHold, out lp.TextField_MindTheWind);

		// BlankPage has no handlers and no page script.
		Page(ui, "BlankPage", null, null);

		GameObject hud = Page(ui, "GameHUD", "OnEnter", "OnExit");
		GameHUD h = hud.AddComponent<GameHUD>();
		// The balls left: placeholder icons shown as text on the text screen.
		h.ball1 = Go("ball1", hud, 0, 3); h.ball2 = Go("ball2", hud, 0, 2); h.ball3 = Go("ball3", hud, 0, 1);
		// On the text screen a full set reads as text ball1: O, text ball2: O, text ball3: O.
		foreach (GameObject icon in new[] { h.ball1, h.ball2, h.ball3 }) icon.AddComponent<UITextField>().text = "O";
		h.ballFailedCross = Go("ballFailedCross", hud);
		h.distanceBg = Go("distanceBg", hud); h.tfDistance = Text("Distance", hud).gameObject;
		h.targetScoreBg = Go("targetScoreBg", hud);
		h.tfTargetScoreLabel = Text("TargetScoreLabel", hud).gameObject; h.tfTargetScore = Text("TargetScore", hud).gameObject;
		h.tfScoreLabel = Text("ScoreLabel", hud).gameObject; h.tfScore = Text("Score", hud).gameObject;
		h.timeBg = Go("timeBg", hud); h.tfTimeLabel = Text("TimeLabel", hud).gameObject; h.tfTime = Text("Time", hud).gameObject;
		h.tfSessionLabel = Text("SessionLabel", hud).gameObject; h.tfSession = Text("Session", hud).gameObject;
		h.tfComboLabel = Text("ComboLabel", hud).gameObject; h.tfCombo = Text("Combo", hud).gameObject;
		h.tfWindLabel = Text("WindLabel", hud).gameObject; h.tfWindValue = Text("Wind", hud).gameObject;
		h.windArrow = Go("windArrow", hud);
		h.tfFailsLabel = Text("FailsLabel", hud).gameObject; h.failsBg = Go("failsBg", hud);
		h.tfPowerLabel = Text("PowerLabel", hud).gameObject;
		// powerArrowPrev alone starts offset, at local x = 1.
		h.power = Go("power", hud); h.powerArrow = Go("powerArrow", hud); h.powerArrowPrev = Go("powerArrowPrev", hud, 1);

		GameObject reward = Page(ui, "RewardPage", "OnEnterRewardPage", "OnExitRewardPage");
		reward.AddComponent<Animation>();
		RewardsPage r = reward.AddComponent<RewardsPage>();
		r.targetScoreBg = Go("targetScoreBg", reward);
		r.tfTargetScoreLabel = Text("TargetScoreLabel", reward).gameObject; r.tfTargetScore = Text("TargetScore", reward).gameObject;
		r.tfGameModeLabel = Text("GameMode", reward).gameObject;
		r.tfCurrentScoreLabel = Text("CurrentScoreLabel", reward).gameObject; r.tfCurrentScore = Text("CurrentScore", reward).gameObject;
		r.tfBallsSavedLabel = Text("BallsSavedLabel", reward).gameObject; r.tfBallsSavedScore = Text("BallsSavedScore", reward).gameObject;
		r.ball1 = Go("ball1", reward); r.ball2 = Go("ball2", reward); r.ball3 = Go("ball3", reward);
		r.tfTotalScoreLabel = Text("TotalScoreLabel", reward).gameObject; r.tfTotalScore = Text("TotalScore", reward).gameObject;
		r.tfModeFail = Text("ModeFail", reward);
		r.newRecord = Text("NewRecord", reward).gameObject;
		// NewRecord is the only reward text given content here; Screen skips empty fields, so it
		// is listed whenever its object is active.
		r.newRecord.GetComponent<UITextField>().text = "NEW RECORD!";
		r.btContinue = Btn("ButtonContinue", reward, reward, "OnContinueButtonClick").gameObject;

		GameObject help = Page(ui, "HelpPage", "OnEnterHelpPage", null);
		HelpPage hp = help.AddComponent<HelpPage>();
		// Binding is by position, so tfPowerDescr receives TextKick and tfSpaceBarDescr receives
		// TextPower.
		HelpTexts(help, out hp.tfAimWithDescr, out hp.tfPowerDescr, out hp.tfHitTheTargetDescr, out hp.tfSpaceBarDescr, out hp.tfMindTheWindDescr);
		// Stored in btContinue but named ButtonBack, the name the click command uses.
		hp.btContinue = Btn("ButtonBack", help, help, "OnBackHelpClick").gameObject;

		// Popups
		GameObject reminder = Popup(ui, "PopupReminder");
		reminder.AddComponent<PopupReminder>().TextField_Remind = Text("TextRemind", reminder).gameObject;

		GameObject pause = Popup(ui, "PopupPause");
		pause.AddComponent<PopupPause>().TextField_Pause = Text("TextPause", pause).gameObject;
		// ButtonResume is not stored on PopupPause; its click reaches the popup only through the
		// signal.
		Btn("ButtonResume", pause, pause, "OnResumeClick");

		// Two popups of the same make-up; only the play button's name differs, so click can
		// address each one.
		foreach (string name in new[] { "PopupTutorial", "PopupTutorialSmall" })
		{
			GameObject tutorial = Popup(ui, name);
			PopupTutorial t = tutorial.AddComponent<PopupTutorial>();
			HelpTexts(tutorial, out t.TextField_AimWith, out t.TextField_KickWith, out t.TextField_TryToHit, out t.TextField_PressAndHold, out t.TextField_MindTheWind);
			Btn(name == "PopupTutorial" ? "ButtonTutorialPlay" : "ButtonTutorialSmallPlay", tutorial, tutorial, "OnPlayButtonClick");
		}

		GameObject exit = Popup(ui, "PopupExit");
		exit.AddComponent<PopupExit>().TextField_Quit = Text("TextQuit", exit).gameObject;
		Btn("ButtonConfirm", exit, exit, "OnConfirmButtonClick");
		Btn("ButtonCancel", exit, exit, "OnCancelButtonClick");

		GameObject scores = Popup(ui, "PopupHighscores");
		PopupHighscores hs = scores.AddComponent<PopupHighscores>();
		// The highscores buttons are the only ones on input layer 1; every other button keeps
		// layer 0.
		hs.ButtonCollege = Btn("HighscoresCollege", scores, scores, "OnCollegeClick", 1);
		hs.ButtonPro = Btn("HighscoresPro", scores, scores, "OnProClick", 1);
		hs.ButtonSurvival = Btn("HighscoresSurvival", scores, scores, "OnSurvivalClick", 1);
		hs.ButtonTimeAttack = Btn("HighscoresTimeAttack", scores, scores, "OnTimeAttackClick", 1);
		hs.ButtonBack = Btn("HighscoresBack", scores, scores, "OnBackClick", 1);
		hs.TextFieldHighscores = Text("TextHighscores", scores);

		GameObject unlocked = Popup(ui, "PopupUnlocked");
		unlocked.AddComponent<PopupUnlock>().TextFieldUnlocked = Text("TextUnlocked", unlocked);

		// Nav bars: every push and pop of a popup reaches both.
		NavBar startBar = NavBar(ui, "NavBarStartPage", false);
		NavBar gameBar = NavBar(ui, "NavBarInGame", true);
		// The signal is created with the start bar as its target, then the in-game bar is added as
		// a second target of the same signal.
		manager.onPopupChanged = Sig<UIPopup>(startBar.gameObject, "OnShowOrRemovePopup");
		manager.onPopupChanged.AddTarget(gameBar.gameObject, "OnShowOrRemovePopup");

		GameObject faderGo = Go("Fader", ui);
		Fader fader = faderGo.AddComponent<Fader>();
		// The sprite renderer sits on a separate child, Fader/FadeSprite, which the Fader holds as
		// fadeGo.
		fader.fadeGo = Go("FadeSprite", faderGo);
		fader.fadeGo.AddComponent<SpriteRenderer>();

		FloatingObjectsManager flyers = Go("FloatingObjectsManager", ui).AddComponent<FloatingObjectsManager>();
		// Fields differ per flyer: the big one has number and stroke fields, the text flyer a
		// stroke, the small one only textField.
		flyers.FlyerPrefabBig = Flyer(ref flyerBig, "FlyerBig", false, "textField", "textFieldNumber", "textFieldStroke");
		flyers.FlyerPrefabText = Flyer(ref flyerText, "FlyerText", false, "textField", "textFieldStroke");
		flyers.FlyerPrefabSmall = Flyer(ref flyerSmall, "FlyerSmall", true, "textField");
	}

	/// <summary>
	/// Every page gets a UIPage whose enter and exit signals call the named handlers on the page
	/// object itself; a null name leaves that signal unset, as for BlankPage and HelpPage's exit.
	/// </summary>
	static GameObject Page(GameObject ui, string name, string enter, string exit)
	{
		GameObject go = Go(name, ui);
		UIPage page = go.AddComponent<UIPage>();
		if (enter != null) page.onEnter = Sig<UIPage>(go, enter);
		if (exit != null) page.onExit = Sig<UIPage>(go, exit);
		// Deactivated only after its components are added, so every page starts hidden.
		go.SetActive(false);
		return go;
	}

	static GameObject Popup(GameObject ui, string name)
	{
		GameObject go = Go(name, ui);
		go.AddComponent<UIPopup>();
		// Popups start inactive like pages but get no enter or exit handlers here.
		go.SetActive(false);
		return go;
	}

	// An invisible button over a locked mode: hovering shows the unlock hint.
	static Button Lock(GameObject page, string name, string over)
	{
		// No click handler: only onOver and onOut are wired, both to the page, and leaving any
		// lock button calls OnButtonOutHideTooltip.
		Button button = Btn(name, page, page, null);
		button.onOver = Sig<Button>(page, over);
		button.onOut = Sig<Button>(page, "OnButtonOutHideTooltip");
		return button;
	}

	static void HelpTexts(GameObject parent, out GameObject aim, out GameObject kick, out GameObject target, out GameObject power, out GameObject wind)
	{
		// Names are fixed, so every page or popup calling this gets children TextAim, TextKick,
		// TextTarget, TextPower and TextWind.
		aim = Text("TextAim", parent).gameObject;
		kick = Text("TextKick", parent).gameObject;
		target = Text("TextTarget", parent).gameObject;
		power = Text("TextPower", parent).gameObject;
		wind = Text("TextWind", parent).gameObject;
	}

	static NavBar NavBar(GameObject ui, string name, bool inGame)
	{
		GameObject go = Go(name, ui);
		NavBar bar = go.AddComponent<NavBar>();
		// Help and the two sound buttons exist on both bars under the same names; the Mouse lookup
		// takes the first active match, so with both bars active a click on ButtonHelp reaches
		// whichever comes first in Host.Objects.
		bar.HelpButton = Btn("ButtonHelp", go, go, "OnHelpClick");
		bar.SoundOnButton = Btn("ButtonSoundOn", go, go, "OnSoundOnClick");
		bar.SoundOffButton = Btn("ButtonSoundOff", go, go, "OnSoundOffClick");
		// Only the in-game bar gets play, pause, menu and exit; only the start-page bar gets
		// highscores.
		if (inGame)
		{
			bar.PlayButton = Btn("ButtonPlay", go, go, "OnPlayClick");
			bar.PauseButton = Btn("ButtonPause", go, go, "OnPauseClick");
			bar.MenuButton = Btn("ButtonMenu", go, go, "OnMenuClick");
			bar.ExitButton = Btn("ButtonExit", go, go, "OnExitClick");
		}
		else
		{
			bar.HighscoresButton = Btn("ButtonHighscores", go, go, "OnHighScoreClick");
		}
		return bar;
	}

	// ---------------------------------------------------------------- levels
	// The door line is x = 0 in the Root; the kicker stands at positive x and kicks towards -x. The
	// Root stands at x = -50, so that the world origin, where the game parks the bonuses a stage
	// does not use, lies behind the kicker and out of play.
	static void BuildLevel()
	{
		GameObject root = Root();
		// The Root is moved before any level object is added, so everything below is placed
		// relative to x = -50.
		root.transform.position = new Vector3(-50, 0, 0);
		root.AddComponent<FKInputs>();

		GameObject cam = Go("Camera", root, 30, 3, 0, "MainCamera");
		cam.AddComponent<Animation>();
		FiniteStateMachine fsm = cam.AddComponent<FiniteStateMachine>();
		fsm.stateNames = new[] { "IdleCamera", "WaitCamera", "FollowCamera", "EndShotCamera", "HappyCamera", "SlideshowCamera",
			"FreezeCamera", "HalfTimeCamera", "PrepareCamera", "TackledCamera", "FinishTackledCamera" };
		fsm.startState = (int)FKCameraManager.CamStates.freeze;
		cam.AddComponent<CameraInterpolator>();
		CameraStates cs = cam.AddComponent<CameraStates>();
		cs.IdleSourceOffset = new Vector3(0, 2, -5); cs.IdleTargetOffset = new Vector3(0, 2, 10);
		cs.FollowSourceOffset = new Vector3(0, 2, -5); cs.FollowTargetOffset = new Vector3(0, 2, 10);
		cs.happySourceOffset = new Vector3(0, 2, 6); cs.happyTargetOffset = new Vector3(0, 1, 0);
		cs.halfTimeSourceOffset = new Vector3(0, 3, 7); cs.prepareSourceOffset = new Vector3(-3, 2, 4);
		cs.prepareTargetOffset = new Vector3(0, 1, 0); cs.tackledSourceOffset = new Vector3(4, 3, 0);
		cs.tackledTargetOffset = new Vector3(0, 0, 0); cs.tackledSourceOffsetTo = new Vector3(6, 5, 0);
		cs.finishTackledSourceOffset = new Vector3(5, 4, 0);
		cam.AddComponent<FKCameraManager>();

		// Kicker spots for each distance group, three across the field each.
		GameObject spots = Go("KickerPositions", root);
		FKLevelsManager levels = Go("LevelsManager", root, tag: "LevelsManager").AddComponent<FKLevelsManager>();
		levels.gameObject.AddComponent<TexShiftManager>();
		// Four distance groups at x = 15, 22, 30 and 38, e.g. VeryClose1 to VeryClose3 at x = 15.
		levels.veryClosePositions = Spots(spots, "VeryClose", 15);
		levels.closePositions = Spots(spots, "Close", 22);
		levels.midPositions = Spots(spots, "Mid", 30);
		levels.farPositions = Spots(spots, "Far", 38);

		// The ball starts at x = 22, the same x as the Players group, and 0.17 above the ground,
		// the height the fake ball also uses.
		GameObject ball = Go("Ball", root, 22, .17f, 0, "Ball");
		FKBall fkBall = ball.AddComponent<FKBall>();
		// All four ball effects share the one object from Effect().
		fkBall.fxFireEffect = fkBall.fxPerfectExplosion = fkBall.fxBackExplosion = fkBall.fxGoodExplosion = Effect();
		fkBall.kickFiredSnd = Clip("kickFiredLoop");
		Rigidbody body = ball.AddComponent<Rigidbody>();
		// BallMass is read when the level is built, so changing it affects only levels built
		// afterwards.
		body.mass = BallMass;
		// FreezeAll locks every position and rotation axis of the body at the start.
		body.constraints = RigidbodyConstraints.FreezeAll;
		ball.AddComponent<SphereCollider>().radius = .16f;
		ball.AddComponent<TrailRenderer>();
		ball.AddComponent<ConstantForce>();
		ball.AddComponent<MeshRenderer>().material = new Material();

		// The goal: the target area is 7 wide (z) and 6 high above the crossbar at y = 3.
		Go("Door", root, 0, 3, 0, "Door");
		// Height 6 and width 7 centred at y = 6 make the trigger cover y 3 to 9 and z -3.5 to 3.5.
		GameObject backDoor = Go("backgroundDoor", root, 0, 6, 0, "backgroundDoor");
		BoxCollider doorBox = backDoor.AddComponent<BoxCollider>();
		doorBox.size = new Vector3(.2f, 6, 7);
		doorBox.isTrigger = true;
		// Poles at z = ±3.6 with depth 0.2 span 3.5 to 3.7 on each side, just outside the 7-wide
		// area; each is 20 high, centred at y = 0.
		foreach (float z in new[] { -3.6f, 3.6f })
			Go(z < 0 ? "LeftPole" : "RightPole", root, 0, 0, z).AddComponent<BoxCollider>().size = new Vector3(.3f, 20, .2f);

		GameObject bonuses = Go("BonusManager", root, tag: "BonusManager");
		bonuses.AddComponent<FKBonusManager>();
		Bonus(bonuses, "BonusTime", FKBonusManager.BonusTypes.TIME);
		Bonus(bonuses, "BonusExtraBall", FKBonusManager.BonusTypes.EXTRA_BALL);
		Bonus(bonuses, "BonusCurrency", FKBonusManager.BonusTypes.CURRENCY);

		// Square targets of side 5, 4 and 3, and the background plane, which takes the full 6 by 7
		// area.
		Target(root, "TargetQuart", StageInfo.TargetShapeType.QUART, 5);
		Target(root, "TargetHalf", StageInfo.TargetShapeType.HALF, 4);
		Target(root, "TargetFull", StageInfo.TargetShapeType.FULL, 3);
		Target(root, "BackTargetPlane", StageInfo.TargetShapeType.BACKGROUND, 0);

		// Players: the kicker, and the holder whose second child is the body others aim at.
		GameObject players = Go("Players", root, 22, 0, 0, "Players");
		PlayersManager pm = players.AddComponent<PlayersManager>();
		// The kicker sits at local (1, 0, -0.5) and the holder at (-0.5, 0, 0.3) in the Players
		// group at x = 22.
		pm.kicker = Go("Kicker", players, 1, 0, -.5f);
		pm.kicker.AddComponent<Animation>();
		KickerAnim kicker = pm.kicker.AddComponent<KickerAnim>();
		kicker.fxTackledDustEffect = Effect();
		pm.holder = Go("Holder", players, -.5f, 0, .3f);
		pm.holder.AddComponent<Animation>();
		HolderAnim holder = pm.holder.AddComponent<HolderAnim>();
		holder.helmetOnHead = Go("helmetOnHead", pm.holder, 0, 1.8f, 0);
		// Created after helmetOnHead, so it is the holder's second child; it gets no component and
		// is not stored.
		Go("body", pm.holder, 0, 1, 0);
		holder.helmetAnimated = Go("helmetAnimated", pm.holder, 0, 1.8f, 0);
		// Both holder effects share the one Effect() object.
		holder.fxBallReadyEffect = holder.fxBallHitEffect = Effect();
		pm.fakeBall = Go("fakeBall", players, -.5f, .17f, 0);
		pm.fakeBall.AddComponent<MeshRenderer>();

		// The horde waits around the players and runs at the holder.
		GameObject horde = Go("Horde", root);
		horde.AddComponent<HordeController>();
		// Rows are (x, z): Runner1 at (10, 0, 20), Runner2 at (10, 0, -20), Runner3 at (5, 0, 25),
		// Runner4 at (5, 0, -25); GetLength(0) gives the row count, 4.
		float[,] runners = { { 10, 20 }, { 10, -20 }, { 5, 25 }, { 5, -25 } };
		for (int i = 0; i < runners.GetLength(0); i++)
		{
			GameObject runnerGo = Go("Runner" + (i + 1), horde, runners[i, 0], 0, runners[i, 1]);
			runnerGo.AddComponent<Animation>();
			HordeAnim runner = runnerGo.AddComponent<HordeAnim>();
			runner.fxDustEffect = Effect();
			runner.ballAnimated = Go("ballAnimated", runnerGo);
			runner.hordeRunClip = Clip("hordeRun", 3);
		}

		// Balloon obstacle: a player hanging from a balloon; the start spots are indexed from 1, each
		// stage's spot puts the risen balloon in the path of a kick at that stage's target.
		GameObject balloons = Go("Balloons", root);
		balloons.AddComponent<BalloonController>();
		GameObject obstacle = Go("BalloonPlayer", balloons, 0, 0, 0, "balloonPlayer");
		// The hanging player and the balloon each go on their own named layer.
		obstacle.layer = LayerMask.NameToLayer("balloonPlayer");
		obstacle.AddComponent<Animation>();
		BoxCollider hanging = obstacle.AddComponent<BoxCollider>();
		// Centre -0.8 with height 1.6 puts the box between local y -1.6 and 0, below the object's
		// origin.
		hanging.size = new Vector3(.6f, 1.6f, .6f);
		hanging.center = new Vector3(0, -.8f, 0);
		BalloonAnim balloonAnim = obstacle.AddComponent<BalloonAnim>();
		balloonAnim.ballAnimated = Go("ballAnimated", obstacle);
		balloonAnim.fxTornadoEffect = Effect();
		// The balloon is a child of the Root, not of the obstacle or of Balloons.
		balloonAnim.balloon = Go("baloon", root);
		balloonAnim.balloon.layer = LayerMask.NameToLayer("balloon");
		balloonAnim.balloon.AddComponent<SphereCollider>().radius = .9f;
		GameObject starts = Go("BalloonStartPositions", balloons, tag: "balloonStartPositions");
		// Six children, Start0 to Start5, under the tagged parent; Start0 and Start1 share (10, 0,
		// 0).
		Go("Start0", starts, 10, 0, 0); Go("Start1", starts, 10, 0, 0); Go("Start2", starts, 14, 0, 2); Go("Start3", starts, 9, 0, -1.3f);
		Go("Start4", starts, 21.5f, 0, -1); Go("Start5", starts, 12.2f, 0, 4.5f);

		Go("Referee", root, 4, 0, 8).AddComponent<Animation>().gameObject.AddComponent<RefereeAnim>();
		Go("Flag", root, 0, 12, 5).AddComponent<Animation>().gameObject.AddComponent<FlagAnim>();
		GameObject fireworks = Go("Fireworks", root, -5, 10, 0);
		// Sets the length of the Animation's state named fireworks to 2.
		fireworks.AddComponent<Animation>()["fireworks"].length = 2;
		fireworks.AddComponent<AnimEvents>();
		// Four flashes at z = -15, -5, 5 and 15; the first two get the FxStadiumFlashInView tag,
		// the rest FxStadiumFlash.
		for (int i = 0; i < 4; i++)
			Go("Flash" + i, root, -20, 15, i * 10 - 15, i < 2 ? "FxStadiumFlashInView" : "FxStadiumFlash").AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// Public and mutable, unlike the other statics here, so it can be set before a level loads.
	/// </summary>
	public static float BallMass = 5.5f;

	static Transform[] Spots(GameObject parent, string name, float distance)
	{
		Transform[] spots = new Transform[3];
		// (i - 1) * 5 gives z = -5, 0 and 5 for i = 0, 1, 2; the names are numbered from 1.
		for (int i = 0; i < 3; i++) spots[i] = Go(name + (i + 1), parent, distance, 0, (i - 1) * 5).transform;
		return spots;
	}

	static void Bonus(GameObject parent, string name, FKBonusManager.BonusTypes type)
	{
		GameObject go = Go(name, parent);
		// Bonuses share the Targets layer with the targets; each has a 0.6 sphere and an empty
		// model child stored as gfxMdl.
		go.layer = LayerMask.NameToLayer("Targets");
		go.AddComponent<SphereCollider>().radius = .6f;
		FKBonus bonus = go.AddComponent<FKBonus>();
		bonus.bonusType = type;
		bonus.gfxMdl = Go("model", go);
	}

	// A target in the goal: its box on the Targets layer, and pieces named *_N (good and perfect).
	static void Target(GameObject root, string name, StageInfo.TargetShapeType type, float size)
	{
		// Each target starts at local y = -50, below the ground.
		GameObject go = Go(name, root, 0, -50, 0);
		go.layer = LayerMask.NameToLayer("Targets");
		BoxCollider box = go.AddComponent<BoxCollider>();
		// size > 0 gives a square face, e.g. 5 gives a 0.2 by 5 by 5 box; size 0 gives the full 6
		// by 7 face.
		box.size = size > 0 ? new Vector3(.2f, size, size) : new Vector3(.2f, 6, 7);
		// Centre y = 3 moves the background box to span local y 0 to 6 instead of -3 to 3.
		if (size == 0) box.center = new Vector3(0, 3, 0);
		go.AddComponent<MeshRenderer>().material = new Material();
		FKTarget target = go.AddComponent<FKTarget>();
		target.targetType = type;
		target.pieces = Go("pieces", go);
		// Four pieces, two good and two perfect, numbered 1 to 4 across both kinds.
		Piece("good_1", target.pieces, 0, .5f, .5f);
		Piece("good_2", target.pieces, 0, -.5f, -.5f);
		Piece("perfect_3", target.pieces, 0, .2f, -.2f);
		Piece("perfect_4", target.pieces, 0, -.2f, .2f);
	}
}
