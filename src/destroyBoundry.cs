/*
 * Destroys the whole root hierarchy of any collider that leaves this trigger.
 */
using UnityEngine;

public class destroyBoundry : MonoBehaviour
{
    void OnTriggerExit2D(Collider2D coll)
    {
        Destroy(coll.transform.root.gameObject);
    }
}
