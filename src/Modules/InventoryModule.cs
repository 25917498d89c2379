/*
 * Puts items into the local player's five item slots from the main menu. DrawSlotButtons shows a
 * button per slot with the item it holds, and a click opens or closes that slot's dropdown, a
 * "Select Item" window that DrawDropdownWindow fills with the items the current scene can hand
 * out and None. A pick is written into the player's slot in the game. UpdateAvailableItems reads
 * that item list from the game on each scene change. RequestRefresh marks the slots to be read
 * back from the player on the next frame in which the menu is shown and a player exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SRHM.Modules
{
    public class InventoryModule
    {
        private const int SLOT_COUNT = 5;

        /// <summary>
        /// One entry a slot. Plugin opens a "Select Item" window with ID 1 + i for every i whose
        /// DropdownOpen is set, and stores the returned rect back into DropdownRects.
        /// </summary>
        public AllItems[] SelectedItems = new AllItems[SLOT_COUNT];
        public bool[] DropdownOpen = new bool[SLOT_COUNT];
        public Rect[] DropdownRects = new Rect[SLOT_COUNT];

        private readonly List<AllItems> _availableItems = new List<AllItems>();
        private bool _refreshRequested = false;

        /// <summary>
        /// The dropdowns start in a column to the right of the menu's starting rect, each 30
        /// pixels lower than the one before.
        /// </summary>
        public InventoryModule(Rect menuRect)
        {
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                SelectedItems[i] = AllItems.None;
                DropdownRects[i] = new Rect(menuRect.xMax + 10, menuRect.y + i * 30, 200, 300);
            }
        }

        /// <summary>
        /// Ids that AllItems has no name for are skipped. Without an ItemManager in the scene the
        /// list stays empty and only None is offered.
        /// </summary>
        public void UpdateAvailableItems()
        {
            _availableItems.Clear();
            ItemManager itemManager = Object.FindAnyObjectByType<ItemManager>();
            if (itemManager != null)
            {
                foreach (byte itemId in itemManager.spawnableItemIds)
                {
                    if (Enum.IsDefined(typeof(AllItems), itemId))
                    {
                        _availableItems.Add((AllItems)itemId);
                    }
                }
            }
            Plugin.Log.LogInfo($"Found {_availableItems.Count} available items.");
        }

        public void RequestRefresh()
        {
            _refreshRequested = true;
        }

        /// <summary>
        /// The request stays pending through frames without the menu or without a player.
        /// </summary>
        public void Update(bool showUI)
        {
            if (!_refreshRequested || !showUI)
                return;

            PlayerController player = PlayerController.PlayerClient.Value;
            if (player == null)
                return;

            for (int i = 0; i < SLOT_COUNT; i++)
            {
                byte itemId = player.ItemSlots[i];
                SelectedItems[i] = Enum.IsDefined(typeof(AllItems), itemId) ? (AllItems)itemId : AllItems.None;
            }
            _refreshRequested = false;
        }

        public void CloseAllDropdowns()
        {
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                DropdownOpen[i] = false;
            }
        }

        public void DrawSlotButtons()
        {
            GUILayout.Label("Item Slots:");
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                if (GUILayout.Button($"Slot {i + 1}: {SelectedItems[i]}"))
                {
                    DropdownOpen[i] = !DropdownOpen[i];
                }
            }
            GUILayout.Space(10);
        }

        public void DrawDropdownWindow(int windowID, int slotIndex)
        {
            GUILayout.BeginVertical();
            foreach (AllItems item in _availableItems)
            {
                if (GUILayout.Button(item.ToString()))
                {
                    SetSlotItem(slotIndex, item);
                }
            }
            if (GUILayout.Button(AllItems.None.ToString()))
            {
                SetSlotItem(slotIndex, AllItems.None);
            }
            GUILayout.EndVertical();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        /// <summary>
        /// None is written as the game's empty slot, whose id is the same 255.
        /// </summary>
        private void SetSlotItem(int slotIndex, AllItems item)
        {
            PlayerController player = PlayerController.PlayerClient.Value;
            if (player == null)
            {
                Plugin.Log.LogWarning("Player not found, cannot set item.");
                return;
            }

            player.ItemSlots[slotIndex] = (byte)item;
            SelectedItems[slotIndex] = item;
            DropdownOpen[slotIndex] = false;
            Plugin.Log.LogInfo($"Slot {slotIndex + 1} set to {item}.");
            NotificationModule.Show($"Slot {slotIndex + 1}: {item}");
        }
    }
}
