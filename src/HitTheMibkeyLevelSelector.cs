/*
 * Level picker shown before the game. Clicking the first level object puts the number frame in
 * five-button mode, and any other object puts it in ten-button mode. All child sprites then fade
 * to transparent white over 0.75 s, after which the main game object is activated and this
 * selector is destroyed.
 */
using System;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using EduUtils.Visual;
using UnityEngine;

public class HitTheMibkeyLevelSelector : MonoBehaviour
{
    public GameObject mainScriptHolder;
    public CocosNumberFrame frame;

    public GameObject[] levels;
    void Start()
    {
        foreach(GameObject level in levels){
            level.AddComponent<MouseEventSystem>().MouseEvent += doLevelClick;
        }
    }
    bool canClick = true;
    void doLevelClick(GameObject target, MouseEventType type)
    {
        if(type != MouseEventType.MouseDown || !canClick) 
            return;
        // Cleared on the first pick and never set again, so only one level can be chosen.
        canClick = false;
        int index = Array.IndexOf(levels, target);
        
        frame.fiveButton = index == 0;
        SpriteRenderer[] toScaleOut = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        Color targetColour = Color.white;
        targetColour.a = 0;
        foreach(SpriteRenderer sprite in toScaleOut){
            // Every sprite's tween carries the same completion callback, which activates the game
            // and destroys this selector.
            sprite.DOColor(targetColour, 0.75f).SetEase(Ease.Linear).OnComplete(() => {
                mainScriptHolder.SetActive(true);
                Destroy(this.gameObject);
            });
        }
    }
}
