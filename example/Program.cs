// The start: it does the host's part that Unity would play. It builds the scene, runs the frames at
// 60 a second, and turns typed commands into the player's input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// Sets the data folder before the scene is built, builds GameScene, runs one simulated second, and
// then reads one command per line until input ends or quit is typed. A command either sets pointer
// state that gameController reads on later frames, calls a game or button method at once, or
// advances time. wait runs whole frames of 1/60 s through run, which then prints a report, and
// share runs a single frame. Without wait, play, split and eject take effect but no frame passes.
Application.persistentDataPath = Path.GetFullPath("data");
var scene = new GameScene();
Console.WriteLine("commands: name TEXT, play, aim X Y, release, split, eject, wait SECONDS, share, wifi on|off, promo, quit");
run(1f);
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.FirstOrDefault() ?? "";
    // This is the rest of the line after the first word, so "name  Big Blob " gives "Big Blob".
    // The Trim before Substring makes the command start at index 0.
    string text = line.Trim().Substring(command.Length).Trim();
    // Words that don't parse become NaN, which aim rejects; the invariant culture makes "1.5"
    // parse on any locale.
    float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
    if (command == "quit")
        break;
    else if (command == "name")
        scene.nameField.text = text;
    else if (command == "play")
        scene.game.startGame();
    else if (command == "aim" && numbers.Length == 2 && !numbers.Any(float.IsNaN))
    {
        // These are offsets from the screen centre, which gameController subtracts again, so "aim
        // 30 -20" steers each player piece toward (30, -20). The button stays held until release.
        Input.mousePosition = new Vector3(Screen.width / 2f + numbers[0], Screen.height / 2f + numbers[1], 0f);
        Input.mouseButtons[0] = true;
    }
    else if (command == "release")
        Input.mouseButtons[0] = false;
    else if (command == "split")
        scene.game.split();
    else if (command == "eject")
        scene.game.eject();
    else if (command == "wait" && numbers.Length == 1 && numbers[0] >= 0f)
        run(numbers[0]);
    else if (command == "share")
    {
        scene.share.share();
        Engine.RunFrame(1f / 60f);
        string file = new DirectoryInfo(Application.persistentDataPath).GetFiles("*.png").OrderBy(f => f.LastWriteTime).LastOrDefault()?.FullName;
        Console.WriteLine($"screenshot: {file}; intent: {AndroidJavaClass.currentActivity.startedIntent?.extras["android.intent.extra.TEXT"]}");
    }
    else if (command == "wifi" && (text == "on" || text == "off"))
        Application.internetReachability = text == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    else if (command == "promo")
    {
        // The button can only be pressed while it is shown.
        if (scene.promo.promoObject.activeInHierarchy)
            scene.promo.onPromoButtonPress();
        Console.WriteLine(scene.promo.promoObject.activeInHierarchy ? "opened: " + Application.openedURL : "the promo is hidden");
    }
    else if (command != "")
        Console.WriteLine("unknown command: " + line.Trim());
}

void run(float seconds)
{
    // The frame count is rounded, so wait 0.5 runs 30 frames and wait 0.005 runs none but still
    // prints the report.
    for (int frame = 0; frame < Math.Round(seconds * 60f); frame++)
        Engine.RunFrame(1f / 60f);
    var pieces = objectRadar.current.getAllPlayerControllersByID(scene.game.playerID);
    poolManager pool = poolManager.current;
    Console.WriteLine($"t={Time.time:F1}s state {scene.game.gameState}, score {scene.game.score}, AI level {PlayerPrefs.GetInt("AILevel")}");
    Console.WriteLine($"  player: {string.Join(", ", pieces.Select(p => $"{p.playerName} {p.mass:F1}"))} (total {pieces.Sum(p => p.mass):F1})");
    Console.WriteLine($"  AI cells {objectRadar.current.getOtherPlayerControllersByID(scene.game.playerID).Length}, food {pool.eatableObjects.Count(o => o.activeInHierarchy)}, viruses {pool.viruses.Count(o => o.activeInHierarchy)}, ads shown {Heyzap.HZInterstitialAd.shown}, analytics events {GameAnalyticsSDK.GameAnalytics.events.Count}");
}
