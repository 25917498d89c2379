/*
 * Declares the mod's shared types: a byte-backed enum of every item, a struct holding a debug
 * primitive together with a collider and a transform, and the constants that identify the plugin.
 */
using UnityEngine;

namespace SRHM // Speedrun Routing Helper Mod
{
    public enum AllItems : byte
    {
        /// <summary>
        /// None is 255, outside the 0 to 35 range the real items use, so it fits in the byte
        /// without colliding with any item value.
        /// </summary>
        None = 255, Flashlight = 0, Saw = 1, DoorKey = 2, GasCan = 3, CabinetKey = 4, 
        VanTire = 5, RubiksCube = 6, Aminaking = 7, BowlingBall = 8, IDCard = 9, 
        ThrowableBottle = 10, Airhorn = 11, Bounty = 12, Zorran = 13, Recorder = 14, 
        Guitar = 15, Violin = 16, Accordion = 17, PlushieZorti = 18, JimmysKey = 19, 
        MudurHeart = 20, BoxingGloves = 21, GrapplingHook = 22, Snowball = 23, Boomerang = 24, 
        ZubbidiRaki = 25, WaterGun = 26, AminakuCrown = 27, ThrowableCheese = 28, 
        ThrowableCupcake = 29, FlareGun = 30, FlareShell = 31, Plank = 32, Sword = 33, 
        CellKeys = 34, Ak47 = 35
    }

    public struct DebugColliderInfo {
        public GameObject debugPrimitive;
        public Collider originalCollider;
        public Transform originalTransform;
    }

    public static class PluginInfo {
        /// <summary>
        /// The GUID, name and version are constants, so each use copies them in when compiled.
        /// </summary>
        public const string PLUGIN_GUID = "mods.jalnodor.srhm";
        public const string PLUGIN_NAME = "Speedrun Routing Helper Mod (SRHM)";
        public const string PLUGIN_VERSION = "1.1.1";
    }
}
