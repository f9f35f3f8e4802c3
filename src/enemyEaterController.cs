/*
 * Runs the eating rules for one cell, on a trigger collider whose parent holds the cell's
 * controller. Enemy, food and virus colliders that enter are kept in otherObjects. A check repeats
 * every 0.1 s while any remain, and an immediate check runs on each entry. Other cells are eaten
 * once their centre is inside the collider, and so are viruses, which split the cell. Food is
 * eaten on contact.
 */
using System.Collections.Generic;
using UnityEngine;

public class enemyEaterController : MonoBehaviour {
    private agarObjectController player;
    public List<Collider2D> otherObjects;
    private CircleCollider2D playerCollider;

    // Start is called before the first frame update
    void Start() {
        player = GetComponentInParent<agarObjectController>();
        playerCollider = GetComponent<CircleCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        if (player) {
            if (coll.gameObject.tag == "enemy" || coll.gameObject.tag == "eatableObject" || coll.gameObject.tag == "virus") {
                if (!otherObjects.Contains(coll)) {
                    otherObjects.Add(coll);
                }

                if (!IsInvoking("eatCheck")) {
                    // Only one repeating check is scheduled per eater. eatCheck cancels it once
                    // the list is empty.
                    InvokeRepeating("eatCheck", 0.1f, 0.1f);
                }

                eatCheck();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D coll) {
        if (player) {
            if (coll.gameObject.tag == "enemy" || coll.gameObject.tag == "eatableObject" || coll.gameObject.tag == "virus") {
                otherObjects.Remove(coll);
            }
        }
    }

    private void eatCheck() {
        if (otherObjects.Count > 0) {
            // Goes backwards because eatEnemy may remove the current entry from the list.
            for (int i = otherObjects.Count - 1; i >= 0; i--) {
                eatEnemy(otherObjects[i]);
            }
        } else {
            // CancelInvoke with no arguments stops every pending invoke on this component,
            // including the repeating eatCheck.
            CancelInvoke();
        }
    }

    private void eatEnemy(Collider2D coll) {
        if (player && coll.gameObject.tag == "enemy" && playerCollider.OverlapPoint(coll.transform.position)) {
            agarObjectController _agarObjectController = coll.gameObject.transform.parent.GetComponent<agarObjectController>();

            // A cell of the same player is merged only once its controller marks it eatable and it
            // is lighter. A foreign cell must be under 0.8× this cell's mass.
            if (string.Equals(_agarObjectController.getID(), player.getID())) {
                if (_agarObjectController.eatable && _agarObjectController.mass < player.mass) {
                    player.addMass(_agarObjectController.mass);
                    coll.gameObject.transform.parent.gameObject.SetActive(false);
                }
            } else if (_agarObjectController.mass < player.mass*0.8f) {
                player.addMass(_agarObjectController.mass);
                otherObjects.Remove(coll);
                coll.gameObject.transform.parent.gameObject.SetActive(false);
            }
        }

        // A cell larger than a virus that covers its centre is split by it, and the virus goes.
        if (player && coll.gameObject.tag == "virus" && playerCollider.OverlapPoint(coll.transform.position) && player.transform.localScale.x > coll.transform.localScale.x) {
            player.splitByVirus();
            otherObjects.Remove(coll);
            coll.gameObject.SetActive(false);
        }

        // Food is consumed on any trigger contact, without the centre test. It adds 4 mass only
        // for pieces with scale above 0.75 while total mass is under 500, but it is always removed
        // and deactivated.
        if (player && coll.gameObject.tag == "eatableObject") {
            if (player.totalMass < 500) {
                if (coll.gameObject.transform.localScale.x > 0.75) {
                    player.addMass(4);
                }
            }

            otherObjects.Remove(coll);
            coll.gameObject.SetActive(false);
        }
    }
}
