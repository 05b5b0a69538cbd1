/*
 * Checks the Play button end to end against the game laid out under build/game: the constructor
 * finds that folder and removes the previous log and copied demo, the main test plays the sample
 * twice and reads console.log, and Dispose quits the game and removes the temporary demo folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MediaManager.GUI;
using Ultraviolet.MovieMaker;
using Xunit;
using static MediaManager.Tests.TestHelpers;

namespace MediaManager.Tests
{
    // Play runs the stand-in game that the build lays out in build/game
    public class PlayTests : IDisposable
    {
        private readonly string _game;
        private MainFrame _frame;
        private string _folder;

        public PlayTests()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "build", "game", "ET.exe")))
                dir = dir.Parent;
            _game = Path.Combine(dir.FullName, "build", "game");
            // Removing last run's log and copied demo means the asserts below can only pass on
            // what this run produced.
            File.Delete(Path.Combine(_game, "console.log"));
            File.Delete(Path.Combine(_game, "etmain", "demos", "sample_260b.dm_84"));
        }

        public void Dispose()
        {
            // Sent after every test, including when no game was started.
            new GameConsole(0).PrintConsole("quit");
            if (_frame != null)
            {
                _frame.Dispose();
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void PlayCopiesTheDemoStartsTheGameOnceAndSendsTheDemoCommand()
        {
            string folder = _folder = DemoFolder();
            // Points the game path setting at the demos folder that Play copies into.
            SetSetting("ETGAMEPATH", Path.Combine(_game, "etmain", "demos"));
            _frame = Start(folder);
            Show(_frame, folder, "sample_260b.dm_84");
            string log = Path.Combine(_game, "console.log");

            _frame.btnPlay.PerformClick();

            Assert.True(File.Exists(Path.Combine(_game, "etmain", "demos", "sample_260b.dm_84")));
            Assert.Contains("demo \"sample_260b\"", File.ReadAllText(log));
            Assert.Contains("sample_260b.dm_84 (found)", File.ReadAllText(log));

            // The second click must reuse the running game, so the log shows one start line and
            // two demo commands.
            _frame.btnPlay.PerformClick();

            Assert.Single(Regex.Matches(File.ReadAllText(log), "started, fs_game etmain"));
            Assert.Equal(2, Regex.Matches(File.ReadAllText(log), "demo \"sample_260b\"").Count);
        }

        [Fact]
        public void WithoutAGameTheConsoleTakesNothing()
        {
            GameConsole console = new GameConsole(0);

            Assert.False(console.IsGameRunning);
            Assert.False(console.PrintConsole("demo \"sample_260b\""));
        }
    }
}
