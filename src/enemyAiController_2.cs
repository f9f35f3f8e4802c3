/*
 * Drives every computer-controlled player in the scene from one component. Start schedules
 * decitionLooper every 0.04 s. Each tick either rebuilds the list of non-human player IDs or runs
 * makeDecision for the next one, so with N bots each one decides once per N+1 ticks. makeDecision
 * scans around the player's lightest cell into shared fixed-size buffers, then chains flee,
 * attack/split, food, wall, virus-feeding and virus-avoidance steps. Each step reads and may
 * overwrite the shared decidedDirection, and the result is sent to every cell of that ID through
 * the radar. Which steps run depends on AILevel, a stored 0–6 level that only rises with the
 * score.
 */
using UnityEngine;

public class enemyAiController_2 : MonoBehaviour {
    /// <summary>
    /// Optional marker that virusAttack moves onto the chosen charge point.
    /// </summary>
    public GameObject attackP;

    private gameController gameController;
    /// <summary>
    /// Radius of the random offset added to the aim point when ejecting mass at a virus.
    /// </summary>
    private float virusAimSpread = 10f;
    /// <summary>
    /// Radius of the random offset added to the aim point when splitting toward prey.
    /// </summary>
    private float enemyAimSpread = 10f;
    /// <summary>
    /// Distinct IDs of non-human players. playerIDListIndex is the count filled, and
    /// playerIDListCurrent is the next one to decide for.
    /// </summary>
    private string[] playerIDList;
    /// <summary>
    /// Scan buffers refilled by getObjectsAround. The matching *Index fields hold how many entries
    /// are valid, and older entries past that count are ignored.
    /// </summary>
    private GameObject[] enemyList, eatableList, wallList, virusList;
    private int playerIDListIndex, playerIDListCurrent, enemyIndex, eatableIndex, wallIndex, virusIndex;
    private float decisionTime;
    private objectRadar radar;
    /// <summary>
    /// Direction chosen for the player now being processed. It is reset in makeDecision and handed
    /// between the decision steps.
    /// </summary>
    private Vector3 decidedDirection;
    /// <summary>
    /// willSplit tells makeDecision that enemyAttackCheck already aimed and split, so no further
    /// steps run. onAggressiveAttack is set when the flee direction was dropped in favour of
    /// hunting.
    /// </summary>
    private bool willSplit, onAggressiveAttack;
    /// <summary>
    /// Difficulty from 0 to 6. It stays 0 unless a stored value exists or checkAILevel raises it.
    /// </summary>
    private int AILevel;

    // Start is called before the first frame update
    void Start() {
        radar = GameObject.Find("ObjectRadar").GetComponent<objectRadar>();
        gameController = GameObject.Find("GameController").GetComponent<gameController>();

        playerIDList = new string[200];

        enemyList = new GameObject[100];
        eatableList = new GameObject[300];
        wallList = new GameObject[10 * 3];
        virusList = new GameObject[30];

        // The random first delay spreads out the start time, and the 0.04 s period sets the pace
        // of the one-player-per-tick cycle.
        InvokeRepeating("decitionLooper", Random.Range(0f, 1f), 0.04f);
        if (PlayerPrefs.HasKey("AILevel")) {
            AILevel = PlayerPrefs.GetInt("AILevel");
        }
    }

    /// <summary>
    /// Maps the human's score to a level and only ever raises AILevel, writing each increase to
    /// PlayerPrefs so the bots stay as hard in later sessions. Example: a score of 60 passes the
    /// &gt; 55 test, giving level 3, while a score of exactly 55 only gives level 2.
    /// </summary>
    private void checkAILevel() {
        int score = gameController.score;

        int level = 0;

        if (score > 200) {
            level = 6;
        } else if (score > 150) {
            level = 5;
        } else if (score > 75) {
            level = 4;
        } else if (score > 55) {
            level = 3;
        } else if (score > 40) {
            level = 2;
        } else if (score > 25) {
            level = 1;
        }

        if (level > AILevel) {
            AILevel = level;
            PlayerPrefs.SetInt("AILevel", AILevel);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Each call does one unit of work. If IDs remain in the current list, it decides for the next
    /// one. Otherwise it re-checks the level and rebuilds the list, so bots that appeared or
    /// vanished are picked up once per cycle.
    /// </summary>
    private void decitionLooper() {
        if (playerIDListIndex > playerIDListCurrent) {
            makeDecision(playerIDList[playerIDListCurrent]);
            playerIDListCurrent++;
        } else {
            checkAILevel();

            playerIDListIndex = 0;
            playerIDListCurrent = 0;
            decisionTime = 0;

            GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");

            foreach (GameObject p in playerObjects) {
                agarObjectController agarObjectController = p.GetComponent<agarObjectController>();
                if (agarObjectController) {
                    // Skips the human player's ID so the AI never steers the human.
                    if (!string.Equals(gameController.playerID, agarObjectController.getID())) {
                        bool exist = false;
                        // Several cells share one ID, so the linear search keeps the list to one
                        // entry per player.
                        for (int i = 0; i < playerIDListIndex; i++) {
                            if (string.Equals(playerIDList[i], agarObjectController.getID())) {
                                exist = true;
                                break;
                            }
                        }

                        if (!exist) {
                            playerIDList[playerIDListIndex] = agarObjectController.getID();
                            if (playerIDListIndex < playerIDList.Length) {
                                playerIDListIndex++;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Among all cells with this ID, returns the one with the smallest mass. The later checks
    /// therefore judge threats and prey from the most vulnerable cell. Returns null when no cell
    /// has the ID.
    /// </summary>
    private GameObject getPlayerByID(string playerID) {
        GameObject _returnObject = null;
        GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject p in playerObjects) {
            agarObjectController agarObjectController = p.GetComponent<agarObjectController>();
            if (agarObjectController && string.Equals(playerID, agarObjectController.getID())) {
                if (!_returnObject) {
                    _returnObject = p;
                } else {
                    if (_returnObject.GetComponent<agarObjectController>().mass > agarObjectController.mass) {
                        _returnObject = p;
                    }
                }
            }
        }

        return _returnObject;
    }

    /// <summary>
    /// Order matters here, because each later step only acts when the earlier ones left
    /// decidedDirection at zero or is allowed to override it. Fleeing needs AILevel ≥ 1 and
    /// attacking needs ≥ 2. From level 5 the bot attacks even while fleeing, but only toward prey
    /// within 30° of the flee path.
    /// </summary>
    private void makeDecision(string playerID) {
        decidedDirection = Vector3.zero;
        willSplit = false;
        GameObject player = getPlayerByID(playerID);
        if (!player) {
            return;
        }

        agarObjectController agarObjectController = player.GetComponent<agarObjectController>();

        if (!agarObjectController) {
            return;
        }

        getObjectsAround(player, agarObjectController);

        if (enemyIndex > 0) {
            if (AILevel > 0) {
                decidedDirection = enemyDefenceCheck(player, agarObjectController);
            }

            if (decidedDirection == Vector3.zero || AILevel > 4) {
                if (AILevel > 1) {
                    decidedDirection = enemyAttackCheck(player, agarObjectController, decidedDirection);
                }
            }

            // A split has already set the direction and issued the split, so the remaining steps
            // must not overwrite it.
            if (willSplit) {
                return;
            }
        }

        // Food is only sought below a total mass of 500, matching the eater, which stops rewarding
        // food at that mass.
        if (agarObjectController.totalMass < 500f) {
            if (decidedDirection == Vector3.zero && eatableIndex > 0) {
                goToNearestEatableObject(player, agarObjectController);
            }
        }

        if (decidedDirection == Vector3.zero && wallIndex > 0) {
            // With nothing else to do near a wall, the bot heads toward the world origin, which is
            // taken as away from the edge.
            decidedDirection = Vector3.zero - player.transform.position;
        }

        // Runs regardless of the earlier result. When it finds a charge point it replaces
        // decidedDirection, so feeding a virus toward a bigger enemy outranks the earlier choices.
        virusAttack(player, agarObjectController);

        if (virusIndex > 0 && AILevel > 3 && decidedDirection != Vector3.zero) {
            avoidVirus(player, agarObjectController);
        }

        if (decidedDirection != Vector3.zero) {
            setPlayerDirection(playerID, decidedDirection);
        }
    }

    /// <summary>
    /// Fills the buffers from a circle whose radius grows with the cell's scale, 17 × localScale.x.
    /// When a capped buffer is full, the index stops at its last slot, so further hits overwrite
    /// that slot instead of growing the count.
    /// </summary>
    private void getObjectsAround(GameObject player, agarObjectController agarObjectController) {
        enemyIndex = 0;
        eatableIndex = 0;
        wallIndex = 0;
        virusIndex = 0;
        Collider2D[] objects = Physics2D.OverlapCircleAll(player.transform.position, 17 * player.transform.localScale.x);
        foreach (Collider2D overlap in objects) {
            // Hits on a child named "enemyEater" stand for the cell that is its parent, and cells
            // with the player's own ID are left out.
            if (overlap.gameObject.name == "enemyEater") {
                agarObjectController otherAgarObjectController = overlap.gameObject.transform.parent.GetComponent<agarObjectController>();
                if (!string.Equals(otherAgarObjectController.getID(), agarObjectController.getID())) {
                    enemyList[enemyIndex] = overlap.gameObject.transform.parent.gameObject;
                    if (enemyIndex < enemyList.Length - 1) {
                        enemyIndex++;
                    }
                }
            } else if (overlap.gameObject.tag == "eatableObject") {
                eatableList[eatableIndex] = overlap.gameObject;
                if (eatableIndex < eatableList.Length - 1) {
                    eatableIndex++;
                }
            } else if (overlap.gameObject.tag == "wall") {
                wallList[wallIndex] = overlap.gameObject;
                wallIndex++;
            } else if (overlap.gameObject.tag == "virus") {
                virusList[virusIndex] = overlap.gameObject;
                if (virusIndex < virusList.Length - 1) {
                    virusIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Sums a unit vector away from each enemy with more than 1.25× this cell's mass (enemy mass ×
    /// 0.8 &gt; own mass) whose gap is under AILevel × 2. The gap is measured in units of this
    /// cell's scale. If the bot flees near walls, a unit push away from each wall is added after
    /// normalising, so the result can be longer than 1.
    /// </summary>
    private Vector3 enemyDefenceCheck(GameObject player, agarObjectController agarObjectController) {
        Vector3 _return = Vector3.zero;

        Vector3 direction = Vector3.zero;
        Vector3 enemyDistance = Vector3.zero;

        for (int i = 0; i < enemyIndex; i++) {
            agarObjectController enAgarOC = enemyList[i].GetComponent<agarObjectController>();
            // The offset of the enemy's spawnPoint from its centre is taken off the centre
            // distance, so bigger enemies start counting from farther away.
            enemyDistance = (enAgarOC.spawnPoint.position - enAgarOC.transform.position);
            if (enAgarOC.mass * 0.8f > agarObjectController.mass) {
                direction = player.transform.position - enAgarOC.gameObject.transform.position;

                float distance = (direction.magnitude - enemyDistance.magnitude) / player.transform.localScale.x;
                // Example: at AILevel 3 with scale 2, a centre distance of 14 minus an offset of 4
                // gives (14 − 4) / 2 = 5, which is under 6, so the bot flees.
                if (distance < AILevel * 2) {
                    _return += direction.normalized;
                }
            }
        }

        _return = _return.normalized;
        if (wallIndex > 0 && _return != Vector3.zero) {
            for (int i = 0; i < wallIndex; i++) {
                float distanceX = player.transform.position.x - wallList[i].transform.position.x;
                float distanceY = player.transform.position.y - wallList[i].transform.position.y;

                // Pushes along only the axis with the smaller absolute offset from the wall's
                // position. Example: dx = −3, dy = 40 adds (−1, 0, 0).
                if (Mathf.Abs(distanceX) < Mathf.Abs(distanceY)) {
                    direction = new Vector3(distanceX, 0, 0);
                } else {
                    direction = new Vector3(0, distanceY, 0);
                }

                _return += direction.normalized;
            }
        }

        return _return;
    }

    /// <summary>
    /// Starts from the flee direction and adds the raw offset toward each prey below 0.8× own mass
    /// that passes checkAttackSafe. Nearer prey pull less because the offsets are not normalised,
    /// and the sum is normalised at the end. It may instead aim and split at a single prey and
    /// return zero with willSplit set.
    /// </summary>
    private Vector3 enemyAttackCheck(GameObject player, agarObjectController agarObjectController, Vector3 defenceDirection) {
        onAggressiveAttack = false;
        int potentialTargets = 0;
        willSplit = false;
        Vector3 _return = defenceDirection;

        // At AILevel 6, more than four possible prey in range makes the bot drop the flee
        // direction and hunt freely.
        if (AILevel > 5) {
            for (int i = 0; i < enemyIndex; i++) {
                agarObjectController enAgarOC = enemyList[i].GetComponent<agarObjectController>();
                if (enAgarOC.mass < agarObjectController.mass * 0.8f) {
                    potentialTargets++;
                }
            }

            if (potentialTargets > 4) {
                onAggressiveAttack = true;
                defenceDirection = Vector3.zero;
                _return = defenceDirection;
            }
        }

        for (int i = 0; i < enemyIndex; i++) {
            bool good = true;

            agarObjectController enAgarOC = enemyList[i].GetComponent<agarObjectController>();

            // While fleeing, only prey within 30° of the flee direction count, so attacking never
            // turns the bot back toward the threat.
            if (defenceDirection != Vector3.zero) {
                Vector3 point = enemyList[i].transform.position - player.transform.position;
                float angle = Mathf.Abs(Vector3.Angle(point, defenceDirection));
                if (angle > 30) {
                    good = false;
                }
            }

            if (good) {
                if (enAgarOC.mass < agarObjectController.mass * 0.8f) {
                    if (AILevel > 2 && agarObjectController.canSplit()) {
                        //SPLIT
                        if (enAgarOC.mass < agarObjectController.mass * 0.4f && enAgarOC.mass > agarObjectController.totalMass * 0.3f) {
                            float distance = (enemyList[i].transform.position - player.transform.position).magnitude;
                            // The reach grows more slowly than the scale. Example: scale 4 gives
                            // 15 × 4^0.8 ≈ 15 × 3.03 ≈ 45.5 units.
                            if (distance < 15f * Mathf.Pow(player.transform.localScale.x, 0.8f)) {
                                if (checkAttackSafeSplit(player, agarObjectController, enemyList[i].transform.position - player.transform.position)) {
                                    setPlayerDirection(agarObjectController.getID(), enemyList[i].transform.position + (Vector3) Random.insideUnitCircle * enemyAimSpread - player.transform.position);
                                    splitPlayer(agarObjectController.getID());
                                    willSplit = true;
                                    return Vector3.zero;
                                }
                            }
                        }
                    }

                    if (checkAttackSafe(player, agarObjectController, enemyList[i].transform.position - player.transform.position)) {

                        _return += enemyList[i].transform.position - player.transform.position;
                    }
                }
            }
        }

        return _return.normalized;
    }

    /// <summary>
    /// Prefers the nearest food within 45° of the cell's current heading, which avoids sharp turns,
    /// and falls back to the nearest food in any direction. Both searches ignore anything 10000 or
    /// more away.
    /// </summary>
    private void goToNearestEatableObject(GameObject player, agarObjectController agarObjectController) {
        GameObject closestBigObject = null;
        GameObject closestObject = null;
        float closestDistance = 10000f;
        float closestBigDistance = 10000f;

        for (int i = 0; i < eatableIndex; i++) {
            Vector3 dist = eatableList[i].transform.position - player.transform.position;
            float angle = Mathf.Abs(Vector3.Angle(dist, agarObjectController.direction));
            if (angle < 45 && dist.magnitude < closestDistance) {
                closestDistance = dist.magnitude;
                closestObject = eatableList[i];
            }

            if (dist.magnitude < closestBigDistance) {
                closestBigDistance = dist.magnitude;
                closestBigObject = eatableList[i];
            }
        }

        if (closestObject) {
            decidedDirection = closestObject.transform.position - player.transform.position;
        } else if (closestBigObject) {
            decidedDirection = closestBigObject.transform.position - player.transform.position;
        }
    }

    /// <summary>
    /// For each cell of the player, it projects the path rectangle along decidedDirection and
    /// checks it for a virus. On the first virus found, it bends the heading by adding a unit
    /// vector pointing away from that virus and stops. Example: heading (1,0) with the virus
    /// straight to the −y side gives (1,1), a 45° turn. Cells of total mass 50 or less skip this.
    /// </summary>
    private void avoidVirus(GameObject player, agarObjectController agarObjectController) {
        if (agarObjectController.totalMass > 50f) {
            // The GameObject's name is passed as the player ID here.
            agarObjectController[] _playerControllers = radar.getAllPlayerControllersByID(player.name);
            foreach (agarObjectController _agarObjectController in _playerControllers) {
                if (decidedDirection != Vector3.zero) {
                    _agarObjectController.updateAttackPath(decidedDirection);
                }

                Collider2D[] objects = Physics2D.OverlapAreaAll(_agarObjectController.pathCheckLocation1.position, _agarObjectController.pathCheckLocation2.position);
                foreach (Collider2D overlap in objects) {
                    if (overlap.gameObject.tag == "virus") {
                        Vector3 dist = _agarObjectController.pathPivotPoint.position - overlap.transform.position;
                        decidedDirection = decidedDirection.normalized + dist.normalized;
                        return;
                    }
                }
            }
        }

        return;
    }

    /// <summary>
    /// Projects the path rectangle from pathCheckLocation1 to pathCheckLocation3 along
    /// decidedDirection, and refuses the split if any "enemy" collider there belongs to a cell
    /// heavier than 0.4× this cell. Split halves would be eaten by such a cell.
    /// </summary>
    private bool checkAttackSafeSplit(GameObject player, agarObjectController agarObjectController, Vector3 attackDirection) {
        if (decidedDirection != Vector3.zero) {
            agarObjectController.updateAttackPath(decidedDirection);
        }

        Collider2D[] objects = Physics2D.OverlapAreaAll(agarObjectController.pathCheckLocation1.position, agarObjectController.pathCheckLocation3.position);
        foreach (Collider2D overlap in objects) {
            if (overlap.gameObject.tag == "enemy") {
                agarObjectController _agarObjectController = overlap.transform.root.GetComponent<agarObjectController>();
                if (_agarObjectController.mass > agarObjectController.mass * 0.4f) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Casts a 150-unit ray from the cell's spawnPoint toward the target on layer mask 1 (only
    /// layer 0). Returns false only when the first hit is a "Player"-tagged object whose root cell
    /// has more than 0.8× this cell's mass.
    /// </summary>
    private bool checkAttackSafe(GameObject player, agarObjectController agarObjectController, Vector3 attackDirection) {
        agarObjectController _agarObjectController = null;

        if (decidedDirection != Vector3.zero) {
            agarObjectController.updateAttackPath(decidedDirection);
        }

        RaycastHit2D hit = Physics2D.Raycast(agarObjectController.spawnPoint.position, attackDirection, 150f, layerMask: 1);
        if (hit) {
            if (hit.transform.gameObject.tag == "Player") {
                _agarObjectController = hit.transform.gameObject.transform.root.GetComponent<agarObjectController>();
            }
        }

        if (_agarObjectController && _agarObjectController.mass > agarObjectController.mass * 0.8f) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Looks for a virus that a bigger enemy is near, so that ejecting mass into the virus sends it
    /// toward that enemy. The bot moves to a charge point on the far side of the virus and fires
    /// once it is within 20 units. Returns early if the bot has under 100 mass, no enemy has over
    /// 300 mass and more than the bot, or no live virus is in range.
    /// </summary>
    private void virusAttack(GameObject player, agarObjectController agarObjectController) {
        int virusMinSize = 300;
        int playerMinSize = 100;
        float checkDistance = 75f;
        float safeDistance = 50f;
        float chargeDistance = 20f;

        if (agarObjectController.mass < playerMinSize) {
            return;
        }

        GameObject[] virusesBuffer;

        int index = 0;
        GameObject[] possibleKillers = new GameObject[enemyIndex];
        for (int j = 0; j < enemyIndex; j++) {
            // Entries may belong to objects destroyed since the scan, and Unity's null test skips
            // those.
            if (enemyList[j]) {
                agarObjectController enAgarOC = enemyList[j].GetComponent<agarObjectController>();
                if (enAgarOC.mass > virusMinSize && enAgarOC.mass > agarObjectController.mass) {
                    possibleKillers[index] = enemyList[j];
                    index++;
                }
            }
        }

        if (index == 0) {
            return;
        }

        GameObject[] killers = new GameObject[index];

        for (int i = 0; i < index; i++) {
            killers[i] = possibleKillers[i];
        }

        //Виявлення вірусів
        virusesBuffer = new GameObject[virusList.Length];
        index = 0;
        for (int i = 0; i < virusIndex; i++) {
            if (virusList[i]) {
                virusesBuffer[index] = virusList[i];
                index++;
            }
        }

        if (index == 0) {
            return;
        }

        GameObject[] virusesFound = new GameObject[index];
        for (int i = 0; i < index; i++) {
            virusesFound[i] = virusesBuffer[i];
        }

        GameObject closest_virus_to_be_attacked = null;
        float closestDistance = 10000;
        Vector3 closestChargeAtPoint = Vector3.zero;

        Vector3 distanceS = agarObjectController.spawnPoint.position - player.transform.position;
        float distanceMagnitudeS = distanceS.magnitude;

        foreach (GameObject virus in virusesFound) {
            foreach (GameObject enemy in killers) {
                //Перевірка відстані атакуючого до вірусу.
                Vector3 distanceE = virus.transform.position - enemy.transform.position;

                // The reach of 75 is extended by this cell's spawnPoint offset, so larger cells
                // consider enemies farther from the virus.
                if (distanceE.magnitude < checkDistance + distanceMagnitudeS) {
                    //Порахувати точку атаки.
                    Vector3 chargePoint = virus.transform.position + distanceE.normalized * (safeDistance + distanceMagnitudeS);
                    Vector3 _distanceEnemyPoint = chargePoint - player.transform.position;
                    if (closestDistance > _distanceEnemyPoint.magnitude) {
                        closest_virus_to_be_attacked = virus;
                        closestDistance = _distanceEnemyPoint.magnitude;
                        closestChargeAtPoint = chargePoint;
                    }
                }
            }
        }

        // Zero is read as no candidate found.
        if (closestChargeAtPoint == Vector3.zero) {
            return;
        }

        distanceS = closestChargeAtPoint - player.transform.position;
        if (attackP) {
            attackP.transform.position = closestChargeAtPoint;
        }


        //ATTACK
        if (distanceS.magnitude > chargeDistance) {
            //CHARGING
            decidedDirection = distanceS.normalized;
            cancelEjectMass(player.name);
        } else {
            //FIREE
            decidedDirection = Vector3.zero;
            // From the charge point, aiming at the virus points roughly toward the enemy.
            // decidedDirection is cleared so makeDecision neither overrides this aim nor runs
            // avoidVirus.
            setPlayerDirection(player.name, closest_virus_to_be_attacked.transform.position + (Vector3) Random.insideUnitCircle * virusAimSpread - player.transform.position);
            ejectMass(player.name);
        }
    }

    /// <summary>
    /// Each of these four public helpers sends the same command to every cell that the radar
    /// returns for the ID, so a split player's cells act together.
    /// </summary>
    public void setPlayerDirection(string playerID, Vector3 directionValue) {
        agarObjectController[] _playerControllers = radar.getAllPlayerControllersByID(playerID);
        foreach (agarObjectController _agarObjectController in _playerControllers) {
            _agarObjectController.goToDirection(directionValue);
        }
    }

    public void splitPlayer(string playerID) {
        agarObjectController[] _playerControllers = radar.getAllPlayerControllersByID(playerID);
        foreach (agarObjectController _agarObjectController in _playerControllers) {
            _agarObjectController.split();
        }
    }

    public void ejectMass(string playerID) {
        agarObjectController[] _playerControllers = radar.getAllPlayerControllersByID(playerID);
        foreach (agarObjectController _agarObjectController in _playerControllers) {
            _agarObjectController.aiEject();
        }
    }

    public void cancelEjectMass(string playerID) {
        agarObjectController[] _playerControllers = radar.getAllPlayerControllersByID(playerID);
        foreach (agarObjectController _agarObjectController in _playerControllers) {
            _agarObjectController.cancelAiEject();
        }
    }
}
