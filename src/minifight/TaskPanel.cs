/*
 * Shows one rolling side task at a time: clear a set floor, kill a number of minions or kill a
 * boss. Completion pays gold after a coin-fly animation. The active type is kept in
 * mini_task_type, and the value TaskType.Max means no task. awardGold and awardNum are indexed by
 * the type's int value, and progress is kept in mini_task_num. ShowTask starts a new task or shows
 * the current one once per floor. AddTaskNum counts progress and calls MissonComplete, which
 * chains pulse tweens into FlyMoney, and only the end of FlyMoney resets the type.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using DG.Tweening.Core.Enums;

namespace minifight
{
    public class TaskPanel : MonoBehaviour
    {
        private UnityEngine.UI.Text taskText;
        private UnityEngine.UI.Text count;
        private Transform newTask;
        public bool isAnimation;
        private GameObject moneyPrefab;
        private Transform gold;

        private Transform taskOver;


        private RectTransform flyMoney;

        /// <summary>
        /// Current task type as an int; TaskType.Max means no task and is the value restored when
        /// none is saved.
        /// </summary>
        private int type = (int)TaskType.Max;
        /// <summary>
        /// Base gold reward per task type; the floor bonus from mini_addtionGold is added on top.
        /// </summary>
        private List<int> awardGold = new List<int>();
        /// <summary>
        /// Target count per task type, read for the Monster and BossOne tasks.
        /// </summary>
        private List<int> awardNum = new List<int>();

        private static TaskPanel _instance;
        public static TaskPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TaskPanel();
            }
            return _instance;
        }

        void Awake()
        {
            // The scene instance replaces any lazily made one, so GetInstance returns this
            // component after Awake.
            _instance = this;
            moneyPrefab = Resources.Load("mini/ui/Gold") as GameObject;
            gold = transform.FindChild("Gold");
            count = transform.FindChild("Count").GetComponent<Text>();
            taskText = transform.FindChild("TaskText").GetComponent<Text>();

            taskOver = GameObject.Find("TaskOver").transform;

            newTask = GameObject.Find("NewTask").transform;

            // Both the new-task banner and the panel start at zero scale and appear later through
            // tweens.
            newTask.localScale = Vector2.zero;
            transform.localScale = Vector2.zero;

            type = PlayerPrefs.GetInt("mini_task_type", (int)TaskType.Max);

            // Index order follows the type's int value: 800/2, 500/20 and 1000/1 for the types 0,
            // 1 and 2.
            awardGold.Add(800);
            awardGold.Add(500);
            awardGold.Add(1000);

            awardNum.Add(2);
            awardNum.Add(20);
            awardNum.Add(1);
        }

        void Start()
        {
            
        }

        public void ShowTask()
        {
            // The per-floor key records whether this floor's task was already completed; once it
            // holds 1, no task is shown there.
            if (PlayerPrefs.GetInt("misson" + GameManager.GetInstance().savedata.GetFloorUse(), 0) == 0)
            {
                StartCoroutine(ShowTaskIE());
            }
        }

        private IEnumerator ShowTaskIE()
        {
            yield return new WaitForSeconds(1.5f);

            // With no task, a new one is rolled only while taskRefresh holds 1 (default); the roll
            // sets it to 0.
            if (type == (int)TaskType.Max)
            {
                if (PlayerPrefs.GetInt("taskRefresh", 1) == 1)
                {
                    PlayerPrefs.SetInt("taskRefresh", 0);
                    RefreshNewTask();
                    PlayerPrefs.Save();
                }
            }
            else
            {
                // A zero-scaled panel means the existing task is not on screen yet, so it is
                // refreshed and scaled in.
                if (transform.localScale == Vector3.zero)
                {
                    Refresh();
                    transform.DOScale(1f, 1.0f);
                }
            }
        }

        public void Refresh()
        {
            switch ((TaskType)type)
            {
                case TaskType.Level:
                    taskText.text = "任务:通过第 " + PlayerPrefs.GetInt("mini_task_level") + " 关";
                    break;
                case TaskType.Monster:
                    taskText.text = "任务:消灭 " + PlayerPrefs.GetInt("mini_task_num", 0) + "/" + awardNum[type] + " 只小怪";
                    break;
                case TaskType.BossOne:
                    taskText.text = "任务:消灭 " + PlayerPrefs.GetInt("mini_task_num", 0) + "/" + awardNum[type] + " 只头领";
                    break;
            }
            // The floor bonus is computed once and kept until FlyMoney resets it to 0, e.g. floor
            // 37 gives 37/10*100 = 300.
            if (PlayerPrefs.GetInt("mini_addtionGold", 0) == 0)
            {
                PlayerPrefs.SetInt("mini_addtionGold", GameManager.GetInstance().savedata.GetFloorUse() / 10 * 100);
            }
            // Shown reward, e.g. base 800 plus 300 bonus gives 1100.
            count.text = (awardGold[type] + PlayerPrefs.GetInt("mini_addtionGold")).ToString();
        }

        public void RefreshNewTask()
        {
            int newType = 0;
            // The first task ever is always BossOne; later ones are random.
            if (PlayerPrefs.GetInt("first_Task", 0) == 0)
            {
                PlayerPrefs.SetInt("first_Task", 1);
                newType = (int)TaskType.BossOne;
            }
            else
            {
                // Range(0, 99) yields 0..98, so % 3 gives 0, 1 or 2, each 33 times.
                newType = UnityEngine.Random.Range(0, 99) % 3;
            }
            type = newType;
            if (type == (int)TaskType.Level)
            {
                // Target floor is two past the current one, e.g. floor50 1 and floor 7 gives 59.
                PlayerPrefs.SetInt("mini_task_level", GameManager.GetInstance().savedata.floor50 * 50 + GameManager.GetInstance().savedata.floor + 2);
            }
            PlayerPrefs.SetInt("mini_task_type", newType);
            PlayerPrefs.Save();
            Refresh();
            gold.gameObject.SetActive(true);
            // Pulses the banner 1.5/1.3 three times, shrinks it away, then scales the task panel
            // in.
            newTask.DOScale(1.5f, 1f).OnComplete(() =>
            {
                newTask.DOScale(1.3f, 0.5f).OnComplete(() =>
                {
                    newTask.DOScale(1.5f, 0.5f).OnComplete(() =>
                    {
                        newTask.DOScale(1.3f, 0.5f).OnComplete(() =>
                        {
                            newTask.DOScale(1.5f, 0.5f).OnComplete(() =>
                            {
                                newTask.DOScale(0, 1f).OnComplete(() =>
                                {
                                    transform.DOScale(1f, 0.5f);
                                });
                            });
                        });
                    });
                });
            });
        }

        private void MissonComplete()
        {
            // Marks this floor done and sets missionOn to 0, so AddTaskNum ignores events while it
            // stays 0.
            PlayerPrefs.SetInt("misson" + GameManager.GetInstance().savedata.GetFloorUse(), 1);
            PlayerPrefs.SetInt("missionOn", 0);
            PlayerPrefs.Save();

            // isAnimation stays true until the coin has flown and the gold has been added in
            // FlyMoney.
            isAnimation = true;
            GameManager.GetInstance().GuidePause();

            switch ((TaskType)type)
            {
                case TaskType.Level:
                    taskText.text = "<color=green>任务:通过第 " + PlayerPrefs.GetInt("mini_task_level", 0) + " 关</color>";
                    break;
                case TaskType.Monster:
                    taskText.text = "<color=green>任务：消灭 " + awardNum[type] + "/" + awardNum[type] + " 只小怪</color>";
                    break;
                case TaskType.BossOne:
                    taskText.text = "<color=green>任务：消灭 " + awardNum[type] + "/" + awardNum[type] + " 只首领</color>";
                    break;
            }

            // Pulses the completion badge, hides it and the panel, then starts the gold payout.
            taskOver.transform.DOScale(1.2f, 1f).OnComplete(() =>
            {
                taskOver.transform.DOScale(1f, 0.5f).OnComplete(() =>
                {
                    taskOver.transform.DOScale(1.2f, 0.5f).OnComplete(() =>
                    {
                        taskOver.transform.DOScale(0f, 0.5f).OnComplete(() =>
                        {
                            transform.DOScale(0f, 0.5f);
                            FlyMoney();
                        });
                    });
                });
            });
            
        }




        private IEnumerator waitOpen(float time, Action act)
        {
            yield return new WaitForSeconds(time);
            if (act != null)
            {
                act();
            }
        }

        private void fly(Action Act, Vector3 endpos)
        {
            // Spawns the fly effect where the prefab coin is, replaces that coin with it and moves
            // it to endpos over 1 s. Act runs after a 1 s interval, in step with the move.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendCallback(() =>
            {
                GameObject obj = Resources.Load("mini/fx/eatcoin") as GameObject;
                GameObject itemFly = GameObject.Instantiate(obj);
                itemFly.transform.parent = GameObject.Find("FlyMoneyFather").transform;
                itemFly.transform.position = flyMoney.position;
                // Keeps the position but zeroes local z, so the effect sits on the parent's plane.
                itemFly.transform.localPosition = new Vector3(itemFly.transform.localPosition.x, itemFly.transform.localPosition.y, 0f);
                Destroy(flyMoney.gameObject);
                itemFly.transform.DOMove(endpos, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    Destroy(itemFly);
                });
            });
            mySequence.AppendInterval(1f);
            mySequence.AppendCallback(() =>
            {
                if (Act != null)
                {
                    Act();
                }
            });
        }

        private void FlyMoney()
        {
            // Adds the whole reward to mini_temp_gold at once, before the animation starts.
            PlayerPrefs.SetInt("mini_temp_gold", PlayerPrefs.GetInt("mini_temp_gold", 0) + (awardGold[type] + PlayerPrefs.GetInt("mini_addtionGold")));
            // Keeps the bonus before it is cleared, so the later AddGold still pays base plus
            // bonus.
            int tempGold = PlayerPrefs.GetInt("mini_addtionGold");
            PlayerPrefs.SetInt("mini_addtionGold", 0);
            gold.gameObject.SetActive(false);
            flyMoney = Instantiate(moneyPrefab, GameObject.Find("FlyMoneyFather").transform).GetComponent<RectTransform>();
            flyMoney.anchoredPosition3D = new Vector3(-354f, 207f, 10f);
            flyMoney.localScale = Vector3.one;
            flyMoney.DOScale(2f, 1f);
            // Once the coin has grown into place, the guide pause from MissonComplete is lifted
            // only when canBattle is false.
            flyMoney.DOAnchorPos(new Vector3(-354f, 200f, 0f), 1f).OnComplete(() =>
            {
                if (!GameManager.GetInstance().canBattle)
                {
                    GameManager.GetInstance().GuideUnPause();
                }
                StartCoroutine(waitOpen(0.1f, () =>
                {
                    fly(() =>
                    {
                        AudioManager.Instance.PlayEffectMusic("getItem", 0, 1f);
                        // Gold is added only after the coin reaches the gold icon, and taken back
                        // out of mini_temp_gold (isTask), then the task is cleared.
                        GameManager.GetInstance().savedata.AddGold(awardGold[type] + tempGold, false, true);
                        isAnimation = false;
                        type = (int)TaskType.Max;
                        PlayerPrefs.SetInt("mini_task_type", (int)TaskType.Max);
                        PlayerPrefs.Save();
                    }, AccountPanel.GetInstance().transform.FindChild("GoldPanel/Icon (1)").transform.position);
                }));
            });
        }

        public void AddTaskNum(TaskType taskType)
        {
            // missionOn defaults to 1, so counting only stops after MissonComplete has written 0.
            if (PlayerPrefs.GetInt("missionOn", 1) == 0)
            {
                return;
            }
            // Events for a type other than the active one are ignored; Level events never raise
            // mini_task_num.
            if ((int)taskType == type)
            {
                if (taskType != TaskType.Level)
                {
                    PlayerPrefs.SetInt("mini_task_num", PlayerPrefs.GetInt("mini_task_num", 0) + 1);
                }
                // Count tasks finish when the count reaches the target; the level task finishes
                // only on a normal floor that is the target floor.
                if ((PlayerPrefs.GetInt("mini_task_num", 0) >= awardNum[type] && taskType != TaskType.Level) ||
                    (GameManager.GetInstance().levelType == LevelType.Normal && taskType == TaskType.Level && PlayerPrefs.GetInt("mini_task_level", 0) == GameManager.GetInstance().savedata.floor50 * 50 + GameManager.GetInstance().savedata.floor))
                {
                    MissonComplete();
                    // The counter resets right after completion, so the next task starts from 0.
                    PlayerPrefs.SetInt("mini_task_num", 0);
                }
                else
                {
                    Refresh();
                }
            }
            PlayerPrefs.Save();
        }
    }
}
