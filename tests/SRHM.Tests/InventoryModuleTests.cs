/*
 * The item slots of the main menu, driven through the plug-in as the host runs it.
 */
using Xunit;

namespace SRHM.Tests
{
    /// <summary>
    /// Tests that the main menu's item slot buttons open a "Select Item" dropdown, write the picked
    /// item into the player's ItemSlots, and redraw. The dropdown's contents depend on the loaded
    /// scene. A pick needs a player to exist. The slot labels are read back from the player only
    /// when the menu opens, not on every frame.
    /// </summary>
    public class InventoryModuleTests : HostTest
    {
        [Fact]
        public void SlotDropdownsPutTheSceneItemsIntoThePlayersSlots()
        {
            // In the starting scene, slot 1 is expected to already hold the Flashlight.
            Assert.Contains("button \"Slot 1: Flashlight\"", OpenMenu());

            string dropdown = Run($"click {Menu} / Slot 2: None", "frame");
            // The dropdown is expected to open as window 2 at (320, 70) with a size of 200 by 300.
            Assert.Contains("window 2 \"Select Item\" (320, 70, 200, 300)", dropdown);
            Assert.Contains("button \"Boomerang\"", dropdown);
            Assert.DoesNotContain("button \"40\"", dropdown);

            string picked = Run("click Select Item / Boomerang", "frame", "frame");
            // Slot 2 in the menu is index 1 of ItemSlots, because the array is zero-based.
            Assert.Equal((byte)AllItems.Boomerang, Player.ItemSlots[1]);
            Assert.Contains("button \"Slot 2: Boomerang\"", picked);
            // Window 18 shows the picked slot's label as well.
            Assert.Contains("window 18 \"\" (810, 1015, 300, 45)\n  label \"Slot 2: Boomerang\"", picked);
            // Only the last drawn block is checked, to confirm the dropdown closed after the pick.
            Assert.DoesNotContain("Select Item", picked.Substring(picked.LastIndexOf("-- drawn")));

            Run($"click {Menu} / Slot 1: Flashlight", "frame", "click Select Item / None", "frame");
            Assert.Equal((byte)AllItems.None, Player.ItemSlots[0]);

            // Episode 1's scene offers JimmysKey and not the Boomerang, so the list follows the
            // scene.
            string episode1 = Run("scene ZortaganeMapOlan", $"click {Menu} / Slot 3: None", "frame");
            Assert.Contains("button \"JimmysKey\"", episode1);
            Assert.DoesNotContain("button \"Boomerang\"", episode1);

            Run("key RightShift", "frame");
            // Closing and reopening the menu does not bring back a dropdown.
            Assert.DoesNotContain("Select Item", OpenMenu());
        }

        [Fact]
        public void PickingWithoutAPlayerChangesNothing()
        {
            OpenMenu();
            // Loading Title removes the player while the dropdown is still open.
            Run($"click {Menu} / Slot 2: None", "frame", "scene Title");
            string output = Run("click Select Item / Boomerang", "frame");
            // With no player, the pick logs a warning, the slot label stays "None", and the
            // dropdown stays open.
            Assert.Contains("[Warning:Speedrun Routing Helper Mod (SRHM)] Player not found, cannot set item.", output);
            Assert.Contains("button \"Slot 2: None\"", output);
            Assert.Contains("window 2 \"Select Item\"", output);
        }

        [Fact]
        public void SlotsAreReadBackFromThePlayerOnlyWhenTheMenuOpens()
        {
            OpenMenu();
            // Writing the slot directly does not change the label on the next frame; the new value
            // only appears after the menu is closed and reopened.
            Player.ItemSlots[2] = (byte)AllItems.WaterGun;
            Assert.Contains("button \"Slot 3: None\"", Run("frame"));

            Run("key RightShift", "frame");
            Assert.Contains("button \"Slot 3: WaterGun\"", OpenMenu());
        }
    }
}
