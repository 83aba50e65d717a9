/*
 * Forwards Unity lifecycle callbacks to delegates that other code assigns: fixed update, update,
 * 2D trigger entry, becoming invisible and gizmo drawing. Each override runs the BaseMono version
 * first, then the delegate if one is set, so plain objects can hook into the frame loop. It also
 * runs a callback once after a delay through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonoComponent : BaseMono
{

    public Action OnFixedUpdate;
    public Action OnUpdate;
    public Action OnGizmos;
    public Action<Collider2D> TriigerEnter2D;
    public Action BecameInvisble;
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (OnFixedUpdate != null)
            OnFixedUpdate();
    }

    public override void Update()
    {
        base.Update();
        if (OnUpdate != null)
            OnUpdate();
    }

    public override void OnTriggerEnter2D(Collider2D c)
    {
        base.OnTriggerEnter2D(c);
        if (TriigerEnter2D != null)
        {
            TriigerEnter2D(c);
        }
    }
    public override void OnBecameInvisible()
    {
        base.OnBecameInvisible();
        if (BecameInvisble != null)
        {
            BecameInvisble();
        }
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        if (OnGizmos != null)
        {
            OnGizmos();
        }
    }



    public void StartCoroutine(float time, Action<object> method)
    {
        // The callback is still invoked with one argument, which is null here.
        StartCoroutine(WaitForSecondsCoroutineParam(time, method, null));
    }
    public void StartCoroutine(float time, Action<object> method, object param)
    {
        StartCoroutine(WaitForSecondsCoroutineParam(time, method, param));
    }

    /// <summary>
    /// A time of exactly zero waits for the end of the current frame rather than zero seconds, so
    /// the callback never runs inside the StartCoroutine call itself.
    /// </summary>
    IEnumerator WaitForSecondsCoroutineParam(float time, Action<object> method, object param)
    {
        if (time == 0)
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSeconds(time);
        }
        method(param);
    }
}
