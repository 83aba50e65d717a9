using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace minifight
{
    public class Box : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
        /// <summary>
        /// Movement stays locked while the open animation plays. After 1.2 s the callback runs and
        /// the box destroys itself, so act must not rely on this object.
        /// </summary>
        IEnumerator open(Action act)
        {
            GameManager.GetInstance().canMove = false;
            GetComponent<Animation>().Play();
            yield return new WaitForSeconds(1.2f);
            act.Invoke();
            Destroy(gameObject);
        }

        /// <summary>
        /// 打开宝箱
        /// </summary>
        /// <param name="act">Act.</param>
        public void OpenBox(Action act)
        {
            StartCoroutine(open(act));
        }
    }
}
