/*
 * Stand-in for the game that SRHM runs in (its own classes), not the game: only the members
 * that SRHM calls, on a small world that GameScenes builds as each scene loads. The player keeps
 * five item slots and eases its camera toward its target FOV, keypads draw their combos at
 * random as their scene loads, and monsters die when their health runs out.
 */
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>A value that the game keeps for the local client.</summary>
public class ClientValue<T>
{
    public T Value;
}

public enum SwimFlags { NOT_SWIMMING }

public class PlayerData
{
    public Vector2 velocityXZ;
    public float velocityY;
    public SwimFlags swimState = SwimFlags.NOT_SWIMMING;
    public bool isGrounded = true;
    public float yaw;
    public float pitch;
}

public class PlayerSyncer
{
    public float Sanity = 100f;
}

public interface IDamagable
{
    void TakeDamage(float damage);
}

public class PlayerController : NetworkBehaviour, IDamagable
{
    public static readonly ClientValue<PlayerController> PlayerClient = new ClientValue<PlayerController>();
    public const byte NoItem = 255;

    public PlayerData Data = new PlayerData();
    public PlayerSyncer Syncer = new PlayerSyncer();
    public float Health = 100f;
    public bool IsDead => Health <= 0f;
    /// <summary>The item id held in each of the five slots; NoItem is an empty slot.</summary>
    public readonly byte[] ItemSlots = { NoItem, NoItem, NoItem, NoItem, NoItem };

    private float defaultFov = 60f;
    private float targetFov = 60f;
    private Camera cam;

    private void Awake()
    {
        var head = new GameObject("PlayerCamera");
        head.transform.SetParent(transform, false);
        head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        cam = head.AddComponent<Camera>();
        cam.fieldOfView = defaultFov;
        PlayerClient.Value = this;
    }

    private void Update()
    {
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFov, Time.deltaTime * 10f);
    }

    public void TakeDamage(float damage) => Health = Mathf.Max(0f, Health - damage);
}

/// <summary>An enemy of the episode maps; it is dead once its health reaches 0.</summary>
public class Monster : NetworkBehaviour, IDamagable
{
    public float Health = 100f;
    public bool IsDead;

    public void TakeDamage(float damage)
    {
        Health = Mathf.Max(0f, Health - damage);
        IsDead = Health <= 0f;
    }
}

public class InGameUI : MonoBehaviour
{
    public static bool IsGamePaused;
}

public class ControllerDetector : MonoBehaviour
{
    public static float throwingFocusMultiplier = 1f;
}

public class MultiplayerNetworkManager : NetworkManager
{
    public static void ChangeMapServer(string mapName) => SceneManager.LoadScene(mapName);
}

/// <summary>The items that the current map can hand out, by item id.</summary>
public class ItemManager : NetworkBehaviour
{
    public byte[] spawnableItemIds = new byte[0];
}

public class Keypad : NetworkBehaviour
{
    private string keypadCombo;

    private void Awake() => keypadCombo = NewCombo();

    /// <summary>Four digits, drawn when the keypad's scene loads.</summary>
    protected virtual string NewCombo() => Random.Range(0, 10000).ToString("D4");
}

public class ColoredKeypad : Keypad
{
    /// <summary>Four colours, each one of r, g, b and y.</summary>
    protected override string NewCombo()
    {
        var combo = new char[4];
        for (int i = 0; i < combo.Length; i++) combo[i] = "rgby"[Random.Range(0, 4)];
        return new string(combo);
    }
}

/// <summary>
/// The game's scenes: the world each one holds when it loads. The lobby and the three episode
/// maps have the player, the network manager and the map's items; any other name is an empty
/// world, as a title screen would be.
/// </summary>
internal static class GameScenes
{
    internal static void Build(string scene)
    {
        // The game applies its own frame-rate setting whenever a map loads.
        Application.targetFrameRate = -1;
        switch (scene)
        {
            case "InGame":
                Map(Vector3.zero, 0, 23, 24, 26, 28, 29, 40);
                Make("Environment/Floor", Vector3.zero).AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
                Make("Environment/Forklift", new Vector3(20f, 0f, -2f)).AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 4f);
                Make("Environment/BasketballHoop", new Vector3(20f, 0f, 12f)).AddComponent<CapsuleCollider>().height = 3f;
                Make("Environment/Bench", new Vector3(-6f, 0f, -14f)).AddComponent<CapsuleCollider>().direction = 0;
                Make("Environment/Pipe", new Vector3(8f, 2f, -10f)).AddComponent<CapsuleCollider>().direction = 2;
                Make("Environment/ClueboardTrigger", new Vector3(-4f, 0f, -16f)).AddComponent<BoxCollider>().isTrigger = true;
                Make("Environment/BrokenFence", new Vector3(0f, 0f, 25f)).AddComponent<BoxCollider>().enabled = false;
                GameObject snow = Make("ChristmasManager/activateWhenChristmas/RollableSnow", new Vector3(10f, 0.5f, 0f), GameObject.CreatePrimitive(PrimitiveType.Sphere));
                snow.AddComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 0.5f);
                break;
            case "ZortaganeMapOlan":
                Map(new Vector3(25f, 0f, 5f), 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 19, 41);
                Make("PUZZLE2/ArcadeShopAndJimmysRoom/JimmySituation/JimmySecurityRoomKeypad", new Vector3(-50f, 1f, 18f)).AddComponent<Keypad>();
                Make("Factory/FactoryParent/networked/FirstDoorPuzzle/FactoryDoorKeypad", new Vector3(0f, 1f, -640f)).AddComponent<Keypad>();
                foreach (var (name, position) in new[] { ("Zorty", new Vector3(0f, 0f, 332f)), ("Aminaking", new Vector3(-40f, 0f, 25f)), ("Zmotie", new Vector3(-30f, 0f, 3f)) })
                {
                    GameObject monster = Make("Monsters/" + name, position);
                    monster.AddComponent<CapsuleCollider>();
                    monster.AddComponent<Monster>();
                }
                break;
            case "YozgatMapOlan":
                Map(new Vector3(74.5f, 15f, -402f), 0, 10, 11, 12, 13, 14, 15, 16, 17, 18, 21, 22, 42);
                Make("BerrysCabin/Puzzle/RitualKeypad", new Vector3(0f, 1f, 129f)).AddComponent<Keypad>();
                Make("ColinsCabin/Puzzle/ColoredKeypad", new Vector3(172f, 1f, 51f)).AddComponent<ColoredKeypad>();
                break;
            case "SeagateMapOlan":
                Map(new Vector3(150f, 30f, 0f), 0, 30, 31, 32, 33, 34, 35, 43);
                Make("----------| Environment |----------/Islands/PirateIsland/PirateIsland_Indoor/puzzle/Keypad", new Vector3(140f, 2f, 10f)).AddComponent<Keypad>();
                break;
        }
    }

    internal static void Reset()
    {
        PlayerController.PlayerClient.Value = null;
        InGameUI.IsGamePaused = false;
        ControllerDetector.throwingFocusMultiplier = 1f;
    }

    /// <summary>The network manager, the map's items, and the player at its spawn holding item 0.</summary>
    private static void Map(Vector3 spawn, params byte[] itemIds)
    {
        Make("NetworkManager", Vector3.zero).AddComponent<MultiplayerNetworkManager>();
        Make("ItemManager", Vector3.zero).AddComponent<ItemManager>().spawnableItemIds = itemIds;
        GameObject player = Make("Player", spawn);
        player.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        player.AddComponent<PlayerController>().ItemSlots[0] = itemIds[0];
    }

    /// <summary>Places the object (a new one if none is given) at the path, making the parents it lacks.</summary>
    private static GameObject Make(string path, Vector3 position, GameObject leaf = null)
    {
        int slash = path.LastIndexOf('/');
        Transform parent = null;
        if (slash >= 0)
        {
            string parentPath = path.Substring(0, slash);
            parent = (GameObject.Find(parentPath) ?? Make(parentPath, Vector3.zero)).transform;
        }
        leaf = leaf ?? new GameObject("");
        leaf.name = path.Substring(slash + 1);
        leaf.transform.SetParent(parent, false);
        leaf.transform.position = position;
        return leaf;
    }
}
