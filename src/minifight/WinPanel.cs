/*
 * Runs the victory screen as a lazily created singleton. Init must be called once with the panel's
 * transform before Refresh, since it creates the MonoComponent that hosts every coroutine and
 * binds three hero rows and the pet widgets. Refresh animates experience for each saved hero and,
 * when a pet is chosen in PlayerPrefs, for that pet. addExpNum counts these animations and
 * ShowButton counts how many have finished, so the continue button appears only after the last
 * one. Continuing, by click or by auto mode, hides the panel and advances the level.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class WinPanel:PanelBase
    {
        private List<heroWinUI> herolist = new List<heroWinUI>();//UI是战斗界面的子物体，位置操作比较麻烦
        /// <summary>
        /// Index of the pet model currently under petFather; it stays -1 until the first
        /// RefreshPet, which tells that call there is nothing to destroy yet.
        /// </summary>
        private int oldPetIndex = -1;
        MonoComponent mono;
        static WinPanel _instance;
        public static WinPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WinPanel();
            }
            return _instance;
        }
        public void Init(Transform t)
        {
            transform = t;
            // Coroutine host for this plain class; the experience animations and AnimOver all run
            // on it.
            mono = t.gameObject.AddComponent<MonoComponent>();
            for (int i = 0; i < 3; i++)
            {
                heroWinUI ui = new heroWinUI();
                // Rows bind to Content/hero1..hero3 and get slot numbers 1..3, matching save slot
                // i+1 and playerlist[i] in Refresh.
                ui.Init(t.FindChild("Content/hero" + (i + 1)),i+1);
                herolist.Add(ui);
            }
            t.FindChild("continue").GetComponent<Button>().onClick.AddListener(close);
            petFather= t.FindChild("Content/petLevelUp/PetFather");
            up1 = t.FindChild("Content/petLevelUp/attribute/Up1").gameObject;
            up2 = t.FindChild("Content/petLevelUp/attribute/Up2").gameObject;
        }
        /// <summary>
        /// addExpNum is the number of experience animations started in this Refresh, heroes plus
        /// the pet; addExpNumAlready counts how many have reported back through ShowButton.
        /// </summary>
        int addExpNum = 0;//加经验的角色数量
        public int addExpNumAlready=0;//已加经验的角色数量
        public void Refresh(int getexp)
        {
            addExpNum = 0;
            addExpNumAlready = 0;
            // The continue button stays hidden until every animation has finished; AnimOver turns
            // it back on.
            transform.FindChild("continue").gameObject.SetActive(false);//隐藏按钮
            //关闭设置面板
            UIControl.GetInstance().ChooseBtn(null);
            for (int i = 0; i < herolist.Count; i++)
            {
                // A hero slot takes part only if its save exists; otherwise its row is hidden and
                // not counted.
                HeroSave save = GameManager.GetInstance().savedata.GetHeroSave(i + 1);
                if (save != null)
                {
                    addExpNum++;
                    herolist[i].Show(true);
                    herolist[i].Refresh(GameManager.GetInstance().playerlist[i].attribute);
                    mono.StartCoroutine(herolist[i].AddExp(getexp));
                }
                else
                {
                    herolist[i].Show(false);
                }
            }
            // PlayerPrefs mini_pet is -1 when no pet is chosen; otherwise it is used as-is to
            // index petInfoList and plus one as the pet save number.
            if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
            {
                transform.FindChild("Content/petLevelUp/attribute/lv").GetComponent<Text>().text = GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv + string.Empty;
                transform.FindChild("Content/petLevelUp/attribute/att").GetComponent<Text>().text = GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).att + string.Empty;
                petFather.parent.gameObject.SetActive(true);
                // RefreshPet also adds the pet's animation to addExpNum.
                RefreshPet(PlayerPrefs.GetInt("mini_pet")+1,getexp);
            }
            else
            {
                petFather.parent.gameObject.SetActive(false);
            }
        }
        Transform petFather;
        GameObject up1;
        GameObject up2;
        void RefreshPet(int petIndex,int getexp)
        {
            // Only one pet model is kept: the one from a previous win is destroyed before the new
            // one is created.
            if (oldPetIndex != -1)
            {
                UnityEngine.Object.Destroy(petFather.GetChild(0).gameObject);
            }
            oldPetIndex = petIndex;
            // The prefab number is petIndex-1, which is the stored mini_pet value.
            GameObject pet = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("mini/pet/pet" + (petIndex - 1)),petFather);
            pet.transform.localPosition = UnityEngine.Vector3.zero;
            if(petIndex==4)
                pet.transform.localScale = new UnityEngine.Vector3(60,60,60);
            else
                pet.transform.localScale = new UnityEngine.Vector3(75,75,75);
            pet.transform.localRotation = UnityEngine.Quaternion.identity;
            // Unscaled time keeps the pet animating even when Time.timeScale is changed, for
            // example set to 0.
            pet.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;//动画器
            transform.FindChild("Content/petLevelUp/attribute/name").GetComponent<Text>().text = GameManager.GetInstance().localdata.petInfoList[petIndex-1].name;
            up1.SetActive(false);
            up2.SetActive(false);
            mono.StartCoroutine(AddPetExp(getexp));
            addExpNum++;
        }
        public IEnumerator AddPetExp(int getexp)
        {
            Text expText = transform.FindChild("Content/petLevelUp/attribute/exp").GetComponent<Text>();
            Slider slider = transform.FindChild("Content/petLevelUp/attribute/expslider").GetComponent<Slider>();
            // Experience multiplier: floor + 50*floor50 minus the pet's level, halved past floor
            // 10 and at least 1. Example: floor 12, floor50 1 and level 7 give 55, halved to 27,
            // so getexp 10 becomes 270.
            int floorcaculate = GameManager.GetInstance().savedata.floor+50* GameManager.GetInstance().savedata.floor50 - GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv;
            if (GameManager.GetInstance().savedata.floor > 10)
                floorcaculate=floorcaculate/2;
            int finalexp = getexp * (floorcaculate>0?floorcaculate:1);
            Debug.Log("宠物【"+ GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).id+ "】最终经验值:"+finalexp);
            // Step per fixed update, computed once from the current deltaTime, so the fill takes
            // about 2/deltaTime steps whatever the amount; with deltaTime 0.02 that is 100 steps
            // of 2.7 for 270 experience.
            float addspeed = finalexp * UnityEngine.Time.deltaTime*0.5f;
            float targetvalue = GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).exp + finalexp;
            float currentvalue = GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).exp;
            int lvupcount = 0;//升级次数
            // Threshold to the next level: (level-5) times the pet type's exp value plus 300,
            // replaced by the fixed table below for levels 1 to 5. A level 7 pet whose type value
            // is 100 needs 500.
            int maxexp = (GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv - 5) * GameManager.GetInstance().localdata.petInfoList[PlayerPrefs.GetInt("mini_pet")].exp + 300;//升级经验
            switch (GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv)
            {
                case 1:maxexp = 50;break;
                case 2:maxexp = 100;break;
                case 3:maxexp = 150;break;
                case 4:maxexp = 200;break;
                case 5:maxexp = 300;break;
            }
            while (currentvalue<targetvalue)
            {
                currentvalue += addspeed;
                if ((int)currentvalue >= maxexp)
                {//经验增加
                    up1.SetActive(true);
                    up2.SetActive(true);
                    AudioManager.Instance.PlayEffectMusic("levelUp", 0f, 1f);
                    lvupcount++;
                    // Overflow carries over into the next level: the target and the count drop by
                    // the threshold reached, so several level-ups can happen in one award.
                    targetvalue -= maxexp;
                    currentvalue -= maxexp;
                    // PetLevelUp changes the save's level and att, so the texts and maxexp are
                    // read again afterwards.
                    GameManager.GetInstance().savedata.PetLevelUp(PlayerPrefs.GetInt("mini_pet") + 1);
                    transform.FindChild("Content/petLevelUp/attribute/lv").GetComponent<Text>().text = GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv + string.Empty;
                    transform.FindChild("Content/petLevelUp/attribute/att").GetComponent<Text>().text = GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).att + string.Empty;
                    maxexp = (GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv - 5) * GameManager.GetInstance().localdata.petInfoList[PlayerPrefs.GetInt("mini_pet")].exp + 300;
                    switch (GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).lv)
                    {
                        case 1: maxexp = 50; break;
                        case 2: maxexp = 100; break;
                        case 3: maxexp = 150; break;
                        case 4: maxexp = 200; break;
                        case 5: maxexp = 300; break;
                    }

                    // One level-up effect is spawned under the pet area for each level gained.
                    GameObject obj = Resources.Load("mini/fx/lvup") as UnityEngine.GameObject;
                    GameObject init = UnityEngine.Object.Instantiate(obj, petFather.parent);
                    init.transform.localPosition = new Vector3(0, 0,-400);//距离屏幕距离
                    init.transform.localScale = Vector3.one;
                }
                expText.text = (int)currentvalue+"/"+ maxexp;
                slider.value = (currentvalue / maxexp)+ 0.1f;
                yield return new WaitForFixedUpdate();
            }
            // Only now is the experience stored: targetvalue has had every reached threshold
            // removed, so it holds the amount within the new level.
            GameManager.GetInstance().savedata.GetPetSave(PlayerPrefs.GetInt("mini_pet") + 1).exp= (int)targetvalue;
            ShowButton();
        }
        public void ShowButton()
        {//检测是否所有角色都加完经验
            addExpNumAlready++;
            // The report whose number equals addExpNum shows the button; the counter is reset so
            // later reports start a new round.
            if (addExpNumAlready == addExpNum)
            {
                addExpNumAlready = 0;
                mono.StartCoroutine(AnimOver());
            }
        }
        IEnumerator AnimOver()
        {
            yield return new WaitForSeconds(0.3f);
            transform.FindChild("continue").gameObject.SetActive(true);
            // In auto mode the panel closes itself as soon as the button would appear.
            if (GameManager.GetInstance().auto)
            {
                close();
            }
            transform.GetComponent<ControlUITV>().refresh();
        }
        void close()
        {
            Show(false);
            GameManager.GetInstance().GotoNextLevel();
        }
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                // Level-up markers from the last win are cleared before the panel is registered
                // with UIControl.
                foreach (heroWinUI ui in herolist)
                {
                    ui.HideUp();
                }
                UIControl.GetInstance().addUI(this.transform.gameObject);
                // Heroes that are active and alive get ClearWudi when the panel opens; dead or
                // inactive ones are skipped.
                for(int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        if (GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                        {
                            GameManager.GetInstance().playerlist[i].ClearWudi();
                        }
                    }
                }
            }
            else
            {
                UIControl.GetInstance().closeUI(this.transform.gameObject);
            }
        }
    }
}
