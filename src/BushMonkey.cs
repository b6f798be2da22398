/*
 * A whack-a-mole monkey that pops out of a bush. ShowMonkey activates it, raises it 1.5 units in
 * 0.5 s, keeps it up for showDuration, then lowers and deactivates it unless it was hit in the
 * meantime. DoAnimation plays the hit clip, waits for the animation event, fades the sprites out,
 * switches back to idle, moves down 1.5 to undo the rise, restores alpha and deactivates in
 * HIDING. Start mirrors each monkey horizontally at random.
 */
using EduUtils.Events;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using EduUtils.Visual;

public class BushMonkey : WhackAMoleMonkey {
    public Animator monkeyAnimator;
    public ArbitraryEvent animEvent;
    private bool animationFinished = false;
    private void Start () {
        animEvent.Done += AnimEvent_Done;
        transform.localScale = Random.Range(0f, 1f) <= 0.5f ? Vector3.one : new Vector3(-1, 1, 1);
    }

    private void AnimEvent_Done (GameObject arg0) {
        animationFinished = true;
    }

    public override IEnumerator DoAnimation () {
        animationFinished = false;
        currentState = MonkeyState.RESETTING;
        monkeyAnimator.Play("maimuta_hat_falling", 0);
        // Polls once per frame until the animation event sets animationFinished.
        while (!animationFinished)
            yield return new WaitForEndOfFrame();

        // Stops any tween still running on the transform before the position is changed directly
        // below.
        transform.DOKill();
        SpriteRenderer[] monkeyParts = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer monkeyPart in monkeyParts) {
            monkeyPart.DOFade(0, 0.3f);
        }
        yield return new WaitForSeconds(0.3f);
        monkeyAnimator.Play("maimuta_idle", 0);

        yield return new WaitForSeconds(0.3f);
        // Cancels the 1.5 unit rise from ShowMonkey, so the next show starts from the same height.
        transform.position -= new Vector3(0, 1.5f, 0);
        foreach (SpriteRenderer monkeyPart in monkeyParts) {
            monkeyPart.DOFade(1, 0.3f);
        }
        currentState = MonkeyState.HIDING;
        gameObject.SetActive(false);

    }

    public override IEnumerator ShowMonkey (float showDuration) {
        gameObject.SetActive(true);

        Vector3 monkeyOldPos = transform.position;
        transform.DOMoveY(transform.position.y + 1.5f, 0.5f);
        currentState = MonkeyState.ANIMATING;

        yield return new WaitForSeconds(0.5f);
        currentState = MonkeyState.SHOWING;
        yield return new WaitForSeconds(showDuration);
        // When the monkey was hit, DoAnimation owns hiding it, so this coroutine ends without
        // moving it.
        if (currentState != MonkeyState.CLICKED && currentState != MonkeyState.RESETTING) {
            currentState = MonkeyState.ANIMATING;
            transform.DOMoveY(monkeyOldPos.y, 0.5f);
            yield return new WaitForSeconds(0.5f);
            currentState = MonkeyState.HIDING;
            gameObject.SetActive(false);
        }
    }
}
