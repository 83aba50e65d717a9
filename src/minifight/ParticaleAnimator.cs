/*
 * Moves the attached particle system forward by real elapsed time every frame, so it keeps playing
 * when Time.timeScale is paused or scaled.
 */
using UnityEngine;

namespace minifight
{
    public class ParticaleAnimator : MonoBehaviour
    { 
      private  double lastTime;
      private ParticleSystem particle;
        private void Awake()
        {
           particle = GetComponent<ParticleSystem>();
         

        }
        private void Start()
        {
          
            this.lastTime = Time.realtimeSinceStartup;
        }
        private void Update()
        {
            float deltaTime = Time.realtimeSinceStartup - (float)this.lastTime;
            // Continues from the current state instead of restarting, and includes child systems.
            this.particle.Simulate(deltaTime, true, false);
            this.lastTime = Time.realtimeSinceStartup;
        }
    }
}
