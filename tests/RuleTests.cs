/*
 * Checks the rules beneath play. Every mode's stages in stages.xml must load into FKLevelsManager
 * field by field, also under a comma-decimal culture. The XML loader must reject bad input. Other
 * tests cover the test keys' scoring, the intrusive list, the order of camera state machine
 * messages, and the popup stack pausing the clock. The last test covers how localization treats
 * unknown keys. Most tests build their own Game; the stage tests first choose College so that a
 * level with a LevelsManager is loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALTETEC.Core;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>A node for IntrusiveList: the lists hold MonoBehaviours.</summary>
	public class ListNode : IntrusiveListNode<ListNode> { }

	/// <summary>Records the camera state machine's messages for the idle, wait and follow states.</summary>
	public class CameraStateLog : MonoBehaviour
	{
		/// <summary>
		/// Messages in the order they arrive; the float argument of each handler is ignored.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		/// <summary>
		/// These handlers are reached by message name, so each must match the state name followed
		/// by Enter, Exec or Exit.
		/// </summary>
		void OnIdleCameraEnter(float t) { Calls.Add("Idle Enter"); }
		void OnIdleCameraExec(float t) { Calls.Add("Idle Exec"); }
		void OnIdleCameraExit(float t) { Calls.Add("Idle Exit"); }
		void OnWaitCameraEnter(float t) { Calls.Add("Wait Enter"); }
		void OnWaitCameraExec(float t) { Calls.Add("Wait Exec"); }
		void OnWaitCameraExit(float t) { Calls.Add("Wait Exit"); }
		void OnFollowCameraEnter(float t) { Calls.Add("Follow Enter"); }
		void OnFollowCameraExec(float t) { Calls.Add("Follow Exec"); }
		void OnFollowCameraExit(float t) { Calls.Add("Follow Exit"); }
	}

	static FKLevelsManager Levels
	{
		// Looked up by tag on each access, so it works only once a level containing the
		// LevelsManager is loaded.
		get { return GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>(); }
	}

	/// <summary>
	/// Re-read from disk on every access.
	/// </summary>
	static string StagesXml { get { return File.ReadAllText(CoreUtils.GetFullPath("stages.xml", false)); } }

	[Fact]
	public void EachModesStagesAreLoadedAsInTheXml()
	{
		using (Game game = new Game())
		{
			// The level is loaded; the stages are shuffled only once play starts.
			game.Choose("ButtonCollege");
			FKLevelsManager levels = Levels;
			// Indexed by the int value of PlayerStartPositionType, so the order very close, close,
			// mid, far must follow that enum.
			Transform[][] spots = { levels.veryClosePositions, levels.closePositions, levels.midPositions, levels.farPositions };
			var modes = new Dictionary<string, FKGameManager.GameTypes> {
				{ "EASY", FKGameManager.GameTypes.EASY }, { "MEDIUM", FKGameManager.GameTypes.MEDIUM },
				{ "TIME ATTACK", FKGameManager.GameTypes.TIME_ATTACK }, { "SURVIVAL", FKGameManager.GameTypes.SURVIVAL } };
			XElement root = XDocument.Parse(StagesXml).Root;
			// Sorting both sides compares the XML's mode ids with the map's keys as sets.
			Assert.Equal(modes.Keys.OrderBy(k => k), root.Elements("GameType").Select(m => (string)m.Attribute("id")).OrderBy(k => k));
			foreach (XElement mode in root.Elements("GameType"))
			{
				FKGameManager.GameTypes type = modes[(string)mode.Attribute("id")];
				List<XElement> stages = mode.Elements("Stage").ToList();
				Assert.Equal(stages.Count, levels.GetMaxLevel(type));
				for (int i = 0; i < stages.Count; i++)
				{
					// LoadStage takes 1-based stage numbers, so XML element i is stage i + 1.
					levels.LoadStage(type, i + 1);
					StageInfo s = levels.GetStageInfo();
					Func<string, string> v = name => stages[i].Element(name).Value.Trim();
					// Invariant culture matches the dot-written decimals in the file.
					Func<string, float> f = name => float.Parse(v(name), CultureInfo.InvariantCulture);
					// TargetPosition is written "x,y"; it is split on the comma before each part
					// is parsed.
					string[] target = v("TargetPosition").Split(',');
					string where = type + " stage " + (i + 1);
					Assert.True(v("PlayerStartPositionType") == s.PlayerStartPositionType.ToString(), where);
					Assert.True(f("PlayerStartSubPositionType") == s.PlayerStartSubPositionType, where);
					Assert.True(v("TargetType") == s.TargetType.ToString(), where);
					Assert.True(float.Parse(target[0], CultureInfo.InvariantCulture) == s.TargetPosition.x, where);
					Assert.True(float.Parse(target[1], CultureInfo.InvariantCulture) == s.TargetPosition.y, where);
					Assert.True(f("StartShootAngle") == s.StartShootAngle, where);
					Assert.True(f("WindSpeed") == s.WindSpeed && f("WindDirection") == s.WindDirection, where);
					Assert.True(v("BonusType") == s.BonusType.ToString(), where);
					Assert.True(f("BalloonObstaclePositionType") == s.BalloonObstaclePositionType, where);
					Assert.True(f("BalloonHeight") == s.BalloonHeight && f("BalloonMovementSpeed") == s.BalloonMovementSpeed, where);
					// The XML field BalloonMovementType is checked against the loaded
					// BallonAnimation.
					Assert.True(v("BalloonMovementType") == s.BallonAnimation.ToString(), where);
					Assert.True(f("HordeTimeToReach") == s.HordeTimeToReach, where);
					// Sub positions are 1-based: sub position 2 takes the second spot of its row,
					// index 1.
					Vector3 spot = spots[(int)s.PlayerStartPositionType][s.PlayerStartSubPositionType - 1].position;
					// Only x and z come from the spot; the player always stands at y 0.
					Assert.True(spot.x == s.PlayerPosition.x && spot.z == s.PlayerPosition.z && s.PlayerPosition.y == 0, where);
				}
			}
		}
	}

	// The stage data writes decimals with a dot, whatever the player's locale.
	[Fact]
	public void StagesAreLoadedAlikeWhereTheDecimalSeparatorIsAComma()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		// In de-DE the comma is the decimal separator and the dot a group separator, so a
		// culture-dependent parse would read "1.5" as 15.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// The culture is restored in finally so the tests that follow keep their own culture.
		try { EachModesStagesAreLoadedAsInTheXml(); }
		finally { CultureInfo.CurrentCulture = before; }
	}

	[Fact]
	public void XmlLoaderFailsOnABadNumberAndOnAMissingElement()
	{
		using (Game game = new Game())
		{
			game.Choose("ButtonCollege");
			string xml = StagesXml;
			int stages = XDocument.Parse(xml).Descendants("Stage").Count();
			// The loader returns lists per mode; together they must hold one entry per Stage
			// element.
			Assert.Equal(stages, XMLLoader.LoadStageXML(Levels, xml).Values.Sum(list => list.Count));

			// Replaces only the first occurrence, and fails by name if the fragment is missing
			// from the file.
			Func<string, string, string> first = (find, replace) =>
			{
				int at = xml.IndexOf(find, StringComparison.Ordinal);
				Assert.True(at >= 0, find);
				return xml.Substring(0, at) + replace + xml.Substring(at + find.Length);
			};
			Assert.Throws<FormatException>(() => XMLLoader.LoadStageXML(Levels, first("<WindSpeed>0</WindSpeed>", "<WindSpeed>calm</WindSpeed>")));
			// 1.5 is rejected, so sub positions are parsed as integers.
			Assert.Throws<FormatException>(() => XMLLoader.LoadStageXML(Levels, first("<PlayerStartSubPositionType>2<", "<PlayerStartSubPositionType>1.5<")));
			// Removing BonusType fails with a NullReferenceException rather than a loader-specific
			// error.
			Assert.Throws<NullReferenceException>(() => XMLLoader.LoadStageXML(Levels, first("<BonusType>NONE</BonusType>", "")));
		}
	}

	[Fact]
	public void TestKeysScoreATargetHitAndLoseABall()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			// The test key registers its hit at once, without any wait.
			game.Run("press k");
			Assert.Equal(FKBall.HitTypes.target, game.Manager.Ball.HitType);
			// The test key's hit is a perfect one: 200 at combo 1.
			Assert.Equal(200, game.Manager.Score);
			Assert.Equal("200", KeyPlay.Field(game.Run("screen"), "Score"));
			game.Run("wait 80");
			game.Until(() => game.Aiming);
			// A hit moves on to shot 2 and raises the combo shown on the HUD to X2.
			Assert.Equal(2, game.Manager.CurrentSessionShot);
			Assert.Equal("X2", KeyPlay.Field(game.Run("screen"), "Combo"));

			game.Run("press h");
			// Losing one of the three balls leaves 2.
			Assert.Equal(2, game.Manager.GetBalls());
			Assert.Contains("textField: " + game.Localized("{flyer_out}") + " " + game.Localized("{flyer_lost}"), game.Run("screen"));
			game.Run("wait 80");
			game.Until(() => game.Aiming);
			// A lost ball repeats the shot, keeps the score and ends the combo.
			Assert.True(game.Manager.IsRepeatShot);
			Assert.Equal(2, game.Manager.CurrentSessionShot);
			Assert.Equal(200, game.Manager.Score);
			Assert.Equal("-", KeyPlay.Field(game.Run("screen"), "Combo"));
		}
	}

	[Fact]
	public void IntrusiveListAddsRemovesAndEnumeratesInOrder()
	{
		using (new Game())
		{
			// The nodes are components, so they need GameObjects, which the open Game allows to be
			// created.
			ListNode[] n = Enumerable.Range(0, 4).Select(i => new GameObject("node" + i).AddComponent<ListNode>()).ToArray();
			IntrusiveList<ListNode> list = new IntrusiveList<ListNode>();
			foreach (ListNode node in n) list.Add(node);
			// Enumeration follows the order of insertion.
			Assert.Equal(n, list.Select(x => x));
			Assert.Equal(4, list.Count);

			// Removing a middle node, then the head, then the tail leaves n[2] as both head and
			// tail.
			Assert.True(list.Remove(n[1]));
			Assert.True(list.Remove(n[0]));
			Assert.True(list.Remove(n[3]));
			Assert.Equal(new[] { n[2] }, list.Select(x => x));
			Assert.Same(n[2], list.Head);
			Assert.Same(n[2], list.Tail);
			// Removing a node that is no longer listed returns false and changes nothing.
			Assert.False(list.Remove(n[1]));
			Assert.DoesNotContain(n[1], list);
			Assert.Single(list);

			// A removed node can be added again; it goes to the tail.
			list.Add(n[1]);
			Assert.Equal(new[] { n[2], n[1] }, list.Select(x => x));
			Assert.True(list.Remove(n[2]));
			Assert.True(list.Remove(n[1]));
			Assert.Empty(list.Select(x => x));
			// An emptied list clears both ends and its count.
			Assert.True(list.Head == null && list.Tail == null && list.Count == 0);
		}
	}

	[Fact]
	public void CameraStateMachineExitsBeforeEnteringReentersAndExecsEachFrame()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
			// Added to the main camera, the log receives the same messages as the camera state
			// machine.
			CameraStateLog log = camera.AddComponent<CameraStateLog>();
			game.Run("wait 5");
			// While idle the current state gets one Exec per frame: 5 frames, 5 Idle Exec.
			Assert.Equal(Enumerable.Repeat("Idle Exec", 5), log.Calls);

			log.Calls.Clear();
			// Asking for the state already current still exits it and then enters it again.
			camera.SendMessage("OnIdleCamera");
			Assert.Equal(new[] { "Idle Exit", "Idle Enter" }, log.Calls);

			// A kick request enters wait; the kick passes through wait again into follow.
			log.Calls.Clear();
			// Holding space for 10 frames, then releasing it, makes the kick.
			game.Run("down space", "wait 10", "up space");
			game.Until(() => log.Calls.Contains("Follow Enter"), 200);
			game.Run("wait 3");
			Assert.Equal(new[] { "Idle Exit", "Wait Enter", "Wait Exit", "Wait Enter", "Wait Exit", "Follow Enter" },
				log.Calls.Where(c => !c.EndsWith("Exec")));
			// Starts at Idle because logging began in the idle state.
			string current = "Idle";
			foreach (string call in log.Calls)
			{
				// Each Exec must belong to the state most recently entered.
				if (call.EndsWith("Enter")) current = call.Split(' ')[0];
				else if (call.EndsWith("Exec")) Assert.Equal(current + " Exec", call);
			}
			Assert.EndsWith("Follow Exec", log.Calls.Last());
		}
	}

	[Fact]
	public void PopupStackBringsToFrontPopsClearsAndPausesTheClockWhileNotEmpty()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			TimeSource clock = TimeManager.Instance.MasterSource;
			// The pause popup goes on the stack first, and the exit popup goes on top of it.
			game.Run("press p", "click ButtonExit");
			Assert.Equal("PopupExit", game.UI.FrontPopup.name);
			// P with the pause popup under another brings it to the front; P again pops it.
			game.Run("press p");
			Assert.Equal("PopupPause", game.UI.FrontPopup.name);
			game.Run("press p");
			Assert.Equal("PopupExit", game.UI.FrontPopup.name);
			Assert.False(game.UI.IsPopupInStack("PopupPause"));
			float paused = clock.TotalTime;
			game.Run("wait 10");
			// The clock stays paused while any popup is stacked, not only the pause popup.
			Assert.True(clock.IsPaused && clock.TotalTime == paused && Time.timeScale == 0);

			game.Run("click ButtonCancel", "wait 10");
			Assert.Null(game.UI.FrontPopup);
			Assert.True(!clock.IsPaused && clock.TotalTime > paused && Time.timeScale == 1);

			// Three popups stack, with the tutorial in front of exit and pause.
			game.Run("click ButtonPause", "click ButtonExit", "click ButtonHelp");
			Assert.Equal("PopupTutorial", game.UI.FrontPopup.name);
			Assert.True(game.UI.IsPopupInStack("PopupPause") && game.UI.IsPopupInStack("PopupExit"));
			// ButtonPlay empties the whole stack, not just the front popup, and the clock resumes.
			game.Run("click ButtonPlay");
			Assert.Null(game.UI.FrontPopup);
			Assert.False(clock.IsPaused);
			Assert.Contains("no active button ButtonPlay", game.Run("click ButtonPlay"));
		}
	}

	[Fact]
	public void UnknownLocalizationKeysStayAsTheyAreAndScreensShowNoKeys()
	{
		using (Game game = new Game())
		{
			DALTETEC.UI.LocalizationsManager texts = game.Manager.LocalizationsManager;
			string known = texts.replaceText("{unlocked_pro}");
			Assert.NotEqual("{unlocked_pro}", known);
			// Unknown keys and empty braces pass through unchanged next to a translated key.
			Assert.Equal(known + " {no_such_key} {}", texts.replaceText("{unlocked_pro} {no_such_key} {}"));

			string screens = game.Run("over ButtonProInvisible", "screen", "click ButtonHelp", "screen", "click ButtonBack", "wait 60");
			KeyPlay.Start(game, "ButtonCollege");
			screens += game.Run("screen", "press p", "screen", "click ButtonExit", "screen");
			// No "{" on any page or popup visited means no key was left untranslated on them.
			Assert.True(!screens.Contains("{"), screens);

			DALTETEC.UI.UITextField field = new GameObject("field").AddComponent<DALTETEC.UI.UITextField>();
			// A field given an unknown key shows the key text itself.
			game.Manager.Localization.AddTranslationText(field, "{no_such_key}");
			Assert.Equal("{no_such_key}", field.text);
		}
	}
}
