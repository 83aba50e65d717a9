/*
 * Drives one fighter in a scrolling mini battle. Update walks it along +x while the GameManager
 * allows movement. Once battle is allowed, it stops running and fires a skill trigger each time a
 * cooldown timer reaches attribute.attcd. ResetPosition puts it back into formation, shifted along
 * x by a saved monster start index, and cancels any running coroutine. GoInDoorFun starts a
 * scripted walk that Update leaves alone through the goInDoor flag; in Protect levels that walk
 * also sends the villager in after it reaches its lane.
 */
using UnityEngine;

namespace minifight
{
    public class Pet : MonoBehaviour
    {
        public Animator animator;
        public Attribute attribute;

        /// <summary>
        /// 0 1 2是英雄（阿鸾 苏白 谢烬） 3是魔界铠甲将 4是青丘兵
        /// </summary>
        public int index;

        /// <summary>
        /// Number appended to "Skill" to name the next animator trigger; PlayAttack advances it
        /// after each attack.
        /// </summary>
        public int skillIndex = 1;

        /// <summary>
        /// 是否正在跑进屋
        /// </summary>
        bool goInDoor;

        /// <summary>
        /// 动画状态机
        /// </summary>
        AnimatorStateInfo info;

        /// <summary>
        /// Seconds counted since the last attack, compared against attribute.attcd in Update.
        /// </summary>
        public float attackCounting;

        public float speed = 4;

        void Awake()
        {
            skillIndex = 1;
        }

        private void Start()
        {
        }

        /// <summary>
        /// 重置位置队形
        /// </summary>
        public void ResetPosition(int monsterCount , LevelType levelType)
        {
            if (animator != null)
            {
                animator.SetBool("Run", false);
            }

            goInDoor = false;
            // Cancels GoInDoor, whose last loop never ends on its own, and any pending GoNext.
            StopAllCoroutines();
            transform.eulerAngles = new Vector3(0, 90, 0);

            // Index 1 stands at z = -1.4, every other index at z = 1.1, both at x = 0.6 plus the
            // offset.
            if (index == 1)
            {
                transform.position = new Vector3(0.6f, 0, -1.4f) + GetOffset(monsterCount, levelType); ;
            }
            else
            {
                transform.position = new Vector3(0.6f, 0, 1.1f) + GetOffset(monsterCount, levelType);
            }
        }

        Vector3 GetOffset(int monsterCount, LevelType levelType)
        {
            // Defense levels read the GameManager's level type, not the parameter, and always get
            // a fixed x offset of 10.
            if (GameManager.GetInstance().levelType == LevelType.Defense)
                return new Vector3(10, 0, 0);

            if (levelType == LevelType.Normal)
            {
                // Offset grows with the saved start index, e.g. index 20 of 41 monsters gives 20 *
                // 82 / 41 = 40 on x; an index above the count is capped at the full 82.
                if (PlayerPrefs.GetInt("mini_monsterStartIndex", 0) > monsterCount)
                    return new Vector3(82, 0, 0);

                return PlayerPrefs.GetInt("mini_monsterStartIndex", 0) * new Vector3(82f / monsterCount, 0, 0);
            }
            else
            {
                if (PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) > monsterCount)
                    return new Vector3(84, 0, 0);

                return PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) * new Vector3(84f / monsterCount, 0, 0);
            }

        }

        private void OnEnable()
        {
        }

        //向左下方跑
        System.Collections.IEnumerator GoInDoor()
        {
            animator.SetBool("Run", true);

            //往左下
            while (transform.position.z > 0.69)
            {
                transform.Translate(Vector3.back * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1, 0, 0));
                yield return new WaitForFixedUpdate();
            }

            //往右
            while (transform.position.z < 0.69)
            {
                transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1, 0, 0));
                yield return new WaitForFixedUpdate();
            }

            // Runs alongside this coroutine, so the villager follows 0.5 s after the lane is
            // reached.
            StartCoroutine(GoNext());

            //继续往前走
            while (true)
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1, 0, 0));
                yield return new WaitForFixedUpdate();
            }
        }

        public void GoInDoorFun()
        {
            goInDoor = true;
            StartCoroutine(GoInDoor());
        }

        System.Collections.IEnumerator GoNext()
        {
            yield return new WaitForSeconds(0.5f);

            if (GameManager.GetInstance().levelType == LevelType.Protect)
            {
                GameManager.GetInstance().villager.GoInDoorFun();
            }
        }

        void Update()
        {
            // During the door run the coroutine owns movement, so no walking or attacking happens
            // here.
            if (goInDoor)
                return;

            // While the guide panel is visible, the fighter stands still and does not attack.
            if (GuidePanel.GetInstance().transform.gameObject.activeSelf)
            {
                if (animator != null)
                {
                    animator.SetBool("Run", false);
                }
                return;
            }

            if (GameManager.GetInstance().canMove && GameManager.GetInstance().levelType != LevelType.Defense)
            {
                if (animator != null)
                {
                    info = animator.GetCurrentAnimatorStateInfo(0);

                    // Running starts only from idle or run states, so a skill animation that is
                    // playing is not cut short.
                    if (info.IsName("Aidle") || info.IsName("Run"))
                    {
                        animator.SetBool("Run", true);
                        transform.LookAt(transform.position + new Vector3(1, 0, 0));
                    }
                }

                transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
            }

            if (animator != null && GameManager.GetInstance().canBattle)
            {
                info = animator.GetCurrentAnimatorStateInfo(0);

                // Setting the counter to attcd while still running means the += below pushes it
                // over the threshold, so the first attack fires on that same frame.
                if (info.IsName("Run"))
                {
                    animator.SetBool("Run", false);

                    attackCounting = attribute.attcd;
                }

                attackCounting += Time.deltaTime;

                if (attackCounting >= attribute.attcd)
                {
                    PlayAttack();
                    attackCounting = 0;
                }
            }
        }

        public void PlayAttack()
        {
            animator.SetTrigger("Skill" + skillIndex);

            // Heroes 0 to 2 alternate between skills 1 and 2, index 3 cycles 1 to 3, and index 4
            // cycles 1 to 4; any other index keeps the same skill.
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                    skillIndex = skillIndex + 1 > 2 ? 1 : skillIndex + 1;
                    break;
                case 3:
                    skillIndex = skillIndex + 1 > 3 ? 1 : skillIndex + 1;
                    break;
                case 4:
                    skillIndex = skillIndex + 1 > 4 ? 1 : skillIndex + 1;
                    break;
            }
        }
    }

}
