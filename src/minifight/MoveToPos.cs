/*
 * Slides the object toward targetpos in local space at 200 units per second until within 3 units;
 * a zero target at Start means stay where it is.
 */
using UnityEngine;

namespace minifight
{
    public class MoveToPos : MonoBehaviour {
        public Vector3 targetpos;
        void Start() {
            if (targetpos == Vector3.zero) {
                targetpos = transform.localPosition;
            }
        }

        void FixedUpdate() {
            if (Vector3.Distance(transform.localPosition, targetpos) > 3) {
                Vector3 dir = (targetpos - transform.localPosition).normalized;
                transform.localPosition += dir * Time.deltaTime *200;
            }
        }
    }
}
