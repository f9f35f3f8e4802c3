/*
 * Gives scripts one shared lookup for cells. Awake stores the instance in current, and both
 * queries scan the objects tagged Player, keep those with an agarObjectController, and split them
 * by whether getID() equals the id. Each tagged cell with a controller lands in exactly one of the
 * two results.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the active cells by agarID: the pieces of one cell, or the cells of everyone else.
/// </summary>
public class objectRadar : MonoBehaviour
{
    public static objectRadar current;

    void Awake()
    {
        current = this;
    }

    public agarObjectController[] getAllPlayerControllersByID(string id)
    {
        return getPlayerControllers(id, true);
    }

    public agarObjectController[] getOtherPlayerControllersByID(string id)
    {
        return getPlayerControllers(id, false);
    }

    agarObjectController[] getPlayerControllers(string id, bool sameID)
    {
        List<agarObjectController> controllers = new List<agarObjectController>();
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
        {
            agarObjectController agarObjectController = p.GetComponent<agarObjectController>();
            if (agarObjectController && string.Equals(agarObjectController.getID(), id) == sameID)
                controllers.Add(agarObjectController);
        }
        return controllers.ToArray();
    }
}
