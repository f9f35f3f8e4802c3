/*
 * Drives the game's scene one fixed frame at a time and checks its behaviour end to end, from
 * start-up spawning through play, eating, ads, sharing and labels. Each test gets a fresh instance
 * whose constructor resets static input and platform state, sends persistent data to its own temp
 * folder, seeds the random generator and builds a new scene. Dispose then fails the test if any
 * script threw. Helpers empty the map, step frames, spawn cells and start play, and most tests
 * begin with empty so start-up spawns don't get in the way. Tests run one at a time because they
 * share static engine state.
 */
using System;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's jobs, each through the example's scene, and the rules they rest on.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A new GUID folder for each instance keeps files saved by one test, such as the share
    /// screenshot, out of another; the share test expects exactly one png there.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "cel-tests", Guid.NewGuid().ToString());
    GameScene scene;

    public GameTests()
    {
        // Static engine state outlives the instance, so it is reset before the scene is built: not
        // the editor, no network, pointer up, no started intent.
        Application.persistentDataPath = dataPath;
        Application.isEditor = false;
        Application.internetReachability = NetworkReachability.NotReachable;
        Input.mouseButtons[0] = false;
        AndroidJavaClass.currentActivity.startedIntent = null;
        load();
    }

    // A script's exception fails the test that caused it.
    public void Dispose() => Assert.Empty(Engine.exceptions);

    void load()
    {
        // A fixed seed before the scene is built makes whatever the scene draws from Random repeat
        // from run to run.
        Random.InitState(7);
        // Also called mid-test to stand for a restart: the scene is new but PlayerPrefs, such as
        // the AI level, stay.
        scene = new GameScene();
    }

    /// <summary>Runs the first frame with nothing spawned on the map.</summary>
    void empty()
    {
        // Counts are zeroed before the first frame; the first test shows start-up spawning
        // happening in that frame.
        scene.game.aiCount = scene.game.eatableObjectCount = scene.game.virusCount = 0;
        run(0.02f);
    }

    static void run(float seconds, int framesPerSecond = 60)
    {
        // Frames are rounded: 0.02 s at 60 fps is 1.2, so one frame, and 9.5 s is 570 frames, each
        // advancing 1/framesPerSecond.
        for (int frame = 0; frame < Math.Round(seconds * framesPerSecond); frame++)
            Engine.RunFrame(1f / framesPerSecond);
    }

    /// <summary>
    /// Re-read on every use because splits and merges change the set; play takes the first entry as
    /// the player.
    /// </summary>
    agarObjectController[] pieces => objectRadar.current.getAllPlayerControllersByID(scene.game.playerID);

    /// <summary>
    /// Pools keep their inactive objects, so only active ones count as being in the world.
    /// </summary>
    static int active(System.Collections.Generic.List<GameObject> pool) => pool.Count(o => o.activeInHierarchy);

    static agarObjectController cell(float x, float y, float mass)
    {
        // Mass is set after spawning, overriding what the spawn gave; these cells are not the
        // player's and steer themselves, as the AI test shows.
        var cell = poolManager.current.SpawnPlayer(new Vector3(x, y, 0f)).GetComponent<agarObjectController>();
        cell.mass = mass;
        return cell;
    }

    agarObjectController play(float mass)
    {
        // startGame gives mass 10, so position and mass are set afterwards to let each test pick
        // them.
        scene.game.startGame();
        agarObjectController player = pieces[0];
        player.transform.position = Vector3.zero;
        player.mass = mass;
        return player;
    }

    [Fact]
    public void StartFillsTheWorldAndPlaySpawnsTheNamedPlayerWhomTheCameraFollows()
    {
        run(0.02f);
        // The AI cells are all cells outside the player's ID.
        Assert.Equal(scene.game.aiCount, objectRadar.current.getOtherPlayerControllersByID(scene.game.playerID).Length);
        Assert.Equal(scene.game.eatableObjectCount, active(poolManager.current.eatableObjects));
        Assert.Equal(scene.game.virusCount, active(poolManager.current.viruses));

        scene.nameField.text = "Bob";
        scene.game.startGame();
        agarObjectController player = Assert.Single(pieces);
        Assert.Equal(("inGame", 10f, "Bob"), (scene.game.gameState, player.mass, player.playerName));
        Assert.False(scene.game.menu.activeSelf);
        run(1f);
        Vector3 camera = GameObject.Find("Main Camera").transform.position;
        // Only x and y are compared; within 3 units after one second means the camera has caught
        // up with the player.
        Assert.True(((Vector2)(camera - player.transform.position)).magnitude < 3f);
    }

    [Fact]
    public void AHeldPointerMovesEveryPieceThatWay()
    {
        empty();
        // A 40 split gives two pieces of 20, so the check covers more than one piece.
        play(40f).split();
        var start = pieces.Select(p => p.transform.position).ToArray();
        // 100 pixels above screen centre points straight up; each piece must move more than 10 up
        // and over three times as far up as sideways.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f + 100f, 0f);
        Input.mouseButtons[0] = true;
        run(1f);
        Assert.Equal(2, pieces.Length);
        Assert.All(pieces.Select((p, i) => p.transform.position - start[i]), moved => Assert.True(moved.y > 10f && moved.y > 3f * Mathf.Abs(moved.x)));
    }

    [Fact]
    public void SplitHalvesPiecesOverTwentyUpToFiveAndMergesBackAfterTwentySeconds()
    {
        empty();
        agarObjectController player = play(20f);
        // A direction is set first so split has somewhere to throw the new piece; at mass 20
        // nothing splits, as it needs more than 20.
        player.goToDirection(Vector3.right);
        scene.game.split();
        Assert.Single(pieces);

        player.mass = 40f;
        scene.game.split();
        agarObjectController piece = pieces.Single(p => p != player);
        Assert.Equal(20f, player.mass, 0.1f);
        Assert.Equal(20f, piece.mass, 0.2f);
        Assert.True(piece.transform.position.x > player.transform.position.x);

        // Locked for 20 s: pieces of one cell overlap without merging.
        player.goToDirection(Vector3.zero);
        // Both are stopped, and after 2 s the piece is put onto the player: at 17 s they are still
        // two, by 21 s they are one, a bit under 40 after decay.
        piece.goToDirection(Vector3.zero);
        run(2f);
        piece.transform.position = player.transform.position;
        run(15f);
        Assert.Equal(2, pieces.Length);
        run(4f);
        agarObjectController merged = Assert.Single(pieces);
        Assert.True(merged.mass > 33f);

        // A piece splits only while its cell has fewer than 5 pieces: 1, 2, 4, 8, then no more.
        merged.mass = 1000f;
        // Four calls: 1→2, 2→4, 4→8, and the fourth finds 8 pieces, not under 5, so the count
        // stays 8.
        for (int i = 0; i < 4; i++)
        {
            scene.game.split();
            run(0.5f);
        }
        Assert.Equal(8, pieces.Length);
    }

    [Fact]
    public void EjectLosesFourAheadAndEatingThePelletGivesItBack()
    {
        empty();
        agarObjectController player = play(15f);
        player.goToDirection(Vector3.right);
        // At 15 eject does nothing: no mass lost and no pellet.
        scene.game.eject();
        Assert.Equal((15f, 0), (player.mass, active(poolManager.current.ejectedMasses)));

        player.mass = 20f;
        scene.game.eject();
        Assert.Equal(16f, player.mass);
        GameObject pellet = poolManager.current.ejectedMasses.Single(o => o.activeInHierarchy);
        run(0.3f);
        // The pellet is thrown ahead, more than 5 units past the player within 0.3 s.
        Assert.True(pellet.transform.position.x > player.transform.position.x + 5f);
        run(2f);
        Assert.False(pellet.activeInHierarchy);
        // The player, still heading right, eats the pellet again, getting back close to 20 less
        // decay.
        Assert.True(player.mass > 19f);
    }

    [Fact]
    public void ACellEatsFoodAndCellsUnderFourFifthsOfItsMassButNotBiggerOnes()
    {
        empty();
        agarObjectController eater = cell(0f, 0f, 100f);
        GameObject food = poolManager.current.SpawnEatableObject(Vector3.zero);
        run(0.1f);
        Assert.False(food.activeInHierarchy);
        // About 100 + 4 for the food, with decay inside the tolerance.
        Assert.Equal(104f, eater.mass, 0.6f);

        agarObjectController small = cell(0f, 0f, 70f);
        run(0.02f);
        Assert.False(small.gameObject.activeInHierarchy);
        // 70 is under four fifths of about 103.5, so its whole mass is added: 103.5 + 70 = 173.5;
        // 150 is not eaten and leaves the mass alone.
        Assert.Equal(173.5f, eater.mass, 0.1f);
        agarObjectController large = cell(0f, 0f, 150f);
        run(0.2f);
        Assert.True(large.gameObject.activeInHierarchy);
        Assert.Equal(173.5f, eater.mass, 0.1f);

        // From a total of 500 on, food is still eaten but gives nothing.
        large.transform.position = new Vector3(100f, 0f, 0f);
        run(0.02f);
        // The large cell is moved away first so it can't eat the eater while food is tested above
        // 500.
        eater.mass = 600f;
        food = poolManager.current.SpawnEatableObject(Vector3.zero);
        run(0.02f);
        Assert.False(food.activeInHierarchy);
        // At most 600, as food adds nothing and decay can only lower it.
        Assert.True(eater.mass <= 600f);
    }

    [Fact]
    public void ACellLosesOneTwoHundredthOfItsMassEachSecond()
    {
        empty();
        agarObjectController decaying = cell(0f, 0f, 100f);
        run(9.5f);
        // 570 frames yet ten steps of 0.995: 100 × 0.995^10 ≈ 95.11, so decay comes in
        // whole-second steps and ten of them land inside 9.5 s.
        Assert.Equal(100f * MathF.Pow(0.995f, 10), decaying.mass, 0.01f);
    }

    [Fact]
    public void ALargerCellRunningOverAVirusShedsPiecesAndTheVirusGoes()
    {
        empty();
        GameObject virus = poolManager.current.SpawnVirus(Vector3.zero), otherVirus = poolManager.current.SpawnVirus(new Vector3(40f, 0f, 0f));
        agarObjectController big = cell(0f, 0f, 300f), small = cell(40f, 0f, 100f);
        run(0.1f);
        Assert.False(virus.activeInHierarchy);
        // Rounded and sorted masses of every piece under the big cell's ID: 125 + 3 × 25 + 2 × 50
        // = 300.
        var masses = objectRadar.current.getAllPlayerControllersByID(big.getID()).Select(p => (int)Math.Round(p.mass)).OrderBy(m => m);
        // The cell keeps 125, less the decay that follows in the same frame.
        Assert.Equal(new[] { 25, 25, 25, 50, 50, 124 }, masses);

        // The 100 cell sits on the second virus yet neither bursts it nor splits.
        Assert.True(otherVirus.activeInHierarchy);
        Assert.Single(objectRadar.current.getAllPlayerControllersByID(small.getID()));
    }

    [Fact]
    public void TheAIGoesForFoodFleesABiggerCellAndChasesASmallerOneWithALevelKeptAcrossARestart()
    {
        empty();
        agarObjectController hungry = cell(0f, 0f, 20f);
        poolManager.current.SpawnEatableObject(new Vector3(0f, 10f, 0f));
        run(1.2f);
        // Food 10 units above turns the cell upward.
        Assert.True(hungry.direction.normalized.y > 0.9f);

        // Score 60 raises the level from 0 to 3, which a restart keeps: it takes 1 to flee and 2 to chase.
        hungry.gameObject.SetActive(false);
        // One second of play at score 60 stores level 3 in PlayerPrefs, which the following load
        // keeps.
        play(60f);
        run(1f);
        Assert.Equal(3, PlayerPrefs.GetInt("AILevel"));
        load();
        empty();
        // The prey has a 200 cell 12 above and should flee down; the hunter has a 20 cell 25 above
        // and should chase up.
        agarObjectController prey = cell(0f, 0f, 20f), hunter = cell(-150f, 0f, 100f);
        cell(0f, 12f, 200f);
        cell(-150f, 25f, 20f);
        run(1.5f);
        Assert.True(prey.direction.normalized.y < -0.9f);
        Assert.True(hunter.direction.normalized.y > 0.9f);
    }

    [Fact]
    public void SpawningReusesAnInactiveObjectAndMakesANewOneWhenAllAreInUse()
    {
        empty();
        var viruses = poolManager.current.viruses;
        // The virus pool starts with 30 objects.
        Assert.Equal(30, viruses.Count);
        GameObject first = poolManager.current.SpawnVirus(Vector3.zero);
        Assert.Same(viruses[0], first);
        first.SetActive(false);
        Assert.Same(first, poolManager.current.SpawnVirus(Vector3.zero));
        // first is active again, so 29 inactive objects serve 29 spawns and the last spawn adds a
        // 31st.
        for (int i = 0; i < 30; i++)
            poolManager.current.SpawnVirus(Vector3.zero);
        Assert.Equal(31, viruses.Count);
    }

    [Fact]
    public void WhenThePlayerIsGoneAnAdAndTheEndFollowAndTheMenuIsBack()
    {
        empty();
        // 30 s at 10 fps passes the ad's start delay so the end-of-game ad is allowed.
        run(30f, 10);
        agarObjectController player = play(10f);
        run(1f);
        player.gameObject.SetActive(false);
        run(0.5f);
        // Half a second after the player is gone the end is prepared with no ad yet; a second
        // later the ad has shown and the menu is back.
        Assert.Equal(("onEndGamePrepare", 0), (scene.game.gameState, Heyzap.HZInterstitialAd.shown));
        run(1f);
        Assert.Equal(("onMenu", 1), (scene.game.gameState, Heyzap.HZInterstitialAd.shown));
        Assert.True(scene.game.menu.activeSelf);
    }

    [Fact]
    public void AdsWaitThirtySecondsFromStartThenComeAtMostOnceAMinute()
    {
        empty();
        Assert.True(Heyzap.HeyzapAds.started);
        // Right at start no ad shows; at 29 s still none.
        adController.current.showAd();
        run(29f, 10);
        adController.current.showAd();
        Assert.Equal(0, Heyzap.HZInterstitialAd.shown);
        // At 30.5 s one ad shows, and a second call in the same frame is refused.
        run(1.5f, 10);
        adController.current.showAd();
        adController.current.showAd();
        Assert.Equal(1, Heyzap.HZInterstitialAd.shown);
        // At 89.5 s, under a minute since the last ad, none; at 91 s the second shows.
        run(59f, 10);
        adController.current.showAd();
        Assert.Equal(1, Heyzap.HZInterstitialAd.shown);
        run(1.5f, 10);
        adController.current.showAd();
        Assert.Equal(2, Heyzap.HZInterstitialAd.shown);
    }

    [Fact]
    public void ShareSwapsTheUIForTheCaptureSavesAPngAndSendsTheScore()
    {
        empty();
        GameObject controls = GameObject.Find("Controls");
        scene.game.score = 42;
        // Two calls before a frame still give one png and one analytics event.
        scene.share.share();
        scene.share.share();
        Assert.Equal((false, true), (controls.activeSelf, scene.share.objectsToEnable[0].activeSelf));
        // The frame takes the capture, then puts the UI back.
        run(0.02f);
        Assert.Equal((true, false), (controls.activeSelf, scene.share.objectsToEnable[0].activeSelf));
        byte[] png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(dataPath, "*.png")));
        // The first four bytes of the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        AndroidJavaObject intent = AndroidJavaClass.currentActivity.startedIntent;
        Assert.Equal(("android.intent.action.SEND", "image/png"), (intent.action, intent.type));
        Assert.Contains("score on #celgame: 42", (string)intent.extras["android.intent.extra.TEXT"]);
        Assert.Equal(("shareButtonTab", (float?)42f), Assert.Single(GameAnalytics.events));

        // The editor has no activity: the screenshot is only saved.
        Application.isEditor = true;
        AndroidJavaClass.currentActivity.startedIntent = null;
        scene.share.share();
        run(0.02f);
        Assert.Null(AndroidJavaClass.currentActivity.startedIntent);
    }

    [Fact]
    public void ThePromoShowsOnlyOnWifiRecheckedEveryFiveSecondsAndOpensTheStore()
    {
        empty();
        Assert.False(scene.promo.promoObject.activeSelf);
        // Reachability is checked every 5 s: not yet at 4.5 s, shown at 5.5 s, hidden again at
        // 10.5 s on mobile data.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        run(4.5f);
        Assert.False(scene.promo.promoObject.activeSelf);
        run(1f);
        Assert.True(scene.promo.promoObject.activeSelf);
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        run(5f);
        Assert.False(scene.promo.promoObject.activeSelf);

        scene.promo.onPromoButtonPress();
        // The store link carries a tracking parameter naming the menu as its source.
        Assert.EndsWith("utm_content%3Dcel_menu", Application.openedURL);
        Assert.Equal(("xPromoButtonPress", (float?)null), Assert.Single(GameAnalytics.events));
    }

    [Fact]
    public void TheBackgroundFadesTowardsANewRandomColourEveryFourSeconds()
    {
        empty();
        SpriteRenderer background = GameObject.Find("Background").GetComponent<SpriteRenderer>();
        // For the first 4 s the colour stays at its start, red 1 and alpha 0.1.
        run(3.9f);
        Assert.Equal((1f, 0.1f), (background.color.r, background.color.a));
        run(2f);
        Color halfway = background.color;
        Assert.Equal(0.1f, halfway.a, 0.001f);
        // By 5.9 s red has moved but alpha is kept; a second later red has moved further.
        Assert.NotEqual(1f, halfway.r);
        run(1f);
        Assert.NotEqual(halfway.r, background.color.r);
    }

    [Fact]
    public void FoodTakesANewRandomColourEachTimeItIsEnabled()
    {
        empty();
        GameObject food = poolManager.current.SpawnEatableObject(Vector3.zero);
        Color first = food.GetComponent<SpriteRenderer>().color;
        food.SetActive(false);
        // The same pooled object comes back, with a different colour.
        Assert.Same(food, poolManager.current.SpawnEatableObject(Vector3.zero));
        Assert.NotEqual(first.r, food.GetComponent<SpriteRenderer>().color.r);
    }

    [Fact]
    public void TheAnimatorStopsOutOfViewAndWhenZoomedOutPastTheMaximum()
    {
        empty();
        GameObject food = poolManager.current.SpawnEatableObject(Vector3.zero);
        Animator animator = food.GetComponent<Animator>();
        run(0.02f);
        // At x 200 the food is out of view, so its animator stops; back at the origin it runs
        // again.
        food.transform.position = new Vector3(200f, 0f, 0f);
        run(0.02f);
        Assert.False(animator.enabled);
        food.transform.position = Vector3.zero;
        run(0.02f);
        Assert.True(animator.enabled);

        food.transform.position = new Vector3(200f, 0f, 0f);
        run(0.02f);
        // Zoomed out to 150 the food is in view yet past the maximum, so the animator stays off
        // and the scale set to 0.5 is back to 1.
        GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize = 150f;
        food.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        food.transform.position = Vector3.zero;
        run(0.02f);
        Assert.Equal((false, 1f), (animator.enabled, food.transform.localScale.x));
    }

    [Fact]
    public void AnObjectLeavingTheBoundaryIsDestroyedWithItsWholeRoot()
    {
        empty();
        agarObjectController leaving = cell(0f, 0f, 20f), staying = cell(300f, 0f, 20f);
        Collider2D eater = leaving.GetComponentInChildren<CircleCollider2D>();
        run(0.1f);
        // x 400 lies past the boundary while x 300 stays inside.
        leaving.transform.position = new Vector3(400f, 0f, 0f);
        run(0.1f);
        // Unity's destroyed-object equality: the cell and its child collider are both gone, so the
        // whole root was destroyed.
        Assert.True(leaving == null && eater == null);
        Assert.True(staying);
    }

    [Fact]
    public void CellsShowTheirNamesAndThePlayerItsMass()
    {
        empty();
        agarObjectController ai = cell(50f, 0f, 20f);
        // An AI cell shows a name, and it is not empty.
        Assert.Equal(ai.playerName, ai.GetComponent<nameScript>().nameText.text);
        Assert.NotEmpty(ai.playerName);

        scene.nameField.text = "Zed";
        agarObjectController player = play(40f);
        player.split();
        // 30.5 is shown as "30", as the label drops the fraction.
        player.mass = 30.5f;
        run(0.1f);
        // Every piece carries the name from the field, also on its label.
        Assert.All(pieces, p => Assert.Equal(("Zed", "Zed"), (p.playerName, p.GetComponent<nameScript>().nameText.text)));
        Text label = player.massText.GetComponent<Text>();
        Assert.True(player.massText.activeSelf);
        Assert.Equal("30", label.text);
    }
}
