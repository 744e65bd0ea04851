/*
 * Checks that progress kept in the prefs survives a restart, in two ways. In the first test the
 * built program runs as a separate process twice over the same temporary prefs file, taking test
 * commands on standard input. In the second, a second Game is built in the same process over the
 * first Game's PrefsFile. Both tests check that unlocks, the one-time reminder popup and the best
 * total carry over.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class ProgressTests
{
	/// <summary>Runs the built program (FieldGoal.dll, next to the tests) with the prefs file and the command lines as its input.</summary>
	static string RunProgram(string prefs, params string[] lines)
	{
		// Uses the dotnet host named by DOTNET_HOST_PATH when that is set, otherwise "dotnet" as
		// found on the PATH.
		ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory,
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "FieldGoal.dll"));
		// The prefs file path is the program's only argument after the assembly.
		start.ArgumentList.Add(prefs);
		using (Process process = Process.Start(start))
		{
			// Both output streams are read asynchronously before any input is written, so the
			// child cannot stall on a full pipe while the test waits.
			Task<string> output = process.StandardOutput.ReadToEndAsync();
			Task<string> errors = process.StandardError.ReadToEndAsync();
			foreach (string line in lines) process.StandardInput.WriteLine(line);
			// Closing standard input marks the end of the command list for the program.
			process.StandardInput.Close();
			// 120000 ms is a two-minute limit; the error output becomes the failure message on a
			// nonzero exit code.
			Assert.True(process.WaitForExit(120000), "the program did not end");
			Assert.True(process.ExitCode == 0, errors.Result);
			return output.Result.Replace("\r", "");
		}
	}

	[Fact]
	public void UnlockAndTutorialFlagSurviveARestartOfTheProgram()
	{
		// A GUID in "N" format (32 hex digits) gives each run its own prefs file, so parallel or
		// earlier runs share no progress.
		string prefs = Path.Combine(Path.GetTempPath(), "fieldgoal-progress-" + Guid.NewGuid().ToString("N") + ".txt");
		try
		{
			// Timings: the reminder closes after 100 frames; a 'k' shot is followed by the next after
			// 70 frames, by the half-time scene after 230; the reward's Continue comes within 900.
			string first = RunProgram(prefs,
				"over ButtonProInvisible", "screen",
				"click ButtonCollege", "wait 260", "press space", "screen", "wait 150",
				"press k", "wait 80", "press k", "wait 80", "press k", "wait 250",
				"press k", "wait 80", "press k", "wait 80", "press k", "wait 900",
				"screen", "click ButtonContinue", "wait 60", "screen");
			// In the first run Pro is still locked, so hovering it shows the lock text, and the
			// reminder popup appears.
			Assert.Contains("text LockText: ", first);
			Assert.Contains("popups: PopupReminder", first);
			Assert.Contains("text ButtonContinue: ", first);
			Assert.Contains("Highscore saved COLLEGE: " + KeyPlay.Field(first, "TotalScore"), first);
			Assert.Equal("page: StartPage", first.Split('\n').Last(line => line.StartsWith("page:")));

			string second = RunProgram(prefs,
				"over ButtonProInvisible", "screen",
				"click ButtonPro", "wait 260", "press space", "screen");
			// In the second run the invisible lock button is gone and Pro plays with the medium
			// target, so the unlock was read back from the file.
			Assert.Contains("no active button ButtonProInvisible", second);
			Assert.DoesNotContain("text LockText: ", second);
			Assert.Contains("page: GameHUD", second);
			Assert.Contains("text TargetScore: " + PlayerData.MEDIUM_TARGETSCORE, second);
			Assert.DoesNotContain("PopupReminder", second);
		}
		finally
		{
			// Runs even when an assertion fails; File.Delete does not throw when the file does not
			// exist.
			File.Delete(prefs);
		}
	}

	[Fact]
	public void BestTotalSurvivesAnInProcessRestartSoAnEqualReplayIsNoRecord()
	{
		using (Game first = new Game())
		{
			KeyPlay.Start(first, "ButtonCollege");
			Assert.True(first.UI.IsPopupInStack("PopupReminder"));
			KeyPlay.Keys(first, "kkkkkk");
			bool unlockShown;
			string total = KeyPlay.Field(KeyPlay.UntilContinue(first, out unlockShown), "TotalScore");
			Assert.True(unlockShown);
			first.Run("click ButtonContinue", "wait 60");

			// The second Game reuses the first Game's prefs file while the first Game is still
			// open.
			using (Game second = new Game(first.PrefsFile))
			{
				Assert.Equal(total, PlayerData.GetEasyTotalScore().ToString());
				KeyPlay.Start(second, "ButtonCollege");
				Assert.False(second.UI.IsPopupInStack("PopupReminder"));
				KeyPlay.Keys(second, "kkkkkk");
				string screen = KeyPlay.UntilContinue(second, out unlockShown);
				// The same six hits give the same total again.
				Assert.Equal(total, KeyPlay.Field(screen, "TotalScore"));
				// Equalling the stored best is no new record, and the unlocks are not shown again.
				Assert.Null(KeyPlay.Field(screen, "NewRecord"));
				Assert.False(unlockShown);
				Assert.Equal(total, PlayerData.GetEasyTotalScore().ToString());
			}
		}
	}
}
