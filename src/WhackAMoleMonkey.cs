/*
 * Base for clickable monkeys; subclasses run the show and hit coroutines, and currentState tells
 * the game loop each monkey's phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class WhackAMoleMonkey : MonoBehaviour
{
    public MonkeyState currentState;
    public enum MonkeyState { HIDING, ANIMATING, SHOWING, CLICKED, RESETTING };
    public abstract IEnumerator ShowMonkey(float showDuration);
    public abstract IEnumerator DoAnimation();
}
