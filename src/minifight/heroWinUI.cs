/*
 * Victory-screen card for one hero. Init places a copy of the hero model, Refresh fills the texts
 * and sliders from an Attribute, and the AddExp coroutine animates experience gain, including
 * level-ups, before asking WinPanel to show its button. Refresh must run before AddExp, because
 * AddExp reads the stored attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class heroWinUI : PanelBase
    {
        private Attribute playerattribute;
        private Animator animator;
        /// <summary>
        /// The level-up markers Up0 to Up2, shown on each level gained and hidden by HideUp.
        /// </summary>
        private GameObject[] upImages = new GameObject[3];
        public heroWinUI()
        {
        }

        public void Init(Transform t, int id)
        {
            transform = t;
            // The model is loaded as "mini/Player" plus the hero id and placed inside this panel.
            var prefab = Resources.Load("mini/Player" + id) as GameObject;
            var model = UnityEngine.Object.Instantiate(prefab, transform);
            model.transform.localPosition = new Vector3(0, 41.5f, -295);
            model.transform.localScale = Vector3.one * 80;
            model.transform.localRotation = Quaternion.Euler(new Vector3(0, 168, 0));
            animator = model.GetComponent<Animator>();
            for (int i = 0; i < upImages.Length; i++)
            {
                upImages[i] = t.FindChild("Up" + i).gameObject;
            }
            // The copy keeps its Animator but loses its Player component.
            UnityEngine.Object.Destroy(model.GetComponent<Player>());
        }

        public void HideUp()
        {
            for (int i = 0; i < upImages.Length; i++)
            {
                upImages[i].SetActive(false);
            }
        }

        public void Refresh(Attribute attribute)
        {
            playerattribute = attribute;
            // A hero at 0 hp or below plays the Upset trigger.
            if (playerattribute.hp <= 0)
            {
                animator.SetTrigger("Upset");
            }

            var name = transform.FindChild("name").GetComponent<Text>();
            name.text = attribute.name;

            var lv = transform.FindChild("lv").GetComponent<Text>();
            var att = transform.FindChild("att").GetComponent<Text>();
            var def = transform.FindChild("def").GetComponent<Text>();
            var exp = transform.FindChild("exp").GetComponent<Text>();
            var expslider = transform.FindChild("expslider").GetComponent<Slider>();
            var hp = transform.FindChild("hp").GetComponent<Text>();
            var hpslider = transform.FindChild("hpslider").GetComponent<Slider>();

            // Experience needed for the next level. Levels 1 to 5 use 25, 50, 75, 100 and 150;
            // from level 6 the formula applies, so level 6 needs 350 and level 8 needs 750.
            int maxexp = (playerattribute.lv - 5) * 200 + 150;
            switch (playerattribute.lv)
            {
                case 1:
                    maxexp = 25;
                    break;
                case 2:
                    maxexp = 50;
                    break;
                case 3:
                    maxexp = 75;
                    break;
                case 4:
                    maxexp = 100;
                    break;
                case 5:
                    maxexp = 150;
                    break;
            }
            lv.text = " 等级 " + attribute.lv;
            // Attack and defence of 100000 or more are shown in units of 10000 with one decimal,
            // so 123456 becomes 12.3万. Experience and hp switch at 1000000.
            att.text = " " + (attribute.att >= 100000 ? (attribute.att / 10000f).ToString("F1") + "万" : attribute.att.ToString());
            def.text = " " + (attribute.def >= 100000 ? (attribute.def / 10000f).ToString("F1") + "万" : attribute.def.ToString());
            exp.text = (attribute.exp >= 1000000 ? (attribute.exp / 10000f).ToString("F1") + "万" : attribute.exp.ToString()) + "/" +
                (maxexp * 100 >= 1000000 ? (maxexp / 10000f).ToString("F1") + "万" : maxexp.ToString());
            // The slider is offset by 0.1, and hp by 0.05, so a bar never looks completely empty.
            expslider.value = (float)attribute.exp / maxexp + 0.1f;
            hp.text = (attribute.hp >= 1000000 ? (attribute.hp / 10000f).ToString("F1") + "万" : attribute.hp.ToString()) + "/" +
                (attribute.maxhp >= 1000000 ? (attribute.maxhp / 10000f).ToString("F1") + "万" : attribute.maxhp.ToString());
            hpslider.value = (float)attribute.hp / attribute.maxhp + 0.05f;
        }


        public IEnumerator AddExp(int getexp)
        {
            Text expText = transform.FindChild("exp").GetComponent<Text>();
            Slider slider = transform.FindChild("expslider").GetComponent<Slider>();
            // The multiplier is floor + 50 × floor50 − level, halved with integer division above
            // floor 10, and it is never below 1. For example, floor 12, floor50 0 and level 4 give
            // 8, then 4.
            var floorcaculate = GameManager.GetInstance().savedata.floor + (50 * GameManager.GetInstance().savedata.floor50) - playerattribute.lv;
            if (GameManager.GetInstance().savedata.floor > 10)
            {
                floorcaculate = floorcaculate / 2;
            }
            int finalexp = getexp * (floorcaculate > 0 ? floorcaculate : 1);
            Debug.Log(playerattribute.name + "最终经验值:" + finalexp);
            // The step size is fixed once from the current deltaTime, so any gain takes about 2 /
            // deltaTime steps.
            float addspeed = (finalexp) * Time.deltaTime * 0.5f;

            float targetvalue = playerattribute.exp + (finalexp); //目标值
            float currentvalue = playerattribute.exp; //当前值
            int lvupcount = 0;

            int maxexp = (playerattribute.lv - 5) * 200 + 150;
            switch (playerattribute.lv)
            {
                case 1:
                    maxexp = 25;
                    break;
                case 2:
                    maxexp = 50;
                    break;
                case 3:
                    maxexp = 75;
                    break;
                case 4:
                    maxexp = 100;
                    break;
                case 5:
                    maxexp = 150;
                    break;
            }

            while (currentvalue < targetvalue)
            {
                currentvalue += addspeed;
                // Several level-ups can happen in one call, one per step that crosses the
                // threshold.
                if (((int)currentvalue) >= maxexp)
                {
                    for (int i = 0; i < upImages.Length; i++)
                    {
                        upImages[i].SetActive(true);
                    }
                    AudioManager.Instance.PlayEffectMusic("levelUp");

                    lvupcount++;
                    // Overflow carries into the next level: the threshold just reached comes off
                    // both the count and the target.
                    targetvalue -= maxexp;
                    // For example, 20 exp at level 1 gaining 10 has a target of 30, which crosses
                    // 25, so the target becomes 5 and level 2 needs 50.
                    currentvalue -= maxexp;
                    // maxexp below is recomputed from playerattribute.lv after this call.
                    GameManager.GetInstance().playerlist[playerattribute.id - 1].UpdateLv();

                    Refresh(playerattribute);
                    UIManager.GetInstance().RefreshPlayer();
                    animator.Play("Jump");
                    maxexp = (playerattribute.lv - 5) * 200 + 150;
                    switch (playerattribute.lv)
                    {
                        case 1:
                            maxexp = 25;
                            break;
                        case 2:
                            maxexp = 50;
                            break;
                        case 3:
                            maxexp = 75;
                            break;
                        case 4:
                            maxexp = 100;
                            break;
                        case 5:
                            maxexp = 150;
                            break;
                    }
                    var prefab = Resources.Load("mini/fx/lvup") as GameObject;
                    var g = UnityEngine.Object.Instantiate(prefab, transform);
                    g.transform.localPosition = new Vector3(0, 0, -400);
                    g.transform.localScale = Vector3.one;
                }
                int showvalue = (int)currentvalue;
                expText.text = showvalue + "/" + maxexp;
                slider.value = currentvalue / maxexp + 0.1f;
                // One step per fixed update.
                yield return new WaitForFixedUpdate();
            }
            // The leftover exp after any level-ups is stored as an integer.
            playerattribute.exp = (int)targetvalue;
            WinPanel.GetInstance().ShowButton();
        }
    }
}
