/*
 * Fills one hero card from an Attribute. Init binds the sliders and texts, under a 'have' child on
 * the battle screen or directly under the given transform otherwise, and Refresh writes the values
 * or hides the card when the attribute is null. The battle variant shows current HP with a bar,
 * the other shows only max HP as text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class heroUI
    {
        int index;
        bool battleui;
        public Transform transform;
        Slider hpslider;
        Slider expslider;
        Text nameText;
        Text attText;
        Text defText;
        Text lvText;
        Text hpText;
        Text expText;

        public void Init(Transform t, bool isbattle = false, int topIndex = 0)
        {
            battleui = isbattle;
            transform = t;
            if (isbattle)//是战斗界面
            {
                index = topIndex;
                hpslider = t.FindChild("have/hpslider").GetComponent<Slider>();
                hpText = hpslider.transform.FindChild("hp").GetComponent<Text>();
                expslider = t.FindChild("have/expslider").GetComponent<Slider>();
                expText = expslider.transform.FindChild("exp").GetComponent<Text>();
                nameText = t.FindChild("have/name").GetComponent<Text>();
                attText = t.FindChild("have/att").GetComponent<Text>();
                defText = t.FindChild("have/def").GetComponent<Text>();
                lvText = t.FindChild("have/lv").GetComponent<Text>();
            }
            else
            {
                hpslider = t.FindChild("hpslider").GetComponent<Slider>();
                hpText = hpslider.transform.FindChild("hp").GetComponent<Text>();
                expslider = t.FindChild("expslider").GetComponent<Slider>();
                expText = expslider.transform.FindChild("exp").GetComponent<Text>();
                nameText = t.FindChild("name").GetComponent<Text>();
                attText = t.FindChild("att").GetComponent<Text>();
                defText = t.FindChild("def").GetComponent<Text>();
                lvText = t.FindChild("lv").GetComponent<Text>();
            }
            // Both bars get maxValue 1.05 because Refresh adds a small offset to each ratio; full
            // HP gives 1 + 0.05, exactly the maximum.
            hpslider.maxValue = expslider.maxValue=1.05f;
        }
        public void Refresh(Attribute attribute)
        {
            if (attribute != null)
            {
                //该英雄存在
                if (battleui)
                {
                    // On the battle screen the card's fields sit under a 'have' child, which is
                    // switched on together with the card.
                    transform.FindChild("have").gameObject.SetActive(true);
                }
                transform.gameObject.SetActive(true);
                if (battleui)
                {
                    // Example: 30 of 120 HP gives 0.25 + 0.05 = 0.30.
                    hpslider.value = (float)attribute.HP / attribute.maxhp+0.05f;
                    hpText.text = string.Empty + attribute.HP;
                }
                else
                {
                    hpText.text = string.Empty + attribute.maxhp;
                }

                nameText.text = attribute.name;
                attText.text = attribute.att + string.Empty;
                defText.text = attribute.def + string.Empty;
                lvText.text = "等级" + attribute.lv;
                // Hero experience needed for the next level: 25, 50, 75, 100 and 150 for levels 1
                // to 5, then (level-5)*200+150, so level 7 needs 550.
                int maxExp=(attribute.lv - 5) * 200 + 150;
                switch (attribute.lv)
                {
                    case 1:
                        maxExp = 25;
                        break;
                    case 2:
                        maxExp = 50;
                        break;
                    case 3:
                        maxExp = 75;
                        break;
                    case 4:
                        maxExp = 100;
                        break;
                    case 5:
                        maxExp = 150;
                        break;
                }
                // Example: 60 of 150 at level 5 gives 0.4 + 0.09 = 0.49.
                expslider.value = (float)attribute.exp / maxExp+0.09f;
                expText.text = attribute.exp + "/" + maxExp;
            }
            else
            {
                // A null attribute means the slot has no hero, so the whole card is hidden.
                transform.gameObject.SetActive(false);
            }
        }
    }
}
