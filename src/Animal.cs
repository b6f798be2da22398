/*
 * Component carrying four public direction flags: up, down, left and right.
 */
using UnityEngine;

public class Animal : MonoBehaviour {
    public bool up;
    public bool down;
    public bool left;
    public bool right;
}
