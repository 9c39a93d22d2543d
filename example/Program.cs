// Plays the Unity player's part: builds the scene that the Unity scene, prefabs and assets would hold,
// runs about 60 frames a second and applies one command from standard input after a frame.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Builds the game's scene from stub engine objects, then runs frames until a quit command,
// applying text commands that a background task queues from standard input. Objects made with Add
// or the one-argument GameObject constructor join the scene at once, while the two-argument
// constructor makes prefabs whose build callback runs only when the game instantiates them. The
// optional first argument seeds Random, so the random values repeat between runs with the same
// seed.
if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));

// Creates a named scene object under parent's object, or at the root when parent is null, and
// returns a new T on it.
T Add<T>(Component parent, string name) where T : Component, new()
{
    var g = new GameObject(name);
    g.transform.parent = parent?.transform;
    return g.AddComponent<T>();
}

var network = Add<NetworkManager>(null, "NetworkManager");
network.gameObject.AddComponent<UnityTransport>();

var launcher = Add<NetworkLauncher>(null, "LANSettingCanvas");
launcher.ipInputField = Add<TMP_InputField>(launcher, "IP");
launcher.hostButton = Add<Button>(launcher, "Host");
launcher.clientButton = Add<Button>(launcher, "Join");
launcher.statusText = Add<TMP_Text>(launcher, "Status");

var logger = Add<UILogger>(null, "Log");
logger.logText = Add<TMP_Text>(logger, "LogText");
Add<Button>(logger, "Clear").onClick.AddListener(logger.ClearLog);

var database = Add<ItemDatabase>(null, "ItemDatabase");
database.allItems = new[] { "wood", "stone" }.Select(code => new Item
{
    itemCode = code,
    itemName = code,
    icon = new Sprite { name = code + "Icon" },
    worldIcon = new Sprite { name = code + "World" },
}).ToArray();
// Stone stacks to 4, so a pick-up of its 5 fills one slot and puts 1 in the next; wood keeps
// Item's default.
database.allItems[1].maxStack = 4;

var actions = Add<ServerInventoryActions>(null, "ServerInventoryActions");
// With a NetworkObject, the actions object is spawned by StartHost together with every other
// unspawned networked object in the scene.
actions.gameObject.AddComponent<NetworkObject>();
void BuildDroppedItem(GameObject g)
{
    g.AddComponent<NetworkObject>();
    g.AddComponent<SpriteRenderer>();
    g.AddComponent<Collider2D>();
    g.AddComponent<WorldDroppedItem>();
}
actions.WorldDroppedItemPrefab = new GameObject("WorldDroppedItem", BuildDroppedItem);

var spawner = Add<PlayerSpawner>(null, "PlayerSpawner");
spawner.spawnPoints = new[] { new GameObject("Spawn0").transform, new GameObject("Spawn1").transform };
spawner.spawnPoints[1].position = new Vector3(4, 0, 0);
// Wood (3) lies at (2, 0), 2 units right of Spawn0, and stone (5) lies at (6, 0), right of Spawn1.
foreach (var (name, code, quantity, spawnPoint) in new[] { ("Wood", "wood", 3, 0), ("Stone", "stone", 5, 1) })
{
    var item = new GameObject(name);
    BuildDroppedItem(item);
    item.transform.position = spawner.spawnPoints[spawnPoint].position + new Vector3(2, 0, 0);
    item.GetComponent<WorldDroppedItem>().Setup(code, quantity);
}

// Storage starts inactive, which hides its four slots from Find, Show and the player loop until
// the game activates it.
var inventoryUI = new GameObject("InventoryUI", g =>
{
    var manager = g.AddComponent<InventoryManager>();
    var storage = Add<InventoryBackground>(manager, "Storage");
    storage.InventoryManager = g;
    storage.gameObject.SetActive(false);
    manager.slots = Enumerable.Range(0, 4).Select(i =>
    {
        var slot = Add<InventorySlot>(storage, "Slot" + i);
        slot.InventoryManager = g;
        slot.icon = slot.gameObject.AddComponent<Image>();
        slot.quantityText = Add<TMP_Text>(slot, "Quantity" + i);
        return slot;
    }).ToArray();
});

var stats = new EntityCore();
spawner.playerPrefab = new GameObject("Player", g =>
{
    g.AddComponent<NetworkObject>();
    var controller = g.AddComponent<PlayerController>();
    controller.rb = g.AddComponent<Rigidbody2D>();
    g.AddComponent<Collider2D>();
    controller.runtimeStats = stats;
    controller.topPart = Add<Animator>(controller, "Top");
    controller.bottomPart = Add<Animator>(controller, "Bottom");
    g.AddComponent<PlayerMovement>();
    var inventory = g.AddComponent<PlayerInventory>();
    inventory.InventoryUI = inventoryUI;
    inventory.WorldDroppedItemPrefab = actions.WorldDroppedItemPrefab;
    g.AddComponent<ClientNetworkTransform>();
    g.AddComponent<ClientNetworkAnimator>();
    g.AddComponent<PlayerMining>();
});

var commands = new ConcurrentQueue<string>();
Task.Run(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
    // ReadLine gives null once input ends, and the queued quit then stops the frame loop.
    commands.Enqueue("quit");
});

for (int wait = 0; ; Thread.Sleep(16))
{
    PlayerLoop.Frame();
    // Clearing after each frame makes a key press last one frame: it is set after frame n, seen by
    // GetKeyDown in frame n+1 and cleared after it.
    Input.down = null;
    // wait 3 skips three frames, so the next command comes four frames after it instead of one.
    if (wait > 0)
    {
        wait--;
        continue;
    }
    if (!commands.TryDequeue(out string command)) continue;
    string[] word = command.Split(' ', 3);
    GameObject target = word.Length > 1 ? GameObject.Find(word[1]) : null;
    switch (word[0])
    {
        case "type": target.GetComponent<TMP_InputField>().text = word[2]; break;
        case "click": target.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData()); break;
        case "key": Input.down = Enum.Parse<KeyCode>(word[1]); break;
        case "axis": Input.axes[word[1]] = float.Parse(word[2]); break;
        case "wait": wait = int.Parse(word[1]); break;
        // The sender id is the third word, or 0 when it is left out, so "pickup Wood 1" asks as
        // client 1.
        case "pickup": ServerInventoryActions.Instance.PickupItemServerRpc(target?.GetComponent<NetworkObject>(), new ServerRpcParams { Receive = { SenderClientId = ulong.Parse(word.ElementAtOrDefault(2) ?? "0") } }); break;
        case "show": Show(); break;
        case "quit": return;
    }
}

// A line for each active object that shows something: text, a sprite, a body's position or animator values.
void Show()
{
    foreach (var g in PlayerLoop.Active)
    {
        var sprite = g.GetComponent<Image>()?.sprite ?? g.GetComponent<SpriteRenderer>()?.sprite;
        var animator = g.GetComponent<Animator>();
        // The first non-null of these is shown, so an object with a text shows only that text, and
        // an empty text leaves the object out.
        string shown = g.GetComponent<TMP_Text>()?.text.TrimEnd('\n').Replace("\n", " | ")
            ?? g.GetComponent<TMP_InputField>()?.text
            ?? (sprite != null ? $"{sprite.name} at {(Vector2)g.transform.position}" : null)
            ?? g.GetComponent<Rigidbody2D>()?.position.ToString()
            ?? (animator != null ? string.Join(" ", animator.floats.Select(f => $"{f.Key}={f.Value}")) : null);
        if (!string.IsNullOrEmpty(shown)) Console.WriteLine($"{g.name}: {shown}");
    }
}
