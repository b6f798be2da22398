/*
 * A whack-a-mole monkey that hangs on a liana, which is its parent transform. ShowMonkey moves the
 * liana to local y 4.2 in 0.5 s, keeps the monkey showing for 1 s, then moves the liana back to
 * its earlier world y. DoAnimation detaches the monkey, sends the liana to world y 8.1, drops the
 * monkey to world y 0.16 while fading it over 1 s, then reattaches it at its original local
 * position with full alpha in HIDING. The GameObject stays active throughout.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class LianaMonkey : WhackAMoleMonkey {

    private float lianaMoveTo = 4.2f;
    private float lianaOldPosY = 8.1f;
    private float fallDownPosY = 0.16f;
    private Vector3 monkeyPosOnLiana;
    private void Start () {
        // The local offset on the liana is saved once, so DoAnimation can put the monkey back
        // after a fall.
        monkeyPosOnLiana = transform.localPosition;
    }

    public override IEnumerator DoAnimation () {
        currentState = MonkeyState.RESETTING;
        Transform liana = transform.parent;
        // The monkey is detached, so it can fall on its own while the liana moves up.
        transform.parent = null;
        liana.DOMoveY(lianaOldPosY, 0.3f);
        transform.DOMoveY(fallDownPosY, 1f);
        SpriteRenderer[] monkeyParts = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer monkeyPart in monkeyParts) {
            monkeyPart.DOFade(0, 1f);
        }
        yield return new WaitForSeconds(1f);
        transform.parent = liana;
        transform.localPosition = monkeyPosOnLiana;
        foreach (SpriteRenderer monkeyPart in monkeyParts) {
            // Adds full alpha back after the fade left it at 0.
            monkeyPart.color += new Color(0, 0, 0, 1);
        }
        currentState = MonkeyState.HIDING;
    }

    public override IEnumerator ShowMonkey (float showDuration) {
        Vector3 monkeyOldPos = transform.parent.position;
        transform.parent.DOLocalMoveY(lianaMoveTo, 0.5f);
        currentState = MonkeyState.ANIMATING;

        yield return new WaitForSeconds(0.5f);
        currentState = MonkeyState.SHOWING;
        yield return new WaitForSeconds(1f);
        // When the monkey was hit, DoAnimation already returned the liana, so this coroutine does
        // nothing more.
        if (currentState != MonkeyState.CLICKED && currentState != MonkeyState.RESETTING) {
            currentState = MonkeyState.ANIMATING;
            transform.parent.DOMoveY(monkeyOldPos.y, 0.5f);
            yield return new WaitForSeconds(0.5f);
            currentState = MonkeyState.HIDING;
        }
    }
}
