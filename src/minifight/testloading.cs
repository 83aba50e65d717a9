using UnityEngine;
namespace minifight
{
    public class testloading : MonoBehaviour {

        // Use this for initialization
        void OnEnable () {
            // Set on every enable, because an Animator loses its parameter values when its object
            // is disabled.
            GetComponent<Animator>().SetBool("Run",true);
		}
		
		// Update is called once per frame
		void Update () {
			
		}
    }
}
