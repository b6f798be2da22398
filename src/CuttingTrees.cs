/*
 * Runs a turn-based puzzle on a graph of RoadPointController points. Each click on a road deletes
 * that road and its two-way link, and then the lumberjack takes one step toward the nearest tree
 * it can reach. Reachability and the step come from the depth-first search in GetClosestRoad and
 * GetClosestRoadForNeighbour, which share the found flag. If no tree can be reached the level is
 * won: DoSound(1) fires, and LevelDone(1) follows after the particle effect ends. If the
 * lumberjack lands on a tree, DoSound(0) and LevelDone(0) report a loss.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CuttingTrees : MonoBehaviour
{
    public ParticleSystemCleaner goodEffectPrefab;
    public RoadPointController[] roadpoints;

    public GameObject[] roads;

    public Transform lumberjackTransform;
    public SpriteRenderer lumberjackRenderer;
    public RoadPointController lumberjackCurrentPoint;
    public RoadPointController[] trees;

    public float lumberjackMoveTime = 1f;

    Animator heraAnim;

    /// <summary>
    /// False from a road click until the lumberjack finishes its step, so only one road can be cut
    /// per turn.
    /// </summary>
    public bool canClick = false;

    /// <summary>
    /// Shared by the search methods. Once it is set, every remaining recursive call stops exploring
    /// and only makes sure the tree ends the list.
    /// </summary>
    bool found = false;
    public event UnityAction<int> LevelDone;
    public event UnityAction<int> DoSound;

    void Start()
    {
        heraAnim = lumberjackRenderer.GetComponent<Animator>();

        foreach (var item in roads) {
            item.GetOrAddComponent<MouseEventSystem>().MouseEvent += RoadClicked;
        }

        canClick = true;
    }

    void RoadClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick) {
            canClick = false;
            if (DoSound != null) {
                DoSound(2);
            }
            target.GetComponent<MouseEventSystem>().MouseEvent -= RoadClicked;
            RoadController rc = target.GetComponent<RoadController>();
            if (rc.pointsToConnect[0].connectedPoints.Contains(rc.pointsToConnect[1])) {
                rc.pointsToConnect[0].connectedPoints.Remove(rc.pointsToConnect[1]);
            }

            if (rc.pointsToConnect[1].connectedPoints.Contains(rc.pointsToConnect[0])) {
                rc.pointsToConnect[1].connectedPoints.Remove(rc.pointsToConnect[0]);
            }

            Destroy(target);
            MoveLumberJack();

        }
    }

    void MoveLumberJack()
    {
        RoadPointController closestTree = trees[0];
        List<RoadPointController> closestRoad =new List<RoadPointController>();
        closestRoad=GetClosestRoad(closestRoad, lumberjackCurrentPoint, trees[0]);

        // A strict less-than keeps the earlier tree on a tie. Counts are compared whether or not a
        // list actually reaches its tree.
        for (int i = 1; i < trees.Length; i++) {
            List<RoadPointController> newRoad =new List<RoadPointController>();
            newRoad=GetClosestRoad(newRoad, lumberjackCurrentPoint, trees[i]);
            if (newRoad.Count < closestRoad.Count) {
                closestRoad.Clear();
                foreach (RoadPointController item in newRoad) {
                    closestRoad.Add(item);
                }
                closestTree = trees[i];
            }
        }

        // The lumberjack is cut off when the chosen list does not end with its tree, because the
        // search ran out of reachable points.
        bool success = false;
        if (closestRoad.Count == 0) {
            success = true;
        } else if (closestRoad[closestRoad.Count - 1] != closestTree) {
            success = true;
        }
        if (success) {
            Debug.Log("END GAME GOOD");
            if (DoSound != null) {
                DoSound(1);
            }
            Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity).ParticleSystemDone += GoodEffectDone;
        } else {
            heraAnim.Play("hera_walking");
            // closestRoad[0] is the current point, so index 1 is the neighbour the winning search
            // started from, and that is the single step taken. lumberjackCurrentPoint is set
            // before the move so LumberJackMoveDone checks the destination.
            lumberjackCurrentPoint = closestRoad[1];
            if (closestRoad[1].transform.position.x > lumberjackTransform.position.x) {
                lumberjackRenderer.flipX = false;
            } else {
                lumberjackRenderer.flipY = true;
            }
            lumberjackTransform.LookAt2D(closestRoad[1].transform);
            lumberjackTransform.DOMove(closestRoad[1].transform.position, lumberjackMoveTime).SetEase(Ease.Linear).OnComplete(()=>LumberJackMoveDone(closestTree));
        }
    }

    void GoodEffectDone(ParticleSystemEvent target)
    {
        if (LevelDone != null) {
            LevelDone(1);
        }
    }


    /// <summary>
    /// Runs one search per neighbour of the lumberjack point, each starting from [lumberjackPoint],
    /// and keeps the shortest result that reaches the tree; a kept result without the tree is
    /// replaced by the next one. Example: via A the list is start, A, X, tree (4) and via B it is
    /// start, B, tree (3), so B's list is returned.
    /// </summary>
    List<RoadPointController> GetClosestRoad(List<RoadPointController> road, RoadPointController lumberjackPoint, RoadPointController treepoint)
    {
        List<RoadPointController> newRoad = new List<RoadPointController>();
        newRoad.Add(lumberjackPoint);
        if (lumberjackPoint.connectedPoints.Count == 0) {
            return newRoad;
        }
        found = false;
        newRoad = GetClosestRoadForNeighbour(newRoad, lumberjackPoint.connectedPoints[0], treepoint);
        for (int i = 1; i < lumberjackPoint.connectedPoints.Count; i++) {
            List<RoadPointController> newRoad1 = new List<RoadPointController>();
            newRoad1.Add(lumberjackPoint);
            found = false;
            newRoad1=GetClosestRoadForNeighbour(newRoad1, lumberjackPoint.connectedPoints[i], treepoint);
            if (!newRoad.Contains(treepoint)) {
                newRoad.Clear();
                for (int j = 0; j < newRoad1.Count; j++) {
                    newRoad.Add(newRoad1[j]);
                }
            } else {
                if (newRoad1.Contains(treepoint) && newRoad1.Count < newRoad.Count) {
                    newRoad.Clear();
                    for (int j = 0; j < newRoad1.Count; j++) {
                        newRoad.Add(newRoad1[j]);
                    }
                }
            }
        }
        return newRoad;
    }

    /// <summary>
    /// Depth-first search that appends each newly visited point to road, so the list is the visit
    /// order rather than a strict path. It stops with the tree appended as soon as a visited point
    /// links to it.
    /// </summary>
    List<RoadPointController> GetClosestRoadForNeighbour(List<RoadPointController> road, RoadPointController lumberjackPoint, RoadPointController treepoint)
    {
        if (lumberjackPoint == treepoint || found) {
            if (!road.Contains(treepoint)) {
                road.Add(treepoint);
            }
            return road;
        }
        if (!road.Contains(lumberjackPoint)) {
            road.Add(lumberjackPoint);

            int ind = -1;
            for (int i = 0; i < lumberjackPoint.connectedPoints.Count; i++) {
                if (lumberjackPoint.connectedPoints[i] == treepoint) {
                    ind = i;
                    break;
                }
            }

            if (ind != -1) {
                found = true;
                road.Add(treepoint);
                return road;
            }

            for (int i = 0; i < lumberjackPoint.connectedPoints.Count; i++) {
                road = GetClosestRoadForNeighbour(road, lumberjackPoint.connectedPoints[i], treepoint);
            }
        }
        return road;
    }

    void LumberJackMoveDone(RoadPointController closestTree)
    {
        heraAnim.Play("hera_idle");
        // Undoes the rotation from LookAt2D and the flipY set for leftward moves.
        lumberjackTransform.transform.rotation = Quaternion.identity;
        lumberjackRenderer.flipY = false;
        if (lumberjackCurrentPoint == closestTree) {
            Debug.Log("END LEVEL BAD");
            if (DoSound != null) {
                DoSound(0);
            }
            if (LevelDone != null)
                LevelDone(0);
        } else {
            canClick = true;
        }
    }
}
