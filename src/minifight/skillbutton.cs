/*
 * Backs one battle button, either a hero skill (isSkill, id = hero number 1 to 3) or a consumable
 * item (id = slot 0 to 2). Init binds the widgets and hooks FixedUpdate, which counts the skill
 * cooldown only after Refresh has read cd and opened it. onclick casts through PlaySkill, starts
 * or clears UIManager's SkillWaiting, or spends an item and plays its fly-out animation before
 * GameManager.UseItem. Paid mode (itempay) keeps item counts in PlayerPrefs; trial mode keeps one
 * item per slot in savedata.items.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class skillbutton
    {
        /// <summary>
        /// Set by the first Refresh in which the hero is active; until then FixedUpdate does
        /// nothing and the cooldown never runs.
        /// </summary>
        bool open;
        /// <summary>
        /// Hero number 1 to 3 for a skill button; playerlist is indexed at playerid-1, which is
        /// also the UIManager waiting index used for this skill.
        /// </summary>
        int playerid=1;
        /// <summary>
        /// Item slot 0 to 2; selects the PlayerPrefs counter miniItemNum plus the slot, and waits
        /// under UIManager index 3 plus the slot.
        /// </summary>
        int itemId;
        public Transform transform;
        Text cdtext;
        Image cdimage;
        public Image itemIcon;//button Image
        GameObject tip;
        Text tipText;
        string itemName;
        GameObject itemNum;
        /// <summary>
        /// Seconds since the last cast; the skill is ready when this reaches cd.
        /// </summary>
        public float cdcounting;
        public float cd;
        ItemType itemType;
        /// <summary>
        /// Copy of itemType taken when an item is used, so the animation callbacks still know the
        /// item after trial mode resets itemType to None.
        /// </summary>
        ItemType itemTypeTemp;
        public void Init(Transform t,int id,bool isSkill=true)
        {
            transform = t;
            MonoComponent mono=t.gameObject.AddComponent<MonoComponent>();
            // The MonoComponent's fixed-update callback drives the cooldown for this plain class.
            mono.OnFixedUpdate = FixedUpdate;
            t.GetComponent<Button>().onClick.AddListener(onclick);
            cdtext = t.FindChild("cd").GetComponent<Text>();
            tip = t.FindChild("choose/Tips").gameObject;
            itemIcon = t.FindChild("icon").GetComponent<Image>();
            tipText = t.FindChild("choose/Tips").GetComponentInChildren<Text>();
            if (isSkill)
            {
                cdimage = t.FindChild("Image").GetComponent<Image>();
                playerid = id;
                itemType = ItemType.Skill;
                // The tip doubles as the unavailable message, so Init hides it only when the hero
                // is on the field.
                if(GameManager.GetInstance().playerlist[playerid-1].gameObject.activeSelf)
                    tip.SetActive(false);//该英雄存在
            }
            else
            {
                itemId = id;
                itemNum= t.FindChild("itemNum").gameObject;
                // With itempay the slot's item is fixed by itemId (0 bomb, 1 freeze bomb, 2
                // protect) and its count comes from PlayerPrefs; otherwise the icon and count are
                // hidden here.
                if (GameManager.GetInstance().itempay)
                {
                    switch (itemId)//刷新道具
                    {
                        case 0:RefreshItem(ItemType.Bomb);break;
                        case 1: RefreshItem(ItemType.FreezeBomb); break;
                        case 2: RefreshItem(ItemType.Protect); break;
                    }
                    RefreshItemNum();
                }
                else
                {
                    itemIcon.enabled = false;
                    itemNum.SetActive(false);
                }
            }
        }
        /// <summary>
        /// 刷新道具
        /// </summary>
        /// <param name="itemType"></param>
        public void RefreshItem(ItemType itemType)
        {
            this.itemType = itemType;
            switch (itemType)
            {
                case ItemType.Bomb:tip.SetActive(true);
                    // The sprite is taken from the Image on the same prefab that onclick
                    // instantiates for the flying animation.
                    itemIcon.sprite = Resources.Load<GameObject>("mini/ui/bomb").GetComponent<Image>().sprite;
                    tipText.text = "造成群体<color=red>伤害</color>";
                    itemName = "<color=red>炎爆术</color>";
                    itemIcon.enabled = true;
                    break;
                case ItemType.Protect:
                    tip.SetActive(true);
                    itemIcon.sprite = Resources.Load<GameObject>("mini/ui/protect").GetComponent<Image>().sprite;
                    tipText.text = "提高我方<color=green>防御</color>";
                    itemName = "<color=green>圣盾术</color>";
                    itemIcon.enabled = true;
                    break;
                case ItemType.FreezeBomb:
                    tip.SetActive(true);
                    itemIcon.sprite = Resources.Load<GameObject>("mini/ui/freezeBomb").GetComponent<Image>().sprite;
                    tipText.text = "造成群体<color=purple>眩晕</color>";
                    itemName = "<color=purple>眩晕术</color>";
                    itemIcon.enabled = true;
                    break;
                case ItemType.None:
                    tip.SetActive(false);//不隐藏的话游戏开始就会显示Tip
                    itemIcon.enabled = false;
                    break;
            }
        }
        public void Refresh()
        {
            // lv above 0 with hp at or below 0 means the hero fell; the tip then names the class
            // and says the skill cannot be used.
            if (GameManager.GetInstance().playerlist[playerid-1].attribute.lv>0&&GameManager.GetInstance().playerlist[playerid - 1].attribute.hp <= 0)
            {//阵亡tips
                tip.SetActive(true);
                switch (playerid)
                {
                    case 1: tipText.text = "<color=#ff1d1d>战士</color>阵亡无法使用"; break;
                    case 2: tipText.text = "<color=#de16ff>游侠</color>阵亡无法使用"; break;
                    case 3: tipText.text = "<color=#3dff1d>法师</color>阵亡无法使用"; break;
                }
            }
            else if(GameManager.GetInstance().playerlist[playerid - 1].gameObject.activeSelf)
                tip.SetActive(false);//该英雄存在
            else
                tip.SetActive(true);//该英雄不存在
            // Cooldown comes from the hero's second listed skill, read from local data rather than
            // the live attribute.
            SkillInfo info= GameManager.GetInstance().localdata.GetSkillInfo(GameManager.GetInstance().localdata.GetHeroInfo(playerid).skilllist[1]);
            cd = info.cd;
            if (GameManager.GetInstance().playerlist[playerid-1].gameObject.activeSelf)
            {
                if (!open)
                {
                    open = true;
                    // Starting the count at cd makes the skill usable at once after the first
                    // Refresh; later Refresh calls keep the running count.
                    cdcounting = cd;//可以直接使用
                }
            }
            else
            {
                cdimage.fillAmount = 1;
            }
        }
        void FixedUpdate()
        {
            if (open&& GameManager.GetInstance().playerlist[playerid - 1].gameObject.activeSelf)
            {
                // In FixedUpdate, Time.deltaTime is the fixed step, so cdcounting grows in
                // seconds.
                cdcounting+=Time.deltaTime;
                if(GameManager.GetInstance().playerlist[playerid - 1].attribute.hp<=0)
                {
                    // A dead hero shows a full overlay and no number.
                    cdimage.fillAmount = 1;
                    cdtext.text = string.Empty;
                }
                else if (cdcounting >= cd)
                {
                    cdimage.fillAmount = 0;
                    cdtext.text = string.Empty;
                    // Auto battle clicks on every fixed step while the skill is ready, until a
                    // successful cast resets cdcounting.
                    if (GameManager.GetInstance().auto)
                    {
                        //自动战斗
                        onclick();
                    }
                }
                else
                {
                    // Example: cd 10 and cdcounting 3.4 leave 6.6, shown as 7 with the overlay 66%
                    // filled.
                    float remaining = cd - cdcounting;
                    cdtext.text = Mathf.CeilToInt(remaining) + string.Empty;
                    cdimage.fillAmount = remaining / cd;
                }
            }
        }
        public void RefreshItemNum(bool guide=false)
        {
            // Guide mode labels the slot free; onclick later treats that label text as the sign of
            // a free use.
            if (guide)
            {
                itemNum.GetComponentInChildren<Text>().text = "免费";
                return;
            }
            switch (itemId)
            {
                case 0:
                    // An empty slot shows X0 in red, any other count in white.
                    if (PlayerPrefs.GetInt("miniItemNum0", 0) == 0)
                    {
                        itemNum.GetComponentInChildren<Text>().text = "<color=red>X0</color>";
                    }
                    else
                    {
                        itemNum.GetComponentInChildren<Text>().text = "<color=white>X" + PlayerPrefs.GetInt("miniItemNum0") + "</color>";
                    }
                    break;
                    case 1:
                    if (PlayerPrefs.GetInt("miniItemNum1", 0) == 0)
                    {
                        itemNum.GetComponentInChildren<Text>().text = "<color=red>X0</color>";
                    }
                    else
                    {
                        itemNum.GetComponentInChildren<Text>().text = "<color=white>X" + PlayerPrefs.GetInt("miniItemNum1") + "</color>";
                    }
                    break;
                case 2:
                    if (PlayerPrefs.GetInt("miniItemNum2", 0) == 0)
                    {
                        itemNum.GetComponentInChildren<Text>().text = "<color=red>X0</color>";
                    }
                    else
                    {
                        itemNum.GetComponentInChildren<Text>().text = "<color=white>X" + PlayerPrefs.GetInt("miniItemNum2") + "</color>";
                    }
                    break;
            }
        }
        public void onclick()
        {
            if (itemType == ItemType.Skill)
            {
                // Skill path: a click does anything only when the hero is present and cdcounting
                // has reached cd.
                if (GameManager.GetInstance().playerlist[playerid-1].gameObject.activeSelf)
                {//英雄在场上
                    if (cdcounting >= cd)
                    {//播放技能
                        // If PlaySkill returns true the cooldown restarts; otherwise the click
                        // starts UIManager's SkillWaiting for this skill, and a second click while
                        // it waits clears it.
                        if (GameManager.GetInstance().playerlist[playerid-1].PlaySkill())//如果有敌人
                        {
                            cdcounting = 0;
                            return;
                        }
                        if (UIManager.GetInstance().waitingIndex != playerid-1)//如果等待的不是这个技能
                        {
                            // Any other waiting skill or item is cleared before this one starts.
                            UIManager.GetInstance().ClearWaiting(false);
                            UIManager.GetInstance().skillWaitingCor= UIManager.GetInstance().StartCoroutine(UIManager.GetInstance().SkillWaiting(playerid-1,this.itemIcon.sprite));
                        }
                        else//该技能正在等待 再点一次取消
                        {
                            UIManager.GetInstance().ClearWaiting(true);
                        }
                    }
                }
                else//英雄不在场上
                {
                    // An absent hero's button opens the hero panel: number 3 for hero 3, number 2
                    // for heroes 1 and 2.
                    if (playerid == 3)
                    {
                        UIManager.GetInstance().ShowHeroPush(3,false,true);
                    }
                    else
                    {
                        UIManager.GetInstance().ShowHeroPush(2,false,true);
                    }
                }
            }
            else//道具
            {
                // Outside battle (canBattle false) a click either completes the guide's free use
                // or toggles waiting for this item without spending it.
                if (!GameManager.GetInstance().canBattle)
                {
                    if (itemNum.GetComponentInChildren<Text>().text.Equals("免费"))
                    {
                        // Finishing the guide step: the real count replaces the free label, the
                        // guide panel closes, guide step 3 is saved and every TV button becomes
                        // selectable again.
                        RefreshItemNum(false);
                        GuidePanel.GetInstance().Show(false);
                        PlayerPrefs.SetInt("mini_new_guide",3);
                        GameManager.GetInstance().GuideIndex = 3;
                        PlayerPrefs.Save();
                        foreach (TVBtn btn in UIManager.GetInstance().battleUI.GetComponent<ControlUITV>().buttons)
                        {
                            btn.canchoose=true;
                        }
                        return;
                    }
                    else
                    {
                        // Nothing to use: in trial mode the icon is off, in paid mode the stored
                        // count is 0 or less; the buy notice gets 1, 2 or 3 for bomb, freeze bomb
                        // and protect.
                        if ((!GameManager.GetInstance().itempay && !itemIcon.enabled) || (GameManager.GetInstance().itempay&& PlayerPrefs.GetInt("miniItemNum"+itemId, 0) <= 0))
                        {//没有道具
                            switch (itemType)
                            {
                                case ItemType.Bomb:
                                    BuyNoticePanel.GetInstance().Refresh("提示", 1, 0, 0,false);
                                    break;
                                case ItemType.FreezeBomb:
                                    BuyNoticePanel.GetInstance().Refresh("提示", 2, 0, 0, false);
                                    break;
                                case ItemType.Protect:
                                    BuyNoticePanel.GetInstance().Refresh("提示", 3, 0, 0, false);
                                    break;
                            }
                            return;
                        }
                        if (UIManager.GetInstance().waitingIndex != 3 + itemId)//如果等待的不是这个道具
                        {
                            UIManager.GetInstance().ClearWaiting(false);
                            UIManager.GetInstance().skillWaitingCor = UIManager.GetInstance().StartCoroutine(UIManager.GetInstance().SkillWaiting(3 + itemId, this.itemIcon.sprite));
                        }
                        else//该道具正在等待 再点一次取消
                        {
                            UIManager.GetInstance().ClearWaiting(true);
                        }
                        return;
                    }
                }
                // In battle the same check applies, except that the free label allows a use with a
                // count of 0; only paid mode shows the buy notice.
                if ((!GameManager.GetInstance().itempay && !itemIcon.enabled)||(GameManager.GetInstance().itempay&& PlayerPrefs.GetInt("miniItemNum"+itemId, 0) <= 0&&!itemNum.GetComponentInChildren<Text>().text.Equals("免费")))
                {//没有道具
                    if (GameManager.GetInstance().itempay)
                    {
                        switch (itemType)
                        {
                            case ItemType.Bomb:
                                BuyNoticePanel.GetInstance().Refresh("提示", 1, 0, 0, false);
                                break;
                            case ItemType.FreezeBomb:
                                BuyNoticePanel.GetInstance().Refresh("提示", 2, 0, 0, false);
                                break;
                            case ItemType.Protect:
                                BuyNoticePanel.GetInstance().Refresh("提示", 3, 0, 0, false);
                                break;
                            case ItemType.None:
                                break;
                        }
                    }
                    return;
                }
                itemTypeTemp = itemType;
                if (GameManager.GetInstance().itempay)
                {
                    int itemnum = PlayerPrefs.GetInt("miniItemNum" + itemId);
                    // The stored count is lowered before the animation plays, so the item is spent
                    // even if the callback never finishes. A free (guide) use leaves it alone.
                    if (!itemNum.GetComponentInChildren<Text>().text.Equals("免费"))
                    {
                        PlayerPrefs.SetInt("miniItemNum" + itemId, itemnum - 1);//扣除战斗道具的数量
                    }
                    RefreshItemNum();
                }
                else
                {//试玩版删除一次性道具
                    // Trial mode items are single use: the slot is emptied in the save data and
                    // the button is reset to None.
                    itemIcon.enabled = false;
                    GameManager.GetInstance().savedata.items[itemId] = ItemType.None;
                    GameManager.GetInstance().savedata.SaveItem(itemId, 0);
                    RefreshItem(ItemType.None);
                }
                GameObject item=null;
                switch (itemTypeTemp)
                {
                    // The effect is created under the icon so a zero local position puts it on the
                    // button, then moved under battleUI; SetParent keeps its world position.
                    case ItemType.Bomb: item = (GameObject)GameObject.Instantiate(Resources.Load("mini/ui/bomb"), this.itemIcon.transform);break;
                    case ItemType.FreezeBomb: item = (GameObject)GameObject.Instantiate(Resources.Load("mini/ui/freezeBomb"), this.itemIcon.transform); break;
                    case ItemType.Protect: item = (GameObject)GameObject.Instantiate(Resources.Load("mini/ui/protect"), this.itemIcon.transform); break;
                }
                item.GetComponent<RectTransform>().localScale = Vector3.one;
                item.GetComponent<RectTransform>().localPosition= Vector3.zero;
                item.GetComponent<RectTransform>().sizeDelta = new Vector2(84,84);
                item.transform.SetParent(UIManager.GetInstance().battleUI.transform);
                item.GetComponent<Image>().enabled = true;
                // It moves to (0, 50) in 0.4 s and grows to 1.2 in 0.2 s; only then is the item
                // applied, its effect spawned at the flying object's position and the object
                // destroyed.
                item.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 50), 0.4f).OnComplete(() => {//动画
                    
                    item.GetComponent<RectTransform>().DOScale(1.2f, 0.2f).OnComplete(()=> {//缩小并使用道具
                        UIManager.GetInstance().InitItem(itemName, Vector3.zero);
                        GameManager.GetInstance().UseItem(itemTypeTemp);
                        Battle.GetInstance().InitFx("pick01", null, item.transform.position.x, item.transform.position.y, item.transform.position.z);
                        GameObject.Destroy(item);
                    });
                });
            }
        }
    }
}
