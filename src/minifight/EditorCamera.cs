/*
 * Destroys its own game object in Awake whenever GameManager.GetInstance() returns non-null, so it
 * survives only when no manager exists.
 */
using UnityEngine;

namespace minifight
{
    public class EditorCamera : MonoBehaviour {

        // Use this for initialization
        void Awake () {
            if (GameManager.GetInstance() != null)
            {
                DestroyImmediate(this.gameObject);
            }
        }
        void Start () {
            
        }
    }
}
