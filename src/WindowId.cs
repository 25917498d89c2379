/*
 * Holds the fixed integer IDs that the mod's windows are registered under. Each window needs its
 * own ID so Unity's GUI keeps their state apart.
 */
namespace SRHM
{
    /// <summary>
    /// Defines unique IDs for all UI windows to prevent conflicts.
    /// </summary>
    public static class WindowId
    {
        public const int Main = 0;
        /// <summary>
        /// No named window uses IDs 2 to 5, which leaves room above this base before CollisionColor
        /// at 6.
        /// </summary>
        public const int SlotDropdownBase = 1; // Base for dynamic slot windows
        public const int CollisionColor = 6;
        public const int KeypadCodes = 7;
        public const int MapLoader = 8;
        public const int Cheats = 9;
        public const int PlayerInfo = 10;
        public const int Snowball = 11;
        public const int Teleportation = 12; // Teleportation window ID
        public const int CrosshairSettings = 13;
        public const int SrhmSettings = 14;
        public const int PlayerInfoSettings = 15;
        public const int EntityDropdown = 16;
        public const int EntityActionMenu = 17;
        public const int Notification = 18;
    }
}
