/*
 * Destroys its GameObject waittime seconds after Start. Meanwhile it can optionally play a
 * half-second DOTween shake (strength 10, vibrato 10, randomness 90) and a scale-up to 1.2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class WaitDestroy : MonoBehaviour {
    public float waittime;

    public bool Shake;

    public bool Scale;
	// Use this for initialization
	void Start () {
        if (Shake)
        {
            this.transform.DOShakePosition(0.5f, 10, 10, 90, false);
        }
        if (Scale)
        {
            this.transform.DOScale(1.2f, 0.5f);
        }
        StartCoroutine(waitDestroy());
	}

    IEnumerator waitDestroy()
    {
        yield return new WaitForSeconds(waittime);
        Destroy(this.gameObject);
    }
}
