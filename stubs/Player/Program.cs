// Stand-in for the Unity player, not Unity itself: loads the main scene through MainScene and runs
// it in simulated frames, from commands read one a line from FILE or standard input:
//   wait S, press KEY, hold KEY S, show, quit   (KEY is a KeyCode name: UpArrow, Return, ...)
// Sounds print as they play; show prints the texts that can be seen and a top view of the maze.
// PlayerPrefs are kept in a file, so unlocked levels stay between runs.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

int seed = Environment.TickCount;
string file = null;
for (int i = 0; i < args.Length; i++) {
    if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
    else file = args[i];
}

UnityEngine.Random.InitState(seed);
PlayerPrefs.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "maze", "PlayerPrefs.txt"));
MainScene.Load();

var input = file == null ? Console.In : new StreamReader(file);
for (string line; (line = input.ReadLine()) != null;) {
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#')) continue;
    if (file != null) Console.WriteLine("> " + line.Trim());
    if (words[0] == "quit") break;
    try {
        switch (words[0]) {
            case "wait":
                Engine.Run(Seconds(words[1]));
                break;
            case "press":
                Hold(Key(words[1]), 0f);
                break;
            case "hold":
                Hold(Key(words[1]), Seconds(words[2]));
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("commands: wait S, press KEY, hold KEY S, show, quit");
                break;
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
        Console.WriteLine("commands: wait S, press KEY, hold KEY S, show, quit (KEY: " + string.Join(", ", Enum.GetNames<KeyCode>().Skip(1)) + ")");
    }
}
PlayerPrefs.Save();

static float Seconds(string word) => float.Parse(word, CultureInfo.InvariantCulture);

static KeyCode Key(string word) => Enum.Parse<KeyCode>(word, true);

// Down for at least one frame, then up
static void Hold(KeyCode key, float seconds)
{
    Input.SetKey(key, true);
    Engine.Step();
    Engine.Run(seconds);
    Input.SetKey(key, false);
    Engine.Step();
}

static void Show()
{
    Console.WriteLine($"-- {Time.time:F2} s");
    var selected = EventSystem.current.currentSelectedGameObject;
    foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>()) {
        if (text.color.a < 0.05f || text.text == "") continue;
        Console.WriteLine((selected != null && text.transform.parent == selected.transform ? "> " : "  ") + text.text);
    }

    var fadeScreen = UnityEngine.Object.FindObjectsOfType<FadeScreen>().Single().GetComponent<Image>();
    var tiles = UnityEngine.Object.FindObjectsOfType<Tile>();
    if (fadeScreen.color.a >= 0.5f) {
        Console.WriteLine("  (the screen is dark)");
        return;
    }
    if (tiles.Length == 0) return;

    // # wall, + partly explored wall, O fully explored wall (its block, or the whole outer ring),
    // . path, P player, E enemy
    int width = tiles.Max(t => t.x) + 1, height = tiles.Max(t => t.y) + 1;
    bool outerRingExplored = tiles.Where(t => t.type == 1 && t.gridBlock == null).All(t => t.smallBlocks.All(b => b.explored));
    var map = new char[width, height];
    foreach (var tile in tiles) {
        bool fullyExplored = tile.gridBlock != null ? tile.gridBlock.isFullyExplored : outerRingExplored;
        map[tile.x, tile.y] = tile.type != 1 ? '.' : fullyExplored ? 'O' : tile.smallBlocks.Any(b => b.explored) ? '+' : '#';
    }
    void Mark(Component thing, char symbol)
    {
        var nearest = tiles.OrderBy(t => (t.transform.position - thing.transform.position).magnitude).First();
        map[nearest.x, nearest.y] = symbol;
    }
    foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Enemy>()) Mark(enemy, 'E');
    foreach (var player in UnityEngine.Object.FindObjectsOfType<Player>()) Mark(player, 'P');

    for (int y = height - 1; y >= 0; y--) {
        Console.WriteLine("  " + string.Concat(Enumerable.Range(0, width).Select(x => map[x, y])));
    }
}
