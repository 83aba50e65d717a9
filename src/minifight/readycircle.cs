/*
 * On each enable, scales the object up from zero at 20 per second until its x scale reaches 20.
 */
using UnityEngine;

namespace minifight
{
    public class readycircle : MonoBehaviour {
        void OnEnable () {
            transform.localScale = Vector3.zero;
        }
	
        void FixedUpdate () {
            if (transform.localScale.x < 20)
            {
                transform.localScale = transform.localScale + Vector3.one * 20 * Time.deltaTime;
            }
        }
    }
}
