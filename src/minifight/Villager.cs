/*
 * Moves a villager. While not still and not heading indoors, it runs right each frame whenever
 * GameManager allows movement on a Protect level, and otherwise stands idle. GoInDoorFun takes
 * over from Update for good and starts a coroutine that walks the villager to the z = -0.2 line
 * and then runs right without end. WaveHand stops the walk and starts the wave animation.
 * StopWaveHand ends the wave but leaves Still set, so walking does not resume.
 */
using UnityEngine;
using System.Collections;

namespace minifight
{
    public class Villager : MonoBehaviour
    {
        Animator animator;
        public bool Still;
        public LevelType levelType;
        public bool goInDoor;
        public float speed = 4.0f;

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        void OnEnable()
        {
            // Clears the run flag each time the object is enabled, so the villager starts out
            // idle.
            animator.SetBool("Run", false);
        }

        IEnumerator GoInDoor()
        {
            animator.SetBool("Run", true);
            // Moves toward -z while z is above -0.2, then toward +z while below it. Any overshoot
            // from the first loop, at most one step, is taken back by the second.
            while (transform.position.z > -0.2)
            {
                transform.Translate(Vector3.back * speed * Time.deltaTime, Space.World);
                // Looking at a point one unit along +x keeps the villager facing right even while
                // it moves along z.
                transform.LookAt(transform.position + new Vector3(1, 0, 0));

                yield return new WaitForFixedUpdate();
            }

            while (transform.position.z < -0.2)
            {
                transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1, 0, 0));

                yield return new WaitForFixedUpdate();
            }


            // This loop never ends on its own. It stops only when Unity halts the coroutine, for
            // example when the object is disabled or destroyed.
            while (true)
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1, 0, 0));

                yield return new WaitForFixedUpdate();
            }
            
        }

        public void GoInDoorFun()
        {
            // Setting goInDoor before starting the coroutine makes Update return early from now
            // on. Nothing here clears the flag.
            goInDoor = true;

            StartCoroutine(GoInDoor());
        }

        void Update()
        {

            if (goInDoor)
            {
                return;
            }

            if(Still == false)
            {
                if (GameManager.GetInstance().canMove && levelType == LevelType.Protect)
                {
                    animator.SetBool("Victory", false);
                    animator.SetBool("Run", true);
                    transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);

                }
                else
                {
                    animator.SetBool("Run", false);
                }
            }
        }

        public void WaveHand()
        {
            Still = true;
            animator.SetBool("Wave Hand", true);
        }

        public void StopWaveHand()
        {
            animator.SetBool("Wave Hand", false);
        }
    }
}
