/*
 * Builds and drives the in-game interface for a small battle game: it finds named child panels
 * under this object in Awake and initialises each panel's singleton, then wires the pause menu's
 * buttons in Start according to the pay mode and network environment. During play, other code
 * calls in to show damage and heal numbers, health bars, skill and item effects, NPC and boss
 * dialogue, hero purchase prompts and a queued skill-or-item use that fires once battle is
 * allowed. Awake must run before Start and before InitSkillBtn, because both read the transforms
 * Awake stores. Pause state is shared through Time.timeScale and UIControl's UI stack: OpenMenu
 * pushes the menu onto that stack and Continue pops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    /// <summary>
    /// A single scene instance is assumed. Awake overwrites the static _instance, so the last
    /// UIManager to wake is the one GetInstance returns.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public Canvas canvas;

        public Transform menutrans;
        public GameObject battleUI;

        public Transform maintrans;
        /// <summary>
        /// Filled only by InitSkillBtn, in order: hero skill buttons 1 to 3 at indices 0 to 2.
        /// SkillWaiting and ClearCD rely on this order.
        /// </summary>
        List<skillbutton> skilllist = new List<skillbutton>();
        /// <summary>
        /// Holds the three item slots, Item0 to Item2, at indices 0 to 2. ItemNotFull and
        /// SkillWaiting read fixed indices, so InitSkillBtn must have run first.
        /// </summary>
        public List<skillbutton> itemlist = new List<skillbutton>();
        /// <summary>
        /// One status widget per hero slot. RefreshPlayer pairs entry i with hero save id i + 1 and
        /// with playerlist[i].
        /// </summary>
        public List<heroUI> mainherolist = new List<heroUI>();
        private Transform topChoose;

        private GameObject bossTalk;
        public GameObject playerTalk;

        /// <summary>
        /// This class stops the coroutine here but never assigns it. The caller that starts
        /// SkillWaiting must store the handle, or ClearWaiting cannot cancel the queued use.
        /// </summary>
        public Coroutine skillWaitingCor;
        private GameObject waitingImage;
        private Image waitingIcon;
        public int petIndex;

        private Coroutine heroPushCor2;
        private Coroutine heroPushCor3;
        /// <summary>
        /// -1 means no use is queued. Awake sets it, and ClearWaiting(true) sets it again. 0 to 2
        /// are skills and 3 to 5 are items, as SkillWaiting maps them.
        /// </summary>
        public int waitingIndex;
		public bool isTalking;
        private static UIManager _instance;
		private static Action<bool> pl;

		public static UIManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Queues one button press until GameManager allows battle. The icon is shown at once,
        /// canBattle is polled every fixed step, and then the matching button's onclick runs. For
        /// example, index 4 waits and then presses itemlist[1]. An index outside 0 to 5 still shows
        /// the waiting image, with its old sprite, but presses nothing.
        /// </summary>
        public IEnumerator SkillWaiting(int index, Sprite sprite)
        {
            waitingIndex = index;
            switch (index)
            {
                case 0:
                    waitingIcon.sprite = sprite;
                    break;
                case 1:
                    waitingIcon.sprite = sprite;
                    break;
                case 2:
                    waitingIcon.sprite = sprite;
                    break;
                case 3:
                    waitingIcon.sprite = sprite;
                    break;
                case 4:
                    waitingIcon.sprite = sprite;
                    break;
                case 5:
                    waitingIcon.sprite = sprite;
                    break;
            }
            waitingImage.SetActive(true);

            // WaitForFixedUpdate is paced by the physics step. If Time.timeScale is 0, for example
            // while the menu is open, the loop stays suspended until time resumes.
            while (!GameManager.GetInstance().canBattle)
            {
                yield return new WaitForFixedUpdate();
            }

            waitingImage.SetActive(false);

            // Indices 3 to 5 map to item slots 0 to 2. This offset must match the one callers use
            // when they pass the index.
            switch (index)
            {
                case 0:
                    skilllist[0].onclick();
                    break;
                case 1:
                    skilllist[1].onclick();
                    break;
                case 2:
                    skilllist[2].onclick();
                    break;
                case 3:
                    itemlist[0].onclick();
                    break;
                case 4:
                    itemlist[1].onclick();
                    break;
                case 5:
                    itemlist[2].onclick();
                    break;
            }
        }

        //是否道具满
        public bool ItemNotFull()
        {
            // Returns true as soon as any of the three slots has a disabled icon, meaning at least
            // one slot is free. It returns false only when all three icons are enabled.
            return !itemlist[0].itemIcon.enabled || !itemlist[1].itemIcon.enabled || !itemlist[2].itemIcon.enabled;
        }

        //清空冷却时间
        public void ClearCD()
        {
            foreach (skillbutton sb in skilllist)
            {
                // Copies each skill's full cd value into its running counter. How skillbutton
                // reads that counter decides whether the button is usable.
                sb.cdcounting = sb.cd;
            }
        }

        public void InitSkillBtn()
        {
            // Skill buttons are named Button1 to Button3 and get ids 1 to 3, while item slots are
            // named Item0 to Item2 and get ids 0 to 2. Keep these offsets in mind when you rename
            // children. Each call appends, so calling this twice doubles every list.
            for (int i = 0; i < 3; i++)
            {
                heroUI hero = new heroUI();
                // The third argument, i, is the zero-based slot. The second Init argument differs
                // from the item loop's false, which tells skills and items apart.
                hero.Init(maintrans.FindChild("status/heroContent/hero" + (i + 1)), true, i);
                mainherolist.Add(hero);

                skillbutton sb = new skillbutton();
                sb.Init(battleUI.transform.FindChild("skill/Button" + (i + 1)), i + 1, true);
                skilllist.Add(sb);
            }
            for (int i = 0; i < 3; i++)
            {
                skillbutton sb = new skillbutton();
                sb.Init(battleUI.transform.FindChild("skill/Item" + i), i, false);
                itemlist.Add(sb);
            }
        }

        void Awake()
        {
            // Set first, so panels initialised below can already reach UIManager.GetInstance().
            _instance = this;
            // Starts with no queued skill or item.
            waitingIndex = -1;
            bossTalk = transform.FindChild("talk/bossTalk").gameObject;
            playerTalk = transform.FindChild("talk/playerTalk").gameObject;
            LoadingPanel.GetInstance().Init(transform.FindChild("loading"));
            AccountPanel.GetInstance().Init(transform.FindChild("account"));
            NoticePanel.GetInstance().Init(transform.FindChild("notice"));
            WinPanel.GetInstance().Init(transform.FindChild("win"));
            LoadingFloor.GetInstance().Init(transform.FindChild("loadingfloor"));
            LoadingFail.GetInstance().Init(transform.FindChild("loadingfail"));
            getOrUpEquip.GetInstance().Init(transform.FindChild("getorupequip"));
            MysteryBoxPanel.GetInstance().Init(transform.FindChild("mysteryboxpanel"));
            PetDetailPanel.GetInstance().Init(transform.FindChild("petDetail"));
            GuidePanel.GetInstance().Init(transform.FindChild("guidePanel"));
            AwakePanel.GetInstance().Init(transform.FindChild("awakePanel"));
            GetAwakePanel.GetInstance().Init(transform.FindChild("GetAwakePanel"));

            battleUI = transform.FindChild("battleui").gameObject;

            //为按钮设置响应事件
            battleUI.GetComponent<ControlUITV>().upAction = a =>
            {
                OpenMenu();
            };
            battleUI.GetComponent<ControlUITV>().downAction = a =>
            {
                OpenMenu();
            };

            maintrans = transform.FindChild("main");

            // Found and hidden here so that SkillWaiting and ClearWaiting can toggle the image
            // later.
            waitingImage = battleUI.transform.FindChild("waitUse").gameObject;
            waitingIcon = battleUI.transform.FindChild("waitUse/icon").GetComponent<Image>();
            waitingImage.SetActive(false);

            RelivePanel.GetInstance().Init(maintrans.FindChild("relive"));

            maintrans.FindChild("close").GetComponent<Button>().onClick.AddListener(OpenMenu);

            TopPanel.GetInstance().Init(transform.FindChild("topPanel"), "portaldata.db");
            topChoose = transform.FindChild("topChoose");
            topChoose.FindChild("LevelTop").GetComponent<Button>().onClick.AddListener(OpenLevelTop);
            topChoose.FindChild("KillTop").GetComponent<Button>().onClick.AddListener(OpenKillTop);
            topChoose.FindChild("quitbtn").GetComponent<Button>().onClick.AddListener(CloseTop);
            topChoose.gameObject.SetActive(false);
            // Initialised only when the panel has no transform yet, so another scene or an earlier
            // caller that already set it up is not overwritten.
            if (HeroDetailPanel.GetInstance().transform == null)
            {
                HeroDetailPanel.GetInstance().Init(transform.FindChild("herodetail"));
            }

            canvas = GetComponent<Canvas>();

            // UIControl keeps the stack of active screens. The battle UI is made the current
            // screen immediately, which HeroPushIE later checks through NowShowControlUITV.
            UIControl.GetInstance().Init(transform);

            UIControl.GetInstance().changeUIImmediatly(battleUI);

        }

        // Use this for initialization
        void Start()
        {
            // Start runs after every Awake, so GameManager's itempay flag is read here and not in
            // Awake. The menu root is either menuDanDian or menu, depending on that flag.
            if (GameManager.GetInstance().itempay)
            {
                menutrans = transform.FindChild("menuDanDian");
            }
            else
            {
                menutrans = transform.FindChild("menu");
            }

            HeroPush.GetInstance().Init(transform.FindChild("heroPush"));
            BuyNoticePanel.GetInstance().Init(transform.FindChild("buyNotice"));
            SpecialRelivePanel.GetInstance().Init(transform.FindChild("relivepanel"));

            PetPanel.GetInstance().Init(transform.FindChild("petChoose"));
            // GameObject.Find returns only an active object named petFather. If that object is
            // missing or inactive, GetComponent throws here.
            GameManager.GetInstance().pet = GameObject.Find("petFather").GetComponent<Pet>();
            // mini_pet holds a zero-based pet choice, and -1 (the default) means none. SetUse
            // receives it plus one, so a stored 0 becomes 1.
            if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
            {
                PetPanel.GetInstance().SetUse((PlayerPrefs.GetInt("mini_pet") + 1), false);
            }

            menutrans.FindChild("herobtn").GetComponentInChildren<Button>().onClick.AddListener(OpenHero);
            menutrans.FindChild("topbtn").GetComponentInChildren<Button>().onClick.AddListener(OpenTop);
            menutrans.FindChild("quitbtn").GetComponentInChildren<Button>().onClick.AddListener(QuitGame);
            menutrans.FindChild("equipbtn").GetComponentInChildren<Button>().onClick.AddListener(OpenEquip);
            // Shop, gift and pet buttons are wired only in the itempay menu. In the other menu
            // those children are neither wired nor hidden here.
            if (GameManager.GetInstance().itempay)
            {
                if (GSDKpay.IsInternalNetwork)
                {
                    //内网环境
                    menutrans.FindChild("shopbtn2").GetComponentInChildren<Button>().onClick.AddListener(OpenShop);
                    menutrans.FindChild("shopbtn").gameObject.SetActive(false);
                    menutrans.FindChild("giftbtn").gameObject.SetActive(false);

                    // With shopbtn and giftbtn hidden, slots 5 and 6 of the controller's
                    // navigation list both point at shopbtn2, so focus cannot land on a hidden
                    // button. refresh then makes the controller use the new list.
                    menutrans.GetComponent<ControlUITV>().buttons[5] = menutrans.FindChild("shopbtn2").GetComponentInChildren<TVBtn>();
                    menutrans.GetComponent<ControlUITV>().buttons[6] = menutrans.FindChild("shopbtn2").GetComponentInChildren<TVBtn>();
                    menutrans.GetComponent<ControlUITV>().refresh();
                }
                else
                {
                    //外网环境
                    menutrans.FindChild("shopbtn").GetComponentInChildren<Button>().onClick.AddListener(OpenShop);
                    menutrans.FindChild("giftbtn").GetComponentInChildren<Button>().onClick.AddListener(OpenGiftCode);
                    menutrans.FindChild("shopbtn2").gameObject.SetActive(false);
                }

                menutrans.FindChild("petbtn").GetComponentInChildren<Button>().onClick.AddListener(OpenPetChoose);
            }


            // Close resumes play through Continue, which undoes the pause OpenMenu applies.
            menutrans.FindChild("close").GetComponent<Button>().onClick.AddListener(Continue);


            // The menu stays hidden until OpenMenu is called.
            menutrans.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// First step of a guide chain. Each step passes the next as its callback, so the order is
        /// GuideItem1, GuideItem2, GuideItem3 and then GuideItem4 after the player dismisses each
        /// notice.
        /// </summary>
        public void GuideItem1()
        {
            GuidePanel.GetInstance().ShowGuideNotice("每隔几关会有强力怪物把守，使用道具会更加轻松。", 0, false, GuideItem2, false, false, true, true);
        }

        public void GuideItem2()
        {
            GuidePanel.GetInstance().ShowGuideNotice("<color=red>炎爆术</color>可以造成群体伤害！      <color=purple>眩晕术</color>可以造成群体眩晕！      <color=green>圣盾术</color>可以提高我方防御！", 0, false, GuideItem3, false, false, true, false);
        }

        public void GuideItem3()
        {
            GuidePanel.GetInstance().ShowGuideNotice("本次引导免费赠送你三个道具，点击对应的道具就会使用。", 0, false, GuideItem4, false, false, true, false);
        }

        /// <summary>
        /// Ends the item guide. It grants items 0 to 2, focuses the first item slot, records guide
        /// stage 3 in PlayerPrefs and in GameManager, and then unpauses the guide. Talk starts this
        /// chain only while mini_new_guide is still 0, so storing 3 keeps it from starting again.
        /// </summary>
        void GuideItem4()
        {
            for (int i = 0; i < 3; i++)
            {
                GameManager.GetInstance().savedata.EatItem(i);
            }
            battleUI.GetComponent<ControlUITV>().ChangeChooseBtn(itemlist[0].transform.GetComponent<TVBtn>());
            PlayerPrefs.SetInt("mini_new_guide", 3);
            GameManager.GetInstance().GuideIndex = 3;
            PlayerPrefs.Save();

            GameManager.GetInstance().GuideUnPause();
        }

        //BOSS对话
        IEnumerator Talk(NpcType npcType)
        {
            isTalking = true;
            // Maps the floor onto a 1 to 50 cycle: floor 73 gives 23, and floor 100 gives 50
            // rather than 0.
            int dialogueIndex = (GameManager.GetInstance().savedata.floor % 50 == 0) ? 50 : (GameManager.GetInstance().savedata.floor % 50);
            bossTalk.GetComponentInChildren<Text>().text = GameManager.GetInstance().localdata.GetDialogue(dialogueIndex, (int)npcType);
            bossTalk.SetActive(true);
            yield return new WaitForSeconds(3F);
            // Each call gets the next line, and a null ends the exchange early. For example, if
            // the second call returns null, only the boss line shows, for three seconds.
            string temp = GameManager.GetInstance().localdata.GetDialogue(dialogueIndex, (int)npcType);
            if (temp != null)
            {
                playerTalk.GetComponentInChildren<Text>().text = temp;
                playerTalk.SetActive(true);
                bossTalk.SetActive(false);
                yield return new WaitForSeconds(3F);
                temp = GameManager.GetInstance().localdata.GetDialogue(dialogueIndex, (int)npcType);
                if (temp != null)
                {
                    playerTalk.SetActive(false);
                    bossTalk.GetComponentInChildren<Text>().text = temp;
                    bossTalk.SetActive(true);
                    yield return new WaitForSeconds(3F);
                    temp = GameManager.GetInstance().localdata.GetDialogue(dialogueIndex, (int)npcType);
                    if (temp != null)
                    {
                        playerTalk.GetComponentInChildren<Text>().text = temp;
                        playerTalk.SetActive(true);
                        bossTalk.SetActive(false);
                        // A further line is fetched here but not shown before the exchange ends.
                        temp = GameManager.GetInstance().localdata.GetDialogue(dialogueIndex, (int)npcType);
                        yield return new WaitForSeconds(3F);

                    }

                }

            }
            isTalking = false;
            bossTalk.SetActive(false);
            playerTalk.SetActive(false);
            // Boss, ProtectTalk and DefenseTalk exchanges do not advance mini_monsterStartIndex.
            // Every other type adds one and saves it.
            if (npcType != NpcType.Boss && npcType != NpcType.ProtectTalk && npcType != NpcType.DefenseTalk)
            {
                PlayerPrefs.SetInt("mini_monsterStartIndex", PlayerPrefs.GetInt("mini_monsterStartIndex", 0) + 1);
                PlayerPrefs.Save();
            }

            // A Boss talk starts the item guide only in itempay mode on a fresh guide. Otherwise
            // it drops through the chain to the final else branch and resumes running.
            if (npcType == NpcType.Boss && GameManager.GetInstance().itempay && PlayerPrefs.GetInt("mini_new_guide", 0) == 0)
            {
                GuideItem1();
            }
            else if (npcType == NpcType.DefenseTalk)//防守关开始
            {
                GameManager.GetInstance().canMove = true;
            }
            else if (npcType == NpcType.Wake)
            {
                AwakePanel.GetInstance().RefreshRandom(true);
                yield break;
            }
            else if (npcType == NpcType.Attribute)
            {
                int id = PlayerPrefs.GetInt("attribute", 0);

                // Rotates through hero ids 1 to 3, starting after the id stored last time, and
                // opens the attribute shop for the first hero that has a save. For example, if 2
                // is stored, it tries 3, then 1, 2 and 3, and stores the hero it shows. If no hero
                // has a save, nothing opens and the stored id stays the same.
                for (int i = 0; i <= 3; i++)
                {
                    if (++id == 4) { id = 1; }
                    if (GameManager.GetInstance().savedata.GetHeroSave(id) != null)
                    {
                        //刷新页面
                        HeroDetailPanel.GetInstance().RefreshAttributeShop(id);
                        HeroDetailPanel.GetInstance().Show(true);
                        // Moves the close button and hides the Account child for this shop view
                        // only. Other code that shows HeroDetailPanel must set these back if it
                        // needs the normal layout.
                        HeroDetailPanel.GetInstance().transform.FindChild("close").GetComponent<RectTransform>().anchoredPosition = new Vector2(609.8f, 380);
                        HeroDetailPanel.GetInstance().transform.FindChild("Account").gameObject.SetActive(false);
                        PlayerPrefs.SetInt("attribute", id);
                        break;
                    }

                }
            }
            else if (npcType == NpcType.Chest)
            {
                GameManager.GetInstance().GetMysteryBox();
            }
            else if (npcType == NpcType.Protect)
            {
                //护送 关卡开始
                GameManager.GetInstance().LoadSpecialLevel(LevelType.Protect);
            }
            else if (npcType == NpcType.Defense)
            {
                //防守 关卡开始
                GameManager.GetInstance().LoadSpecialLevel(LevelType.Defense);
            }
            else
            {
                // Fallback for every type not handled above, including Boss and ProtectTalk when
                // no guide runs: active heroes start running again and movement is re-enabled. The
                // pet also runs again if one is selected.
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
				{
					if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
					{
						GameManager.GetInstance().playerlist[i].animator.SetBool("Run", true);
					}
				}
                GameManager.GetInstance().canMove = true;
                if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                {
                    GameManager.GetInstance().pet.animator.SetBool("Run", true);
                }
            }
        }

        //开始对话
        public void StartTalk(NpcType npcType)
        {
            // Stops every active hero's run animation. For plain NPCs it also turns the hero to a
            // fixed 55 degree yaw to face the speaker, while boss-style talks keep the current
            // facing.
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                {
                    GameManager.GetInstance().playerlist[i].animator.SetBool("Run", false);
                    if (npcType != NpcType.Boss && npcType != NpcType.DefenseTalk && npcType != NpcType.ProtectTalk)
                    {
                        GameManager.GetInstance().playerlist[i].transform.eulerAngles = new Vector3(0, 55f, 0);
                    }
                }
                // This check sits inside the player loop, so the pet's animation and rotation are
                // set once per playerlist entry. It runs whether or not that player is active.
                if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                {
                    GameManager.GetInstance().pet.animator.SetBool("Run", false);
                    if (npcType != NpcType.Boss && npcType != NpcType.DefenseTalk && npcType != NpcType.ProtectTalk)
                    {
                        GameManager.GetInstance().pet.transform.eulerAngles = new Vector3(0, 55f, 0);
                    }
                }
            }
            // Movement is disabled before the coroutine starts. Talk or a later action, such as a
            // special level or DefenseTalk, re-enables it.
            GameManager.GetInstance().canMove = false;
            // The coroutine runs until its first yield inside this call, so the boss bubble is
            // already active when the positions below are applied in the same frame.
            StartCoroutine(Talk(npcType));
            // Boss-style talks use a wider bubble layout than ordinary NPC talks. Both bubbles are
            // always moved, so no earlier layout carries over.
            if (npcType == NpcType.Boss || npcType == NpcType.DefenseTalk|| npcType == NpcType.ProtectTalk)
            {
                bossTalk.GetComponent<RectTransform>().anchoredPosition = new Vector2(125, 186);
                playerTalk.GetComponent<RectTransform>().anchoredPosition = new Vector2(-80, 74);
            }
            else
            {
                bossTalk.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 113);
                playerTalk.GetComponent<RectTransform>().anchoredPosition = new Vector2(-30, 74);
            }
        }

        /// <summary>
        /// The sprite is read from the Image on a prefab under Resources/mini/dynamic. A missing
        /// prefab logs an error and returns null, but a prefab without an Image throws.
        /// </summary>
        public Sprite GetSprite(string url)
        {
            GameObject go = Resources.Load("mini/dynamic/" + url) as GameObject;
            if (go == null)
            {
                Debug.LogError("GetSprite error !!! url:" + url);
                return null;
            }
            return go.GetComponent<Image>().sprite;
        }

        //UI弹出英雄特效
        public void ShowHeroPush(int heroIndex, bool delay = false, bool hardPush = true)
        {
            // Does nothing while the purchase panel is already showing. heroIndex 2 uses its own
            // coroutine slot, and any other value is treated as hero 3. A repeat call stops the
            // earlier coroutine of the same slot and starts a new one.
            if (!HeroPush.GetInstance().transform.gameObject.activeSelf)
            {
                if (heroIndex == 2)
                {
                    if (heroPushCor2 != null)
                    {
                        StopCoroutine(heroPushCor2);
                    }
                    heroPushCor2 = StartCoroutine(HeroPushIE(2,delay, hardPush));
                }
                else
                {
                    if (heroPushCor3 != null)
                    {
                        StopCoroutine(heroPushCor3);
                    }
                    heroPushCor3 = StartCoroutine(HeroPushIE(3, delay, hardPush));
                }
            }
        }

        private IEnumerator HeroPushIE(int heroIndex, bool delay = false, bool hardPush = true)
        {
            // A frame passes first, so ShowHeroPush stores the handle before the end below clears it.
            yield return null;
            if (delay)
            {
                yield return new WaitForSeconds(3f);
            }
            if (heroIndex == 2)
            {
                // Waits until the battle screen is again the top UI, so the prompt never pops over
                // a menu or panel.
                while (UIControl.NowShowControlUITV != battleUI.GetComponent<ControlUITV>())
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            else
            {
                // Hero 3 also waits for hero 2's prompt to finish, since heroPushCor2 goes null
                // only at that coroutine's end, so the two prompts never overlap.
                while (heroPushCor2 != null || UIControl.NowShowControlUITV != battleUI.GetComponent<ControlUITV>())
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            if (heroIndex == 2)
            {
                // Level 0 means the hero is not yet owned. playerlist and herolist use index 1 for
                // hero 2.
                if (GameManager.GetInstance().playerlist[1].attribute.lv == 0)
                {
                    // This reduces to: enough coins, or itempay together with hardPush. For
                    // example, with 500 coins, price 800 and itempay, it prompts only when
                    // hardPush is true. With 900 coins it always prompts.
                    if ((GameManager.GetInstance().savedata.coin >= GameManager.GetInstance().localdata.herolist[1].price) || (GameManager.GetInstance().itempay && (hardPush || (GameManager.GetInstance().savedata.coin >= GameManager.GetInstance().localdata.herolist[1].price))))
                    {
                        HeroPush.GetInstance().PushHero(2, false);
                        if (!GameManager.GetInstance().itempay)
                        {
                            // Outside itempay mode, a flag records that this hero's guide prompt
                            // has been shown.
                            PlayerPrefs.SetInt("mini_guideHero2", 1);
                        }
                    }
                }
            }
            if (heroIndex == 3)
            {
                if (GameManager.GetInstance().playerlist[2].attribute.lv == 0)
                {
                    if ((GameManager.GetInstance().savedata.coin >= GameManager.GetInstance().localdata.herolist[2].price) || (GameManager.GetInstance().itempay && (hardPush || (GameManager.GetInstance().savedata.coin >= GameManager.GetInstance().localdata.herolist[2].price))))
                    {
                        HeroPush.GetInstance().PushHero(3, false);
                        if (!GameManager.GetInstance().itempay)
                        {
                            PlayerPrefs.SetInt("mini_guideHero3", 1);
                        }
                    }
                }
            }
            // Clearing the handle marks the slot as idle. Hero 3's wait loop and the null check in
            // ShowHeroPush both depend on this.
            if (heroIndex == 2)
            {
                heroPushCor2 = null;
            }
            else
            {
                heroPushCor3 = null;
            }
        }

        //打开菜单
        public void OpenMenu()
        {
            // A pending guide request opens the menu without freezing time and clears the request.
            // While the guide panel is visible, the menu is blocked. Otherwise it opens only if
            // neither loading screen is up, and it pauses the game by setting timeScale to 0.
            // Continue is the counterpart that restores time and the label.
            if (GuidePanel.GetInstance().toMainMenu)
            {
                AudioManager.Instance.PauseBg();
                menutrans.gameObject.SetActive(true);
                AccountPanel.GetInstance().transform.FindChild("close/Text").GetComponent<Text>().text = "返回";
                UIControl.GetInstance().addUI(menutrans.gameObject);
                GuidePanel.GetInstance().toMainMenu = false;
            }
            else if (GuidePanel.GetInstance().transform.gameObject.activeSelf) { return; }
            else if (!LoadingPanel.GetInstance().transform.gameObject.activeSelf && !LoadingFloor.GetInstance().transform.gameObject.activeSelf)
            {
                AudioManager.Instance.PauseBg();
                Time.timeScale = 0;
                menutrans.gameObject.SetActive(true);
                AccountPanel.GetInstance().transform.FindChild("close/Text").GetComponent<Text>().text = "返回";
                UIControl.GetInstance().addUI(menutrans.gameObject);
            }
        }

        //宠物
        void OpenPetChoose()
        {
            PetPanel.GetInstance().Show();
        }

        //礼品卡
        void OpenGiftCode()
        {
            // On the first call this only runs Init, and Show is called only on later calls.
            // OpenShop, by contrast, both initialises and shows.
            if (GiftCodePanel.GetInstance().transform == null)
            {
                GiftCodePanel.GetInstance().Init(transform.FindChild("GiftCodePanel"));
            }
            else
            {
                GiftCodePanel.GetInstance().Show();
            }
        }

        //打开商店
        public void OpenShop()
        {
            // Shop, equip and hero panels are initialised lazily, on first open, from named
            // children of this object.
            if (ShopPanel.GetInstance().transform == null)
            {
                ShopPanel.GetInstance().Init(transform.FindChild("shoppanel"));
            }
            ShopPanel.GetInstance().Show();
        }
        //打开装备面板
        private void OpenEquip()
        {

            if (EquipPanel.GetInstance().transform == null)
            {
                EquipPanel.GetInstance().Init(transform.FindChild("equip"));
            }
            EquipPanel.GetInstance().Show();
            EquipPanel.GetInstance().ChooseFirstButton();
        }

        //排行榜
        private void OpenTop()
        {
            // The menu is popped from UIControl while the ranking chooser is pushed. CloseTop
            // reverses both steps.
            CloseMenuByEnterOtherPanel();
            topChoose.gameObject.SetActive(true);
            UIControl.GetInstance().addUI(topChoose.gameObject);
        }

        //关闭排行榜(首页)
        void CloseTop()
        {
            UIControl.GetInstance().closeUI(topChoose.gameObject);
            topChoose.gameObject.SetActive(false);
            OpenMenuByExitOtherPanel();
        }

        //关闭排行榜（详情）
        public void OpenTopByCloseDetail()
        {
            topChoose.gameObject.SetActive(true);
            UIControl.GetInstance().addUI(topChoose.gameObject);
        }

        //开启排行榜（详情）
        void CloseTopByOpenDetail()
        {
            UIControl.GetInstance().closeUI(topChoose.gameObject);
            topChoose.gameObject.SetActive(false);
        }

        void OpenLevelTop()
        {
            CloseTopByOpenDetail();
            TopPanel.GetInstance().Show();
            // The last argument selects the board: 0 ranks by best floor reached, and 1 ranks by
            // the kill count stored in minikill. Both use the stored player name, empty if none.
            TopPanel.GetInstance().Refresh(PlayerPrefs.GetString("mininame", string.Empty), GameManager.GetInstance().savedata.maxfloor, 0);
        }

        void OpenKillTop()
        {
            CloseTopByOpenDetail();
            TopPanel.GetInstance().Show();
            TopPanel.GetInstance().Refresh(PlayerPrefs.GetString("mininame", string.Empty), PlayerPrefs.GetInt("minikill", 0), 1);
        }


        public void OpenHero()
        {
            if (HeroPanel.GetInstance().transform == null)
            {
                // The panel root depends on pay mode, chosen on first use only. Later calls reuse
                // whichever root was initialised.
                if (GameManager.GetInstance().itempay)
                {
                    HeroPanel.GetInstance().Init(transform.FindChild("heroDanDian"));
                }
                else
                {
                    HeroPanel.GetInstance().Init(transform.FindChild("hero"));
                }
            }
            HeroPanel.GetInstance().Show();
        }

        public void OpenHeroDetail()
        {
            HeroDetailPanel.GetInstance().Show();
        }

        public void OpenMenuByExitOtherPanel()
        {
            menutrans.gameObject.SetActive(true);
            UIControl.GetInstance().addUI(menutrans.gameObject);
        }

        /// <summary>
        /// These two helpers toggle the menu and keep UIControl's stack in step. Hiding the menu
        /// without calling closeUI would leave it on the stack.
        /// </summary>
        public void CloseMenuByEnterOtherPanel()
        {
            menutrans.gameObject.SetActive(false);
            UIControl.GetInstance().closeUI(menutrans.gameObject);
        }

        void Continue()
        {
            // Blocked while the guide panel is visible, so a guide cannot be skipped by resuming.
            if (GuidePanel.GetInstance().transform.gameObject.activeSelf) { return; }
            Time.timeScale = 1f;
            AudioManager.Instance.GoOnBg();
            menutrans.gameObject.SetActive(false);
            AccountPanel.GetInstance().transform.FindChild("close/Text").GetComponent<Text>().text = "菜单";
            UIControl.GetInstance().closeUI(menutrans.gameObject);
        }

        void QuitGame()
        {
            // On one distribution channel the exit dialog gets an extra argument. Both paths call
            // CloseGame on confirm.
            if (GSDKUnityLib.GSDK.Instance.GSDKChannelName.Equals("domyTV"))
            {
                NoticePanel.GetInstance().Refresh("通知", "是否要退出游戏？", false, CloseGame, true, true);
            }
            else
            {
                NoticePanel.GetInstance().Refresh("通知", "是否要退出游戏？", false, CloseGame, true);
            }
        }

        void CloseGame()
        {
            // When the platform SDK provides its own exit flow, the app closes only if that
            // callback reports true. Otherwise Application.Quit is used.
            if (GSDKUnityLib.GSDK.Instance.hasPlatformExitGame())
            {
                GSDKUnityLib.GSDK.Instance.platformExitGame((bool exit) =>
                {
                    if (exit)
                    {
                        //退出SDK、退出游戏。
                        GSDKUnityLib.GSDK.Instance.OnAppExiting();
                    }
                });
            }
            else
            {
                Application.Quit();
            }
        }

        //清除倒计时不给使用
        public void ClearWaiting(bool init = false)
        {
            // Cancels a queued SkillWaiting and hides its icon. Without init, waitingIndex keeps
            // the last queued index. Pass true to reset it to -1.
            if (skillWaitingCor != null)
            {
                StopCoroutine(skillWaitingCor);
            }
            waitingImage.SetActive(false);
            if (init)
            {
                waitingIndex = -1;
            }
        }

        public void ResetControl()
        {
            // Reactivates the battle UI and makes it the current screen at once, bypassing the
            // menu stack.
            battleUI.SetActive(true);
            UIControl.GetInstance().changeUIImmediatly(battleUI);
        }

        //显示获得道具
        public void ShowItem(ItemType itemType)
        {
            battleUI.transform.FindChild("ItemGet").GetComponent<GetItemUI>().GetItem(itemType);
        }

        public Vector3 WorldToUIPoint(Transform worldGo)
        {
            // Projects a world point through the main camera to screen space and then back through
            // the canvas camera, keeping the canvas plane's z. This needs a canvas with a
            // worldCamera. Without a canvas it returns Vector3.zero.
            if (canvas)
            {
                Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldGo.position);
                Vector3 canvasPoint = canvas.worldCamera.ScreenToWorldPoint(screenPoint);
                return new Vector3(canvasPoint.x, canvasPoint.y, canvas.transform.position.z);
            }
            return Vector3.zero;
        }

        public Vector3 WorldToUIPoint(Vector3 pos)
        {
            if (canvas)
            {
                Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos);
                Vector3 canvasPoint = canvas.worldCamera.ScreenToWorldPoint(screenPoint);
                return new Vector3(canvasPoint.x, canvasPoint.y, canvas.transform.position.z);
            }
            return Vector3.zero;
        }

        public hpslider InitHp(Transform trans)
        {
            GameObject go = Resources.Load("mini/ui/hp") as GameObject;
            // Created under battleui with scale forced to 1 and left inactive. The caller decides
            // when the bar appears, and targetrans tells it which object to follow.
            GameObject temp = Instantiate(go, transform.FindChild("battleui"));
            temp.transform.localScale = Vector3.one;
            hpslider hps = temp.GetComponent<hpslider>();
            hps.targetrans = trans;
            temp.SetActive(false);
            return hps;
        }

        //伤害
        public void InitDamage(int damage, Vector3 pos, int damageType = 0)
        {
            GameObject go = null;
            // One random horizontal offset in the range -0.2 to 0.2 is shared by the number and
            // its label, so the label sits 0.6 units directly above the number.
            float xoffset = UnityEngine.Random.Range(-0.2f, 0.2f);
            // Only types 0 to 2 load a prefab: 0 is plain, 1 adds the hard label and 2 adds the
            // avoid label.
            switch (damageType)
            {
                case 0:
                    go = Resources.Load("mini/ui/damage") as GameObject;
                    break;
                case 1:
                    go = Resources.Load("mini/ui/damageHard") as GameObject;
                    GameObject hardLabel = (GameObject)Instantiate(Resources.Load("mini/ui/hard"), transform.FindChild("battleui"));
                    hardLabel.transform.localScale = Vector3.one;
                    hardLabel.transform.position = WorldToUIPoint(pos + new Vector3(xoffset, 0.6f, 0));
                    hardLabel.gameObject.SetActive(true);

                    break;
                case 2:
                    go = Resources.Load("mini/ui/damageAvoid") as GameObject;
                    GameObject avoidLabel = (GameObject)Instantiate(Resources.Load("mini/ui/avoid"), transform.FindChild("battleui"));
                    avoidLabel.transform.localScale = Vector3.one;
                    avoidLabel.transform.position = WorldToUIPoint(pos + new Vector3(xoffset, 0.6f, 0));
                    avoidLabel.gameObject.SetActive(true);
                    break;
            }
            GameObject temp = Instantiate(go, transform.FindChild("battleui"));
            temp.transform.localScale = Vector3.one;
            Text text = temp.GetComponent<Text>();
            text.text = "" + damage;
            temp.transform.position = WorldToUIPoint(pos + new Vector3(xoffset, 0, 0));
            temp.gameObject.SetActive(true);

        }

        public void InitHealth(int damage, Vector3 pos)
        {
            GameObject go = Resources.Load("mini/ui/health") as GameObject;
            GameObject temp = Instantiate(go, transform.FindChild("battleui"));
            temp.transform.localScale = Vector3.one;
            Text text = temp.GetComponent<Text>();
            text.text = "+" + damage;
            // Unlike damage numbers, heal numbers get no random offset, so repeated heals at one
            // spot overlap.
            temp.transform.position = WorldToUIPoint(pos);
            temp.gameObject.SetActive(true);
        }

        public void InitSkill(int id)
        {
            battleUI.transform.FindChild("Skill" + id).gameObject.SetActive(true);
            // Moving it to the last sibling draws this effect above the other battle UI children.
            battleUI.transform.FindChild("Skill" + id).SetAsLastSibling();
        }

        public void InitItem(string n, Vector3 pos)
        {
            GameObject go = Resources.Load("mini/ui/skill") as GameObject;
            GameObject temp;
            // Vector3.zero acts as a marker: the effect is parented to the fixed skillPos anchor
            // at its local origin. Any other position is projected from world space, so a real
            // world-origin position cannot be used.
            if (pos.Equals(Vector3.zero))
            {
                temp = Instantiate(go, transform.FindChild("battleui/skillPos"));
            }
            else
            {
                temp = Instantiate(go, transform.FindChild("battleui"));
            }
            temp.transform.localScale = Vector3.one;
            Text text = temp.GetComponentInChildren<Text>();
            text.text = n;
            if (!pos.Equals(Vector3.zero))
            {
                temp.transform.position = WorldToUIPoint(pos);
            }
            else
            {
                temp.transform.localPosition = Vector3.zero;
            }

            temp.gameObject.SetActive(true);
        }

        public void OpenPlayerStatus(bool b)
        {
            // The status panel and the account panel are toggled together.
            transform.FindChild("main/status").gameObject.SetActive(b);
            transform.FindChild("account").gameObject.SetActive(b);
        }

        public void RefreshPlayer()
        {
            for (int i = 0; i < mainherolist.Count; i++)
            {
                // Save ids are 1-based, so slot i reads save i + 1. A missing save refreshes the
                // slot with null instead of the hero's attributes.
                HeroSave save = GameManager.GetInstance().savedata.GetHeroSave(i + 1);
                if (save != null)
                {
                    mainherolist[i].Refresh(GameManager.GetInstance().playerlist[i].attribute);

                }
                else
                {
                    mainherolist[i].Refresh(null);
                }
            }
        }

        public void RefreshPlayerSkill()
        {
            // Runs over hero skills only. Item slots are not refreshed here.
            for (int i = 0; i < skilllist.Count; i++)
            {
                skilllist[i].Refresh();

            }
        }
    }
}
