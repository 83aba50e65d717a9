/*
 * Relays animation events to the Monster found among the parents at Start, calling attack, or die
 * with false, only when one was found.
 */
using UnityEngine;

namespace minifight
{
    public class eventRecieve : MonoBehaviour {

        Monster monster;
        // Use this for initialization
        void Start () {
            monster = GetComponentInParent<Monster>();
        }
	
        // Update is called once per frame
        void Update () {
	
        }

        public void attack()
        {
            if (monster)
            {
                monster.attack();
            }
        }

        public void die()
        {
            if (monster)
            {
                monster.die(false);
            }
        }
    }
}
