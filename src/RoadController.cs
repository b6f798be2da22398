/*
 * Holds the road points that this road object is set to connect.
 */
using UnityEngine;

public class RoadController:MonoBehaviour {
    public RoadPointController[] pointsToConnect;
}
