// The scene that Unity would load, built in code: the game's objects and its inactive prefabs, joined
// as the scene holds them. No game logic lives here.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every object in its constructor; the four fields are the parts the host drives from
/// outside: the game, the name field, and the share and promo buttons.
/// </summary>
public class GameScene
{
    public readonly gameController game;
    public readonly InputField nameField;
    public readonly Share share;
    public readonly brivatraXpromo promo;

    public GameScene()
    {
        Engine.Reset();
        // The cell template handed to the pool below; Player is the tag that objectRadar's queries
        // search for.
        GameObject cell = prefab("cell", "Player");
        cell.AddComponent<SpriteRenderer>();
        cell.AddComponent<Rigidbody2D>();
        var agar = cell.AddComponent<agarObjectController>();
        cell.AddComponent<nameScript>().nameText = make("name", cell).AddComponent<Text>();
        GameObject eater = make("enemyEater", cell, "enemy");
        eater.AddComponent<CircleCollider2D>().isTrigger = true;
        eater.AddComponent<enemyEaterController>();
        agar.playerBoarder = make("boarder", cell).AddComponent<CircleCollider2D>();
        // The attack path points along +x, ahead of the cell's own colliders (radius 0.5).
        agar.attackPath = make("attackPath", cell);
        // These offsets are local to attackPath, which sits at the cell's centre, so they move
        // with it: spawnPoint and directionIndicator are 1 unit ahead, the pivot and first check
        // 0.75, and the other checks 6 and 15.
        agar.spawnPoint = make("spawnPoint", agar.attackPath, x: 1f).transform;
        agar.pathCheckLocation1 = make("pathCheckLocation1", agar.attackPath, x: .75f, y: .5f).transform;
        agar.pathCheckLocation2 = make("pathCheckLocation2", agar.attackPath, x: 6f, y: -.5f).transform;
        agar.pathCheckLocation3 = make("pathCheckLocation3", agar.attackPath, x: 15f, y: -.5f).transform;
        agar.pathPivotPoint = make("pathPivotPoint", agar.attackPath, x: .75f).transform;
        agar.directionIndicator = make("directionIndicator", agar.attackPath, x: 1f).AddComponent<SpriteRenderer>();
        agar.directionIndicator.enabled = false;
        // The Text is added before playerNameTextController because setMass writes through
        // GetComponent<Text>() on this same object; the label starts hidden.
        agar.massText = make("massText", cell);
        agar.massText.AddComponent<Text>();
        agar.massNameScript = agar.massText.AddComponent<playerNameTextController>();
        agar.massText.SetActive(false);

        GameObject food = prefab("food", "eatableObject");
        food.AddComponent<SpriteRenderer>();
        food.AddComponent<CircleCollider2D>().isTrigger = true;
        food.AddComponent<eatableObjectController>();
        food.AddComponent<Animator>();
        food.AddComponent<animatorController>();

        GameObject ejectedMass = prefab("ejectedMass", "eatableObject");
        // Drag 10 scales velocity by 1/(1 + 10·dt) each step, about 0.857 at 60 frames a second. A
        // blob moving at 20 units/s with no other force slows to about 17.1 after one frame and to
        // under 1 after 20.
        ejectedMass.AddComponent<Rigidbody2D>().drag = 10f;
        ejectedMass.AddComponent<CircleCollider2D>().isTrigger = true;
        make("sprite", ejectedMass).AddComponent<SpriteRenderer>();

        GameObject virus = prefab("virus", "virus");
        // The collider keeps radius 0.5, and circles scale by the larger of x and y, so the virus
        // reaches 3 units from its centre.
        virus.transform.localScale = new Vector3(6f, 6f, 1f);
        virus.AddComponent<CircleCollider2D>();

        make("ObjectRadar").AddComponent<objectRadar>();
        // The name must stay GameController: nameScript finds this object with GameObject.Find
        // under that name to read the typed name.
        GameObject controller = make("GameController");
        game = controller.AddComponent<gameController>();
        var pool = controller.AddComponent<poolManager>();
        pool.player = cell;
        pool.eatableObject = food;
        pool.ejectedMass = ejectedMass;
        pool.virus = virus;
        controller.AddComponent<adController>();

        GameObject mainCamera = make("Main Camera");
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        mainCamera.AddComponent<Camera>().orthographicSize = 50f;
        mainCamera.AddComponent<cameraController>();
        make("AI").AddComponent<enemyAiController_2>();

        // mapSize still holds its initial 600 here, so edge is 300. The right wall, for example,
        // is a 1×600 box centred at (300, 0) that spans x 299.5 to 300.5.
        float size = game.mapSize, edge = size / 2f;
        GameObject background = make("Background");
        background.transform.localScale = new Vector3(size, size, 1f);
        background.AddComponent<SpriteRenderer>();
        background.AddComponent<backgroundColorChanger>();
        foreach (var (x, y, width, height) in new[] { (edge, 0f, 1f, size), (-edge, 0f, 1f, size), (0f, edge, size, 1f), (0f, -edge, size, 1f) })
            make("wall", null, "wall", x, y).AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        GameObject boundary = make("Boundary");
        var bounds = boundary.AddComponent<BoxCollider2D>();
        bounds.size = new Vector2(size + 100f, size + 100f);
        bounds.isTrigger = true;
        boundary.AddComponent<destroyBoundry>();

        game.menu = make("Menu");
        // The same InputField goes to gameController and is kept here: the host's name command
        // writes it, and nameScript reads it through gameController when it names a player cell.
        game.nameField = nameField = make("NameField", game.menu).AddComponent<InputField>();
        GameObject controls = make("Controls"), watermark = make("Watermark");
        watermark.SetActive(false);
        share = make("ShareButton").AddComponent<Share>();
        share.objectsToDisable = new[] { controls };
        share.objectsToEnable = new[] { watermark };
        GameObject promoRoot = make("Promo");
        promo = promoRoot.AddComponent<brivatraXpromo>();
        promo.promoObject = make("PromoButton", promoRoot);
        promo.utmContent = "cel_menu";
    }

    /// <summary>
    /// Because worldPositionStays is false, the local values are kept, so x and y are offsets from
    /// the parent, or world coordinates when there is no parent.
    /// </summary>
    static GameObject make(string name, GameObject parent = null, string tag = "Untagged", float x = 0f, float y = 0f)
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.SetParent(parent ? parent.transform : null, false);
        o.transform.localPosition = new Vector3(x, y, 0f);
        return o;
    }

    static GameObject prefab(string name, string tag)
    {
        GameObject o = make(name, null, tag);
        o.SetActive(false);
        return o;
    }
}
