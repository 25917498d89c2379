/*
 * Timescale, forced frame rate, the cheats windows with their entity actions and the SRHM
 * settings window, driven through the plug-in as the host runs it.
 */
using UnityEngine;
using Xunit;

namespace SRHM.Tests
{
    /// <summary>
    /// Tests for the timescale, the forced frame rate, the cheats windows with their entity
    /// actions, and the settings reset. Each test types console commands on a fresh host, then
    /// checks Time.timeScale, Application.targetFrameRate, game objects, or the printed draw
    /// output. Typed or clicked input only takes effect on a later "frame" command, so each input
    /// step is followed by at least one frame before the test asserts anything. Most tests open the
    /// menu first, because the controls only exist while the menu window is drawn.
    /// </summary>
    public class CheatsModuleTests : HostTest
    {
        [Fact]
        public void TypedTimescaleIsReadWithACommaAndClampedToTheSlider()
        {
            OpenMenu();
            // Field 1 of the menu is the timescale. "0,5" uses a comma as the decimal separator
            // and is expected to read as 0.5.
            Run($"type {Menu} / 1 0,5", "frame");
            Assert.Equal(0.5f, Time.timeScale);

            // 50 lies above the slider's range, so the typed value is expected to be clamped to
            // 10, the slider's top.
            Run($"type {Menu} / 1 50", "frame");
            Assert.Equal(10f, Time.timeScale);

            Run($"slide {Menu} / 1 2", "frame");
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void UnreadableTimescaleAndFrameRateChangeNothing()
        {
            OpenMenu();
            // The unreadable "abc" follows a good 0.5, and the timescale is expected to keep that
            // earlier value.
            Run($"type {Menu} / 1 0,5", "frame", $"type {Menu} / 1 abc", "frame");
            Assert.Equal(0.5f, Time.timeScale);

            // Field 2 is the frame rate. "fast" replaces 30 before Force FPS is clicked, yet 30 is
            // what gets forced, so the last readable number is the one used.
            Run($"type {Menu} / 2 30", "frame", $"type {Menu} / 2 fast", $"click {Menu} / Force FPS", "frame");
            Assert.Equal(30, Application.targetFrameRate);
        }

        [Fact]
        public void ForcedFrameRateHoldsAcrossMapLoadsUntilUnforced()
        {
            OpenMenu();
            Run($"type {Menu} / 2 30", $"click {Menu} / Force FPS", "frame");
            Assert.Equal(30, Application.targetFrameRate);

            Run("scene ZortaganeMapOlan");
            // The scene load leaves the rate at -1 until the next frame, where the forced 30 is
            // expected to be applied again.
            Assert.Equal(-1, Application.targetFrameRate);
            Run("frame");
            Assert.Equal(30, Application.targetFrameRate);

            // A second click on Force FPS turns it off, and after two frames the rate is back at
            // -1.
            Run($"click {Menu} / Force FPS", "frame", "frame");
            Assert.Equal(-1, Application.targetFrameRate);
        }

        [Fact]
        public void EntitiesAreListedNearestFirstAndCanBeKilledOrVisited()
        {
            Run("scene ZortaganeMapOlan");
            OpenMenu();
            // This map is expected to hold three killable entities.
            Assert.Contains("label \"Killable entities: 3\"", Run($"click {Menu} / Show Cheats", "frame"));

            string list = Run("click Cheats / Show Entity List", "frame");
            int zmotie = list.IndexOf("button \"Zmotie (Monster) (55.0m)\"");
            int aminaking = list.IndexOf("button \"Aminaking (Monster) (68.0m)\"");
            int zorty = list.IndexOf("button \"Zorty (Monster) (328.0m)\"");
            // The indices must rise with distance: 55 m, then 68 m, then 328 m. The zmotie > 0
            // check ensures the first entry was found at all.
            Assert.True(zmotie > 0 && zmotie < aminaking && aminaking < zorty, list);
            Assert.DoesNotContain("PlayerController", list);

            Run("click Select Entity / Aminaking (Monster) (68.0m)", "frame");
            string killed = Run("click Entity Actions / Kill", "frame", "frame");
            Monster aminakingMonster = GameObject.Find("Monsters/Aminaking").GetComponent<Monster>();
            Assert.True(aminakingMonster.IsDead);
            Assert.Contains("label \"Killed Aminaking\"", killed);

            Run("click Entity Actions / Teleport To", "frame");
            // After the kill, Teleport To is expected to put the player at (-40, 0, 25).
            AssertAt(new Vector3(-40f, 0f, 25f), Player.transform.position);
        }

        [Fact]
        public void GoneEntitiesLeaveTheListAndCloseTheirActionWindow()
        {
            Run("scene ZortaganeMapOlan");
            OpenMenu();
            Run($"click {Menu} / Show Cheats", "frame", "click Cheats / Show Entity List", "frame");
            // The list is reopened after a selection so that its state can be checked once the
            // entity is gone.
            Run("click Select Entity / Zmotie (Monster) (55.0m)", "frame", "click Cheats / Show Entity List", "frame");

            string output = Run("scene InGame", "frame", "frame");
            Assert.Contains("[Warning:Speedrun Routing Helper Mod (SRHM)] Zmotie no longer exists. Closing the action window.", output);
            // Only the text after the last "-- drawn" marker is checked, because earlier frames in
            // the same output may still show Zmotie and its window.
            string last = output.Substring(output.LastIndexOf("-- drawn"));
            Assert.Contains("label \"No killable entities found.\"", last);
            Assert.DoesNotContain("Entity Actions", last);
        }

        [Fact]
        public void SettingsWindowPutsTimescaleAndFrameRateBack()
        {
            OpenMenu();
            Run($"type {Menu} / 1 3", $"click {Menu} / Force FPS", "frame");
            // The frame-rate field was never typed in, so forcing it is expected to report 60.
            Assert.Contains("label \"Frame rate: forced to 60\"", Run("frame"));

            // Two frames run so the reset is applied before the timescale and frame rate are read.
            Run("click SRHM Settings / Reset to Game Defaults", "frame", "frame");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(-1, Application.targetFrameRate);
        }

        [Fact]
        public void ClosingTheMenuHidesTheCheatsWindowsAndOpeningBringsThemBack()
        {
            OpenMenu();
            Run($"click {Menu} / Show Cheats", "frame", "click Cheats / Show Entity List", "frame");
            string closed = Run("key RightShift", "frame");
            // RightShift closes the menu and is expected to hide both cheats windows with it.
            Assert.DoesNotContain("\"Cheats\"", closed);
            Assert.DoesNotContain("\"Select Entity\"", closed);

            string reopened = OpenMenu();
            // Reopening draws the windows again under their ids 9 and 16, with no further clicks.
            Assert.Contains("window 9 \"Cheats\"", reopened);
            Assert.Contains("window 16 \"Select Entity\"", reopened);
        }
    }
}
