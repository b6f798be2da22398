/*
 * Each frame flags every Vehicle whose hitCollider touches eCollider as isReady, which lets it try
 * to depart.
 */
using UnityEngine;

public class EntranceChecker : MonoBehaviour {
    public Collider2D eCollider;
    void Update() {
        foreach (var item in FindObjectsOfType<Vehicle>()) {
            if (!item.isReady && item.hitCollider.IsTouching(eCollider)) {
                item.isReady = true;
            }
        }
    }
}
