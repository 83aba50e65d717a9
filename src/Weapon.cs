/*
 * Moves a projectile toward targetpos, calls action when it hits, then destroys the projectile.
 * Start sets up the motion once for the chosen type: PARABOLA gets a single physics impulse, and
 * VORTEX is placed on the target and calls action on a timer. FixedUpdate checks for hits:
 * STRAIGHT steps toward the target and hits within 0.1 units, and PARABOLA hits once its height
 * drops below 0.5. type, targetpos and action should be set before Start, because Start reads them
 * only once.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 武器脚本
/// </summary>
public class Weapon : MonoBehaviour
{
    /// <summary>
    /// 类型
    /// </summary>
    public WeaponType type;

    public string hitfx;

    /// <summary>
    /// 目标位置
    /// </summary>
    public Vector3 targetpos;

    /// <summary>
    /// 碰到目标的操作
    /// </summary>
    public Action action;

    void Start()
    {
        switch (type)
        {
            case WeaponType.PARABOLA:
                {
                    /*抛物线运动*/
                    /*求发射初速度和发射角度*/
                    float distance_x = Mathf.Abs(transform.position.x - targetpos.x); //水平方向的位移
                    Vector3 forwardDir = (targetpos - transform.position).normalized;
                    // The x and y of the direction are fixed at -1 and 0.8, and only z comes from
                    // the target. The whole vector is scaled by the horizontal distance, so
                    // distance_x = 4 gives (-1, 0.8, z) * 200. The call relies on a Rigidbody on
                    // the same object.
                    GetComponent<Rigidbody>().AddForce(new Vector3(-1, 0.8f, forwardDir.z) * distance_x * 50);
                }
                break;
            case WeaponType.VORTEX:
                transform.position = targetpos;
                StartCoroutine(VorTex());
                break;
        }
    }

    void FixedUpdate()
    {
        switch (type)
        {
            case WeaponType.STRAIGHT:
                {
                    Vector3 dir = (targetpos - transform.position).normalized;
                    // The projectile moves 10 units per second along the current direction. Inside
                    // FixedUpdate, Time.deltaTime returns the fixed step.
                    transform.position+=dir * Time.deltaTime * 10;
                    if (Vector3.Distance(transform.position, targetpos) < 0.1f)
                    {
                        Attack();
                    }
                }
                break;
            case WeaponType.PARABOLA:
                {
                    if (transform.position.y < 0.5f)
                    {
                        Attack();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Calls action three times, then destroys the weapon. The first pass starts its counter at
    /// 0.5, so the first call happens at once, inside Start, before the first yield. Each later
    /// call waits until more than 0.5 seconds of fixed steps have added up.
    /// </summary>
    IEnumerator VorTex()
    {
        for (int i = 0; i < 3; i++)
        {
            float timecouning = 0;
            if (i == 0)
            {
                timecouning = 0.5f;
            }
            while (true)
            {
                timecouning += Time.deltaTime;
                if (timecouning > 0.5f)
                {
                    if (action != null)
                    {
                        action();
                    }
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// STRAIGHT and PARABOLA share this hit path. The callback runs before Destroy, so action still
    /// sees the weapon in place.
    /// </summary>
    private void Attack()
    {
        if (action != null)
        {
            action();
        }
        Destroy(gameObject);
    }
}
