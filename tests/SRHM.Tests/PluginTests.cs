/*
 * The jobs that the first commit's modules do, each driven through the plug-in as the host runs
 * it, with the rules and error paths they rest on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SRHM.Tests
{
    /// <summary>
    /// Tests the plug-in's remaining overlay features through the host. These cover the status
    /// label, toggling the menu, keypad codes, player info, the crosshair, the collider view, the
    /// map loader, teleporting, snowball options, the window list, and camera zoom. Each test
    /// starts a fresh host, types commands, then checks either engine state or the draw output that
    /// follows a "frame". Expected pixel rectangles assume the screen centre is (960, 540), as the
    /// crosshair numbers show. Keypad codes come from the scene itself, so the tests read them by
    /// reflection rather than hard-coding them.
    /// </summary>
    public class PluginTests : HostTest
    {
        [Fact]
        public void LoadsAndDrawsTheStatusLabelWithTheMenuClosed()
        {
            // Printed is added because the load message is written when the host starts, before
            // this Run.
            string output = Printed + Run("frame");
            Assert.Contains("[Info   :Speedrun Routing Helper Mod (SRHM)] Plugin Speedrun Routing Helper Mod (SRHM) is loaded!", output);
            Assert.Contains("label \"SRHM 1.1.1 by BELRENIX CLASSIC\"", output);
            Assert.DoesNotContain($"\"{Menu}\"", output);
        }

        [Fact]
        public void RightShiftTogglesTheMenuOnlyWhileAPlayerExists()
        {
            // The main menu window is expected as window 0 at (10, 40) with a size of 300 by 720.
            Assert.Contains($"window 0 \"{Menu}\" (10, 40, 300, 720)", OpenMenu());
            Assert.DoesNotContain($"\"{Menu}\"", Run("key RightShift", "frame"));

            // The Title scene has no player, so the toggle is refused with a message and no menu
            // is drawn.
            string title = Run("scene Title", "key RightShift", "frame");
            Assert.Contains("Cannot toggle Main UI", title);
            Assert.DoesNotContain($"\"{Menu}\"", title);
        }

        /// <summary>
        /// Reads the private keypadCombo field declared on Keypad from the named component, so the
        /// assertions compare against each scene's actual code.
        /// </summary>
        private static string Combo(string path, string type) =>
            (string)typeof(Keypad).GetField("keypadCombo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(GameObject.Find(path).GetComponent(type));

        [Fact]
        public void KeypadWindowShowsEachEpisodesCodesAndDropsThemOnLeaving()
        {
            OpenMenu();
            string episode1 = Run($"click {Menu} / Show Keypad Codes", "scene ZortaganeMapOlan", "frame");
            Assert.Contains($"Jimmy's Keypad: {Combo("PUZZLE2/ArcadeShopAndJimmysRoom/JimmySituation/JimmySecurityRoomKeypad", "Keypad")}", episode1);
            Assert.Contains($"Factory Keypad: {Combo("Factory/FactoryParent/networked/FirstDoorPuzzle/FactoryDoorKeypad", "Keypad")}", episode1);
            Assert.Contains("window 7 \"Keypad Codes\" (1400, 10, 250, 50)", episode1);

            string episode3 = Run("scene SeagateMapOlan", "frame");
            Assert.Contains($"Jail Keypad: {Combo("----------| Environment |----------/Islands/PirateIsland/PirateIsland_Indoor/puzzle/Keypad", "Keypad")}", episode3);
            Assert.DoesNotContain("Jimmy's Keypad", episode3);
            Assert.Contains("window 7 \"Keypad Codes\" (1400, 10, 250, 25)", episode3);

            // The InGame scene shows no keypad lines.
            Assert.DoesNotContain("Keypad:", Run("scene InGame", "frame"));
        }

        [Fact]
        public void ColoredKeypadCodeIsShownAsColourWords()
        {
            OpenMenu();
            string output = Run($"click {Menu} / Show Keypad Codes", "scene YozgatMapOlan", "frame");
            Assert.Contains($"Ritual Keypad: {Combo("BerrysCabin/Puzzle/RitualKeypad", "Keypad")}", output);
            // Builds the expected text from the scene's code: r, g and b become Red, Green and
            // Blue, and any other character becomes Yellow, each wrapped in bold colour tags.
            string words = string.Join(", ", Combo("ColinsCabin/Puzzle/ColoredKeypad", "ColoredKeypad").Select(c =>
                c == 'r' ? "<b><color=red>Red</color></b>" : c == 'g' ? "<b><color=green>Green</color></b>"
                : c == 'b' ? "<b><color=#009EFF>Blue</color></b>" : "<b><color=yellow>Yellow</color></b>"));
            Assert.Contains($"Colored Keypad: {words}\"", output);
        }

        [Fact]
        public void PlayerInfoShowsTheChosenReadings()
        {
            OpenMenu();
            string shown = Run($"click {Menu} / Show Player Info", "frame");
            Assert.Contains("window 10 \"Player Info\" (820, 10, 280, 70)", shown);
            Assert.Contains("<b>Pos:</b> X: 0.00 Y: 0.00 Z: 0.00", shown);

            string health = Run($"click {Menu} / Settings", "frame", "click Player Info Settings / Show Health & Status", "frame", "frame");
            Assert.Contains("<b>Health:</b> 100 (<color=green>Alive</color>)", health);
            Assert.Contains("window 10 \"Player Info\" (820, 10, 280, 92)", health);

            // Without a player, the window shows "Player not found" instead of readings.
            Assert.Contains("label \"Player not found\"", Run("scene Title", "frame"));
        }

        [Fact]
        public void CrosshairDrawsADotAtScreenCentreThatStaysWithTheMenuClosed()
        {
            OpenMenu();
            Run($"click {Menu} / Show Crosshair", "frame");
            // A 2-pixel dot centred on (960, 540) has its corner at (959, 539). The dot is still
            // drawn after RightShift closes the menu.
            Assert.Contains("texture white (959, 539, 2, 2) RGBA(1.000, 1.000, 1.000, 1.000) rotation 0", Run("key RightShift", "frame"));
        }

        [Fact]
        public void CrosshairSettingsChangeSizeColourAndShape()
        {
            OpenMenu();
            Run($"click {Menu} / Show Crosshair", $"click {Menu} / Show Crosshair Settings", "frame");
            // Slider 1 sets the size to 4, moving the corner to (958, 538). Slider 2 set to 0
            // removes red, which leaves RGBA(0, 1, 1, 1).
            string dot = Run("slide Crosshair Settings / 1 4", "slide Crosshair Settings / 2 0", "frame", "frame");
            Assert.Contains("texture white (958, 538, 4, 4) RGBA(0.000, 1.000, 1.000, 1.000) rotation 0", dot);

            string cross = Run("click Crosshair Settings / X", "frame", "frame");
            Assert.Contains("grid \"Dot\" \"Plus\" [X] \"Square\"", cross);
            // The X shape is two 8-by-2 bars rotated by +45 and -45 degrees. With size 4 the bars
            // are 8 long, so they start at x 956 (960 - 4) and y 539 (540 - 1).
            Assert.Contains("texture white (956, 539, 8, 2) RGBA(0.000, 1.000, 1.000, 1.000) rotation 45", cross);
            Assert.Contains("texture white (956, 539, 8, 2) RGBA(0.000, 1.000, 1.000, 1.000) rotation -45", cross);

            string square = Run("click Crosshair Settings / Square", "frame", "frame");
            // The square is four 6-by-1 bars. Two are flat, at y 536.5 and 542.5. Two are rotated
            // 90 degrees, at x 957 and 963.
            foreach (string side in new[] { "(957, 536.5, 6, 1) RGBA(0.000, 1.000, 1.000, 1.000) rotation 0", "(957, 542.5, 6, 1) RGBA(0.000, 1.000, 1.000, 1.000) rotation 0",
                "(957, 536.5, 6, 1) RGBA(0.000, 1.000, 1.000, 1.000) rotation 90", "(963, 536.5, 6, 1) RGBA(0.000, 1.000, 1.000, 1.000) rotation 90" })
            {
                Assert.Contains("texture white " + side, square);
            }
        }

        [Fact]
        public void ColliderViewCoversSolidEnabledCollidersInTheChosenColour()
        {
            OpenMenu();
            string output = Run($"click {Menu} / Show Colliders", "frame", "world");
            // Seven cubes are expected. Floor gets one, while ClueboardTrigger and BrokenFence get
            // none.
            Assert.Contains("Created 7 debug cubes.", output);
            Assert.NotNull(GameObject.Find("Environment/Floor/DebugCollider_Floor"));
            Assert.Null(GameObject.Find("Environment/ClueboardTrigger/DebugCollider_ClueboardTrigger"));
            Assert.Null(GameObject.Find("Environment/BrokenFence/DebugCollider_BrokenFence"));
            Assert.Contains("Environment/Bench/DebugCollider_Bench [active] at (-6.00, 0.00, -14.00) scale (1.00, 1.00, 1.00)", output);

            // Slider 1 set to 1 and slider 4 set to 0.5 give the cubes RGBA(1, 1, 0, 0.5), with
            // slider 4 driving the alpha.
            Run($"click {Menu} / Show Color Settings", "frame", "slide Collision Display Settings / 1 1", "slide Collision Display Settings / 4 0.5", "frame");
            Renderer renderer = GameObject.Find("Environment/Floor/DebugCollider_Floor").GetComponent<Renderer>();
            Assert.Contains("_BaseColor=RGBA(1.000, 1.000, 0.000, 0.500)", renderer.material.ToString());

            // Turning the view off removes the cubes again.
            Run($"click {Menu} / Show Colliders", "frame");
            Assert.Null(GameObject.Find("Environment/Floor/DebugCollider_Floor"));
        }

        [Fact]
        public void CapsuleOverlaysMatchTheirCollidersAlongEachAxisAndFollowEdits()
        {
            OpenMenu();
            Run($"click {Menu} / Show Colliders", "frame");
            // The capsule primitive is one unit across and two tall along its local y.
            Transform bench = GameObject.Find("Environment/Bench/DebugCollider_Bench").transform;
            // The bench capsule's local top maps to x -7, one unit from its centre at -6, so its
            // axis lies along world x. Its local x of 0.5 maps to y 0.5.
            AssertAt(new Vector3(-7f, 0f, -14f), bench.TransformPoint(new Vector3(0f, 1f, 0f)));
            AssertAt(new Vector3(-6f, 0.5f, -14f), bench.TransformPoint(new Vector3(0.5f, 0f, 0f)));

            CapsuleCollider hoop = GameObject.Find("Environment/BasketballHoop").GetComponent<CapsuleCollider>();
            // Raising the hoop's height to 4 should move its overlay's top to y 2 after one frame.
            // The pipe's top is also expected at y 2.
            hoop.height = 4f;
            Run("frame");
            AssertAt(new Vector3(20f, 2f, 12f), GameObject.Find("Environment/BasketballHoop/DebugCollider_BasketballHoop").transform.TransformPoint(new Vector3(0f, 1f, 0f)));
            AssertAt(new Vector3(8f, 2f, -9f), GameObject.Find("Environment/Pipe/DebugCollider_Pipe").transform.TransformPoint(new Vector3(0f, 1f, 0f)));
        }

        [Fact]
        public void ColliderViewIsRebuiltWhenTheScenesObjectsAreGone()
        {
            OpenMenu();
            Run($"click {Menu} / Show Colliders", "frame");
            string output = Run("scene ZortaganeMapOlan", "frame", "frame");
            // After the scene change the old cubes are gone, so the view is rebuilt and covers the
            // new scene's Zmotie.
            Assert.Contains("Regenerating all debug colliders.", output);
            Assert.NotNull(GameObject.Find("Monsters/Zmotie/DebugCollider_Zmotie"));
        }

        [Fact]
        public void MapLoaderChangesTheMapAndSaysSoWithoutAManager()
        {
            OpenMenu();
            Run($"click {Menu} / Show Map Loader", "frame", "click Map Loader / Zortagane (Episode 1)", "frame");
            Assert.Equal("ZortaganeMapOlan", SceneManager.GetActiveScene().name);
            // Positions are compared as ToString output, which rounds to the vector's printed
            // precision.
            Assert.Equal(new Vector3(25f, 0f, 5f).ToString(), Player.transform.position.ToString());

            string title = Run("scene Title", "frame");
            // Title has no MultiplayerNetworkManager. The loader says so in its window and logs an
            // error.
            Assert.Contains("label \"MultiplayerNetworkManager not found. Cannot load maps.\"", title);
            Assert.Contains("[Error  :Speedrun Routing Helper Mod (SRHM)] MultiplayerNetworkManager instance not found.", title);
        }

        [Fact]
        public void TeleportMovesThePlayerToTypedCoordinatesOrANamedSpot()
        {
            OpenMenu();
            Run($"click {Menu} / Show Teleportation Menu", "frame");
            // The typed x uses a comma and z uses a dot with a minus sign. All three are read as
            // coordinates.
            Run("type Teleportation Menu / 1 1,5", "type Teleportation Menu / 2 2", "type Teleportation Menu / 3 -3.25", "click Teleportation Menu / Teleport", "frame");
            AssertAt(new Vector3(1.5f, 2f, -3.25f), Player.transform.position);

            // A named spot moves the player and fills the fields, shown with two decimals as
            // "20.00".
            string spot = Run("click Teleportation Menu / Forklift (20, 0, -2)", "frame", "frame");
            AssertAt(new Vector3(20f, 0f, -2f), Player.transform.position);
            Assert.Contains("field 1 \"20.00\"", spot);
        }

        [Fact]
        public void TeleportRefusesBadInputAndAMissingPlayer()
        {
            OpenMenu();
            Run($"click {Menu} / Show Teleportation Menu", "frame");
            // An unreadable y blocks the teleport, so the player stays at the origin.
            string bad = Run("type Teleportation Menu / 2 abc", "click Teleportation Menu / Teleport", "frame");
            Assert.Contains("Invalid coordinates entered for teleportation.", bad);
            AssertAt(Vector3.zero, Player.transform.position);

            // On Title, the y field is fixed before the second click, so that click fails only for
            // want of a player.
            string noPlayer = Run("scene Title", "click Teleportation Menu / Teleport", "type Teleportation Menu / 2 1", "frame", "click Teleportation Menu / Teleport", "frame");
            Assert.Contains("label \"No specific locations of interest for this scene.\"", noPlayer);
            Assert.Contains("Player not found, cannot teleport.", noPlayer);
        }

        [Fact]
        public void SnowballIsResizedMovedToTheCourtAndStopped()
        {
            OpenMenu();
            Run("frame");
            GameObject snow = GameObject.Find("ChristmasManager/activateWhenChristmas/RollableSnow");
            // Field 1 of the snowball window sets its scale, here 2.5.
            Run("type Snowball Options / 1 2,5", "frame");
            Assert.Equal(2.5f, snow.transform.localScale.y);

            // The court teleport places the snowball at (20, 0, 10) and stops its Rigidbody.
            Run("click Snowball Options / Teleport to Basketball Court", "frame", "frame");
            AssertAt(new Vector3(20f, 0f, 10f), snow.transform.position);
            Assert.Equal(Vector3.zero.ToString(), snow.GetComponent<Rigidbody>().velocity.ToString());
        }

        [Fact]
        public void SnowballSizeIsClampedAndUnreadableTextIgnored()
        {
            OpenMenu();
            Run("frame");
            GameObject snow = GameObject.Find("ChristmasManager/activateWhenChristmas/RollableSnow");
            // 80 is clamped to the size limit of 50.
            Run("type Snowball Options / 1 80", "frame");
            Assert.Equal(50f, snow.transform.localScale.x);
            Run("type Snowball Options / 1 abc", "frame");
            // The field keeps the unreadable text "abc", but the scale stays at 50.
            Assert.Contains("field 1 \"abc\"", Run("frame"));
            Assert.Equal(50f, snow.transform.localScale.x);
        }

        [Fact]
        public void F6ListsTheOpenWindowsWhereTheyAre()
        {
            OpenMenu();
            // F6 opens the window list, and dragging window 0 by (100, 50) moves it from (10, 40)
            // to (110, 90).
            string output = Run("key F6", "drag #0 / 100 50", "frame", "frame");
            Assert.Contains("area (1620, 50, 290, 1020)", output);
            Assert.Contains("<b>Main Window:</b> X: 110, Y: 90, W: 300, H: 720", output);
            // A second F6 closes the list.
            Assert.DoesNotContain("Window Positions", Run("key F6", "frame"));
        }

        [Fact]
        public void HoldingCZoomsWithTheWheelAndReleasingRestores()
        {
            // One scroll step while C is held narrows the field of view from 60 to 25. The
            // throwing multiplier becomes 25 / 60.
            Run("hold C", "scroll 1", "frame", "frame");
            Assert.Equal(25f, Field(Player, "targetFov"));
            Assert.Equal(25f / 60f, ControllerDetector.throwingFocusMultiplier, 4);
            Assert.True(((Camera)Field(Player, "cam")).fieldOfView < 60f);

            // Releasing C restores a field of view of 60 and a multiplier of 1.
            Run("release C", "frame");
            Assert.Equal(60f, Field(Player, "targetFov"));
            Assert.Equal(1f, ControllerDetector.throwingFocusMultiplier);
        }

        [Fact]
        public void ZoomStopsAtFourDegreesAndNeverRunsWhilePaused()
        {
            Run("hold C", "frame");
            // Eight scroll steps are more than enough to reach the floor, and the field of view
            // stops at 4.
            for (int i = 0; i < 8; i++) Run("scroll 1", "frame");
            Assert.Equal(4f, Field(Player, "targetFov"));

            // Pausing restores 60, and scrolling while paused leaves it there.
            Run("pause on", "frame");
            Assert.Equal(60f, Field(Player, "targetFov"));
            Run("scroll 1", "frame");
            Assert.Equal(60f, Field(Player, "targetFov"));
        }
    }
}
