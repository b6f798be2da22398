/*
 * Holds one integer food position, marked ReadOnly, starting at zero.
 */
using EduUtils.GameUtil;
using UnityEngine;

public class FoodIndexArr : MonoBehaviour {
    [ReadOnly]
    public int currentFoodPosition = 0;
}
