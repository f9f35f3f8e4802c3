/*
 * Drives one blob. It drifts along a direction vector, grows with added mass, shrinks by a slow
 * periodic decay, and sets its scale, drag and draw order from its mass. Blobs that share an
 * agarID form one team: splitting, ejecting and virus splits spawn pooled bodies through
 * poolManager, and splitedStart copies the parent's ID, color and name into each of them.
 * objectRadar supplies the team lists, from which makeChildList finds the team's total mass and
 * its heaviest member; these drive drag and pull smaller members toward larger ones. A border
 * collider keeps new split pieces apart and uneatable until a remerge timer runs out.
 */
using UnityEngine;

public class agarObjectController : MonoBehaviour
{
    public string agarID = string.Empty;
    public GameObject playerPrefab;
    public Collider2D playerBoarder;

    SpriteRenderer spriteRenderer;
    Rigidbody2D rb;

    [HideInInspector]
    public Vector3 direction;

    agarObjectController[] childList;
    agarObjectController agarParent;
    objectRadar radar;
    nameScript nameScript;
    public playerNameTextController massNameScript;
    /// <summary>
    /// Team mass. makeChildList sums it over childList, and FixedUpdate sets it equal to mass
    /// whenever childList is empty.
    /// </summary>
    public float totalMass = 1f;
    public float mass = 1f;
    /// <summary>
    /// Mass at the last rescale; updateSize does nothing while mass still equals it.
    /// </summary>
    float massPrevious = 1f;
    public GameObject massText;
    public GameObject ejectedMass;

    //attackPath
    public GameObject attackPath;
    public Transform spawnPoint;
    public Transform pathCheckLocation1;
    public Transform pathCheckLocation2;
    public Transform pathCheckLocation3;
    public Transform pathPivotPoint;
    public SpriteRenderer directionIndicator;

    //bool
    [HideInInspector]
    public bool eatable = true;
    bool isPlayer;
    /// <summary>
    /// Set by the visibility callbacks. Visible blobs rescale every physics step, hidden ones only
    /// in the once-a-second decay tick.
    /// </summary>
    bool onScreen = true;

    //settings
    static float decayCoefficient = 200f;
    /// <summary>
    /// Seconds a split piece stays bordered and uneatable before disableBoarder runs.
    /// </summary>
    static float reMergeTime = 20f;
    /// <summary>
    /// Mass must be strictly above splitTreshold to split and above ejectTreshold to eject.
    /// </summary>
    static float splitTreshold = 20f;
    static float ejectTreshold = 15f;

    static float startMass = 10f;
    static float massEjectForce = 15000;
    static float splitAttackForce = 6500f;
    static float virusSplitForce = 500f;
    static float moveForce = 225f;
    static float joinForce = 25f;
    static float dragMultiplier = 4f;
    static float dragPowerMultiplier = .35f;

    public string playerName = string.Empty;

    void Awake()
    {
        nameScript = GetComponent<nameScript>();
    }

    void Start()
    {
    }

    /// <summary>
    /// Runs on every reuse from the pool, so the identity is rebuilt here: a new five-letter ID
    /// that is also the object name, a random color, a name, and a random mass of 5 to 49, since
    /// the integer Range excludes its maximum. The decay tick starts at once and repeats every
    /// second.
    /// </summary>
    void OnEnable()
    {
        radar = GameObject.Find("ObjectRadar").GetComponent<objectRadar>();
        childList = new agarObjectController[0];
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        agarID = randomString(5);
        gameObject.name = agarID;
        spriteRenderer.color = new Color(Random.value, Random.value, Random.value);
        playerName = nameScript.createNameField(false);
        gameObject.name = agarID;
        mass = Random.Range(5, 50);
        InvokeRepeating("updateSizeRepeater", 0f, 1f);
        disableBoarder();
    }

    /// <summary>
    /// Resets the body to a neutral state before it returns to the pool. The final
    /// updateSizeRepeater call decays mass from 1 to 0.995 and rescales the body if it is
    /// off-screen.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke();
        agarParent = null;
        directionIndicator.enabled = false;
        direction = Vector3.zero;
        mass = 1f;
        totalMass = 1f;
        agarID = "00000";
        name = "00000";
        isPlayer = false;
        if (massText)
            massText.SetActive(false);
        disableBoarder();
        updateSizeRepeater();
    }


    public string getID()
    {
        return agarID;
    }

    /// <summary>
    /// Turns an enabled blob into the player: a fixed start mass of 10, a fresh color shared with
    /// the direction indicator, and a player name. Returns the blob's ID.
    /// </summary>
    public string playerStart()
    {
        isPlayer = true;
        spriteRenderer.color = new Color(Random.value, Random.value, Random.value);
        mass = startMass;
        playerName = nameScript.createNameField(true);
        if (massText)
            massText.SetActive(true);
        if (directionIndicator)
        {
            directionIndicator.enabled = true;
            directionIndicator.color = spriteRenderer.color;
        }
        return agarID;
    }

    /// <summary>
    /// Sets up a newly spawned piece as a copy of parentObject's identity, so the two share one
    /// agarID and count as one team. The scale is sqrt(mass/3.14), the radius of a circle with that
    /// area: mass 31.4 gives scale about 3.16. The push grows with that size. Only attack splits
    /// keep steering along the split direction, while virus pieces coast on a much weaker push.
    /// </summary>
    public void splitedStart(float massValue, Vector3 direction, bool splitByVirus, agarObjectController parentObject)
    {
        agarID = parentObject.agarID;
        gameObject.name = agarID;
        playerName = parentObject.playerName;
        isPlayer = parentObject.isPlayer;
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = parentObject.spriteRenderer.color;
        mass = massValue;
        var newSize = Mathf.Sqrt(mass / 3.14f); 
        transform.localScale = new Vector3(newSize, newSize, newSize);
        nameScript.setName(playerName);
        // Starts remerge protection and the periodic team refresh for this piece.
        enableBoarder(reMergeTime);
        if (splitByVirus)
            rb.AddForce(direction.normalized * virusSplitForce * newSize);
        else
        {
            rb.AddForce(direction.normalized * splitAttackForce * newSize);
            goToDirection(direction);
        }

        if (isPlayer)
        {
            if (massText)
                massText.SetActive(true);
            if (directionIndicator)
            {
                directionIndicator.enabled = true;
                directionIndicator.color = spriteRenderer.color;
            }
        }
        updateSizeRepeater();
    }

    /// <summary>
    /// Applies a constant steering force every step. When the team has members, it also pulls this
    /// body toward each larger member so the pieces gather; otherwise it keeps totalMass equal to
    /// mass.
    /// </summary>
    void FixedUpdate()
    {
        if (onScreen)
        {
            updateSize();
            if (massNameScript)
            {
                massNameScript.setMass(mass);
            }
        }

        rb.AddForce(direction.normalized * moveForce);

        //team merge
        if (childList.Length > 0)
        {
            for (int i = 0; i < childList.Length; i++)
            {
                if (childList[i])
                {
                    if (childList[i].transform.localScale.x > this.transform.localScale.x)
                    {
                        Vector3 directionAtoB = childList[i].transform.position - this.transform.position;
                        rb.AddForce(directionAtoB.normalized * joinForce);
                    }
                }
            }
        }
        else
        {
            totalMass = mass;
        }

        // Heavier blobs draw above lighter ones. The cast truncates before the multiply, so mass
        // 12.7 gives order 36.
        spriteRenderer.sortingOrder = (int)mass * 3;
    }

    /// <summary>
    /// Rebuilds the team from objectRadar by agarID and sums its mass into totalMass. agarParent is
    /// not cleared first, so it changes only when a member outweighs the current one.
    /// </summary>
    public void makeChildList()
    {
        childList = objectRadar.current.getAllPlayerControllersByID(agarID);
        totalMass = 0;
        foreach (agarObjectController child in childList)
        {
            if (agarParent)
            {
                if (agarParent.mass < child.mass)
                    agarParent = child;
            }
            else
                agarParent = child;
            totalMass += child.mass;
        }
    }

    void updateSizeRepeater()
    {
        mass -= mass / decayCoefficient;
        if (!onScreen)
        {
            updateSize();
        }
    }

    void updateSize()
    {
        if (massPrevious != mass)
        {
            var sizeValue = Mathf.Sqrt(mass / 3.14f);
            transform.localScale = new Vector3(sizeValue, sizeValue, sizeValue);
            updateDrag();
            massPrevious = mass;
        }
    }

    /// <summary>
    /// Drag is 4 × size^0.35, and body mass is drag/5. A lone body of scale 4 gets drag ≈ 6.5 and
    /// mass ≈ 1.3. With a team parent, the size used is 0.7 × the parent's scale + 0.3 × this
    /// body's own scale, which brings team pieces close to the heaviest member's drag.
    /// </summary>
    void updateDrag()
    {
        if (agarParent)
        {
            rb.drag = dragMultiplier * Mathf.Pow((agarParent.transform.localScale.x * (.7f + .3f * this.transform.localScale.x / agarParent.transform.localScale.x)), dragPowerMultiplier);
            rb.mass = rb.drag / 5f;
        }
        else
        {
            rb.drag = dragMultiplier * Mathf.Pow(transform.localScale.x, dragPowerMultiplier);
            rb.mass = rb.drag / 5f;
        }
    }

    void OnBecameVisible()
    {
        onScreen = true;
    }

    void OnBecameInvisible()
    {
        onScreen = false;
    }

    public void addMass(float value)
    {
        mass += value;
    }

    /// <summary>
    /// Splitting needs mass above 20 and fewer than five members in the last computed childList.
    /// </summary>
    public bool canSplit()
    {
        if (splitTreshold < mass && childList.Length < 5)
            return true;
        return false;
    }

    /// <summary>
    /// Halves this body's mass, plus up to 0.1, and spawns a piece with that new mass plus up to
    /// 0.1 more, launched along direction. Every team member then gets a fresh remerge window. For
    /// example, mass 40 leaves about 20 here and about 20 in the new piece.
    /// </summary>
    public void split()
    {
        if (canSplit())
        {
            mass = mass / 2f + Random.Range(0, 0.1f);
            GameObject newbody = poolManager.current.SpawnPlayer(spawnPoint.position);
            newbody.GetComponent<agarObjectController>().splitedStart(mass + Random.Range(0, 0.1f), direction, false, this);
            enableBoarderAll();
        }
    }

    public bool canEject()
    {
        if (ejectTreshold < mass)
            return true;
        return false;
    }

    /// <summary>
    /// Removes 4 mass and spawns a pooled pellet at the spawn point, colored like this blob and
    /// pushed along direction.
    /// </summary>
    public void eject()
    {
        if (canEject())
        {

            float ejectSize = 4f;
            mass = mass - ejectSize;

            GameObject newbody = poolManager.current.SpawnEjectedMass(spawnPoint.position);
            newbody.GetComponentInChildren<SpriteRenderer>().color = spriteRenderer.color;
            newbody.GetComponent<Rigidbody2D>().AddForce(direction.normalized * massEjectForce);
        }
    }


    int aiEjectLooperCount;
    /// <summary>
    /// Calls eject up to four times, 0.33 seconds apart: the first call runs at once, and the
    /// looper cancels itself once its count passes 3.
    /// </summary>
    public void aiEject()
    {
        aiEjectLooperCount = 0;
        InvokeRepeating("aiEjectLooper", 0f, .33f);
    }

    public void aiEjectLooper()
    {
        eject();
        aiEjectLooperCount++;
        if (aiEjectLooperCount > 3)
            CancelInvoke("aiEjectLooper");
    }

    public void cancelAiEject()
    {
        CancelInvoke("aiEjectLooper");
    }

    public void goToDirection(Vector3 directionValue)
    {
        direction = directionValue;
        updateAttackPath(direction);
    }

    /// <summary>
    /// Points the attack path along the direction by rotating from +X. A zero vector defines no
    /// angle, so it leaves the last rotation in place.
    /// </summary>
    public void updateAttackPath(Vector3 directionValue)
    {
        if (directionValue != Vector3.zero)
        {
            Quaternion rotation = Quaternion.identity;
            rotation.SetFromToRotation(Vector3.right, directionValue);
            attackPath.transform.localRotation = rotation;
        }
    }


    void disableBoarder()
    {
        eatable = true;
        playerBoarder.enabled = false;
    }

    /// <summary>
    /// Makes this piece uneatable, turns on its border, and schedules disableBoarder after the
    /// given number of seconds. Cancelling first makes repeated calls restart the timer instead of
    /// stacking it. The team list then refreshes every 0.3 seconds until the object is disabled.
    /// Collisions between this border and the other team bodies' borders are ignored.
    /// </summary>
    void enableBoarder(float time)
    {
        CancelInvoke("makeChildList");
        InvokeRepeating("makeChildList", 0f, .3f);
        eatable = false;
        CancelInvoke("disableBoarder");
        Invoke("disableBoarder", time);
        playerBoarder.enabled = true;

        agarObjectController[] parents = objectRadar.current.getOtherPlayerControllersByID(agarID);
        if (parents.Length > 0)
        {
            foreach (agarObjectController agarObject in parents)
            {
                if (agarObject && agarObject.playerBoarder)
                    Physics2D.IgnoreCollision(playerBoarder, agarObject.playerBoarder);
            }
        }
    }

    void enableBoarderAll()
    {
        makeChildList();
        if (childList.Length > 0)
        {
            foreach (agarObjectController agarObject in childList)
            {
                if (agarObject)
                    agarObject.enableBoarder(reMergeTime);
            }
        }
    }

    /// <summary>
    /// Tries to shed eight pieces: three of 25, two of 50, two of 100, then one of a third of what
    /// remains. Each piece spawns only if this body keeps more than a third of its mass from before
    /// the burst. From 300, the three 25s and two 50s leave 125, and every later piece would drop
    /// it to 100 or below, so five pieces spawn.
    /// </summary>
    public void splitByVirus()
    {
        float originalMass = mass;
        for (int i = 0; i < 8; i++)
        {
            if (i < 3)
                splitByVirusEjectObject(25f, originalMass);
            else if (i < 5)
                splitByVirusEjectObject(50f, originalMass);
            else if (i < 7)
                splitByVirusEjectObject(100f, originalMass);
            else
                splitByVirusEjectObject(mass / 3f, originalMass);

        }
        enableBoarderAll();
    }

    /// <summary>
    /// Places the piece at the spawn point's distance from this body, in a random direction, so the
    /// pieces ring the body.
    /// </summary>
    public void splitByVirusEjectObject(float massValue, float initialMass)
    {
        if (mass - massValue > initialMass / 3)
        {
            mass -= massValue;
            Vector3 ejectDirection = Random.insideUnitCircle;
            Vector3 distance = spawnPoint.position - this.transform.position;
            Vector3 ejectPosition = this.transform.position + ejectDirection.normalized * distance.magnitude;
            GameObject newbody = poolManager.current.SpawnPlayer(ejectPosition);
            newbody.GetComponent<agarObjectController>().splitedStart(massValue + Random.Range(0, 0.1f), ejectDirection, true, this);
        }
    }

    /// <summary>
    /// Builds the team ID from uppercase letters; split pieces inherit it instead of calling this.
    /// </summary>
    string randomString(int length)
    {
        string accepted = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        string generated = string.Empty;
        for (int i = 0; i < length; i++)
            generated += accepted[Random.Range(0, accepted.Length)];
        return generated;
    }
}
