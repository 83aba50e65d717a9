/*
 * Shows one pet's model, its text from localdata.petInfoList and its level, attack and experience
 * from save data. petIndex is 1-based: the prefab is pet(petIndex-1) and the list entry is
 * petIndex-1. The model and texts are rebuilt only when the pet changes, but the experience bar
 * refreshes on every call. Showing this panel closes PetPanel and hiding it reopens PetPanel, so
 * the two take turns on screen.
 */
using Spine.Unity;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace minifight
{
    public class PetDetailPanel :PanelBase
    {
        private static PetDetailPanel _instance;
        Transform petFather;
        public static PetDetailPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PetDetailPanel();
            }
            return _instance;
        }

        public void Init(Transform t)
        {
            transform = t;
            petFather = t.FindChild("PetFather");
            t.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);
        }
        /// <summary>
        /// -1 means no model has been spawned yet. Otherwise it is the pet whose model is the child
        /// of petFather.
        /// </summary>
        int oldPetIndex = -1;
        public void Refresh(int petIndex)
        {
            if (oldPetIndex != petIndex)
            {
                if (oldPetIndex != -1)
                {
                    // Assumes the old model is petFather's first child.
                    UnityEngine.Object.Destroy(petFather.GetChild(0).gameObject);
                }
                oldPetIndex = petIndex;
                GameObject obj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("mini/pet/pet" +(petIndex - 1)), petFather);
                obj.transform.localPosition = Vector3.zero;
                // Pet 4 uses scale 60 and the others use 75.
                if (petIndex==4)
                {
                    obj.transform.localScale = new Vector3(60, 60, 60);
                }
                else
                {
                    obj.transform.localScale = new Vector3(75, 75, 75);
                }
                 obj.transform.localRotation = Quaternion.identity;
                // Unscaled time keeps the model animating while the game is paused.
                obj.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
         
                transform.FindChild("attribute/name").GetComponent<Text>().text = GameManager.GetInstance().localdata.petInfoList[petIndex - 1].name;
                transform.FindChild("Des").GetComponent<Text>().text = "介绍：" + GameManager.GetInstance().localdata.petInfoList[petIndex - 1].des;
                transform.FindChild("AttDes").GetComponent<Text>().text ="攻击：" + GameManager.GetInstance().localdata.petInfoList[petIndex - 1].attDes;
                transform.FindChild("SkillDes").GetComponent<Text>().text = "技能：" + GameManager.GetInstance().localdata.petInfoList[petIndex - 1].skillDes;
              
                transform.FindChild("attribute/lv").GetComponent<Text>().text ="等级"+ GameManager.GetInstance().savedata.GetPetSave(petIndex).lv;
                transform.FindChild("attribute/att").GetComponent<Text>().text = GameManager.GetInstance().savedata.GetPetSave(petIndex).att + "";
               
            }
            // Runs even for the same pet, because experience can change between openings.
            RefreshExp(petIndex);
            Show(true);
        }

     

        public void RefreshExp(int petIndex)
        {
            // Above level 5 the cap is (lv - 5) * exp + 300; for example, lv 7 with exp 40 gives
            // 380. Levels 1 to 5 use the fixed values below.
            int maxExp = (GameManager.GetInstance().savedata.GetPetSave(petIndex).lv - 5) * GameManager.GetInstance().localdata.petInfoList[petIndex - 1].exp + 300;
            switch (GameManager.GetInstance().savedata.GetPetSave(petIndex).lv)
            {
                case 1:
                    maxExp = 50;
                    break;
                case 2:
                    maxExp = 100;
                    break;
                case 3:
                    maxExp = 150;
                    break;
                case 4:
                    maxExp = 200;
                    break;
                case 5:
                    maxExp = 300;
                    break;
            }
            transform.FindChild("attribute/expslider/exp").GetComponent<Text>().text = GameManager.GetInstance().savedata.GetPetSave(petIndex).exp + "/" + maxExp;
            // Float division gives the fill fraction; for example, 190/380 gives 0.5.
            transform.FindChild("attribute/expslider").GetComponent<Slider>().value = ((float)GameManager.GetInstance().savedata.GetPetSave(petIndex).exp) / maxExp;
        }
        void Close()
        {
            Show(false);
          

        }
        /// <summary>
        /// Swaps this panel with PetPanel in UIControl's stack so only one of them is active.
        /// </summary>
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
             
                PetPanel.GetInstance().CloseByOpenDetail();
                UIControl.GetInstance().addUI(this.transform.gameObject);
            }
            else
            {
             
                UIControl.GetInstance().closeUI(transform.gameObject);
                PetPanel.GetInstance().OpenByCloseDetail();
            }
          }
    }
}
