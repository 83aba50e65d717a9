/*
 * Drives a monster's model: Start must run before PlayAttack or PlayDie, since it finds the child
 * Animator those triggers use; attack hands the monster to the attackAct callback, if one is set.
 */
using System;
using UnityEngine;

namespace minifight
{
    public class UIMonster : MonoBehaviour
    {
        public Monster monster;
        public Action<Monster> attackAct;

        Animator animator;

        void Start()
        {
            animator = transform.GetComponentInChildren<Animator>();//取得动画机

            if (monster.info.idle != " ")//如果有idle动画
                animator.SetBool(monster.info.idle, true);
        }
        // Update is called once per frame
        void Update()
        {
        }

        public void PlayAttack()
        {
            // Uses the first skill's animation name as the attack trigger.
            animator.SetTrigger(monster.attribute.skilllist[0].anim);
        }
        public void PlayDie()
        {
            animator.SetTrigger(monster.info.die);
        }
        public void attack()
        {   
            if (attackAct != null)
                attackAct(monster);
        }
    }
}
