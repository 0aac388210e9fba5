/*
 * Shows the running earnings total to eight decimal places. On each update it also triggers an
 * "Up" animation showing the gain since the previous value, and a zero change skips the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Counter : MonoBehaviour {
    [SerializeField] Text countertext;
    [SerializeField] Text counteranim;
    [SerializeField] Animator counteranimcontrol;

    float moneyCache = 0;

    public void UpdateEarnings(float newVal) {
        StartCoroutine(PlayCounter(newVal - moneyCache));
        moneyCache = newVal;
        countertext.text = moneyCache.ToString("F8");
    }

    IEnumerator PlayCounter(float delta) {
        if(delta.Equals(0)) {yield break;}
        counteranim.text = "+"+ delta.ToString("F8");
        counteranimcontrol.SetTrigger("Up");
        yield break;
    }
}
