/*
 * Holds the list of other road points linked to this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadPointController:MonoBehaviour {
    public List<RoadPointController> connectedPoints;
}
