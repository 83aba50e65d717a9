/*
 * Plays a pet level-up screen. GoToPetLevelUp freezes movement, rebuilds the pet model, fills in
 * the old values and starts UpAnimation. Over about two seconds, UpAnimation counts level and
 * attack up toward the new values. After a one-second pause it reveals the continue button.
 * showButtonTimer is both the animation clock and the close gate, and Init must run first because
 * it creates the coroutine host.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace minifight
{
    public class PetLevelUpPanel : PanelBase
    {
        public PetLevelUpPanel()
        { 
        }
        public void Init(Transform t)
        {
            transform = t;
            petFather = t.FindChild("PetFather");
            t.FindChild("continue").GetComponent<Button>().onClick.AddListener(Close);
            t.GetComponentInChildren<SkeletonGraphic>().dontusetimescale = true;
            // Continue stays hidden until UpAnimation finishes.
            t.FindChild("continue").gameObject.SetActive(false);
            mono = this.transform.gameObject.AddComponent<MonoComponent>();
        }
        float showButtonTimer = 0;
        void Close()
        {
            // Only the value 3 set at the end of UpAnimation passes this gate, so clicks during
            // the count are ignored.
            if (showButtonTimer>= 3)
            {
                Show(false);
            }
        }
        Transform petFather;
        int oldPetIndex = -1;
        public void GoToPetLevelUp(int petIndex,int level, int levelUpNum, int att, int attUp)
        {
            
            GameManager.GetInstance().canMove = false;
            if (oldPetIndex != -1)
            {
                // Assumes the previous model is petFather's first child.
                UnityEngine.Object.Destroy(petFather.GetChild(0).gameObject);
            }
            oldPetIndex = petIndex;
            GameObject obj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("mini/pet/pet" + (petIndex - 1)), petFather);
            obj.transform.localPosition = Vector3.zero;
            if (petIndex == 4)
            {
                obj.transform.localScale = new Vector3(60, 60, 60);
            }
            else
            {
                obj.transform.localScale = new Vector3(75, 75, 75);
            }
            obj.transform.localRotation = Quaternion.identity;
            obj.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
            transform.FindChild("attribute/name").GetComponent<Text>().text = GameManager.GetInstance().localdata.petInfoList[petIndex- 1].name;
           
            transform.FindChild("attribute/lv").GetComponent<Text>().text = level + "";
            transform.FindChild("attribute/att").GetComponent<Text>().text = att + "";

            Show(true);
            mono.StartCoroutine(UpAnimation(level, levelUpNum, att, attUp));
        }

        IEnumerator UpAnimation(int level, int levelUpNum, int att, int attUp)
        {
            showButtonTimer = 0;
            transform.FindChild("continue").gameObject.SetActive(false);
            // The timer steps 0.1 per 0.1s through about 21 iterations. Values grow linearly; for
            // example, level 3 with levelUpNum 2 shows 4 at timer 1.0.
            while (showButtonTimer<=2)
            {
                showButtonTimer += 0.1f;
                transform.FindChild("attribute/lv").GetComponent<Text>().text = (int)(level+ levelUpNum * showButtonTimer / 2) + "";
                transform.FindChild("attribute/att").GetComponent<Text>().text = (int)(att + attUp * showButtonTimer / 2) + "";
                yield return new WaitForSeconds(0.1f);
            }
           
            // The last loop pass can overshoot 2 slightly and truncation can lag, so the exact
            // final values are set here.
            transform.FindChild("attribute/lv").GetComponent<Text>().text = (level + levelUpNum ) + "";
            transform.FindChild("attribute/att").GetComponent<Text>().text =(att+ attUp )+ "";
            yield return new WaitForSeconds(1);
            // Opens the gate in Close.
            showButtonTimer = 3;
            transform.FindChild("continue").gameObject.SetActive(true);
        }


        MonoComponent mono;
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                UIControl.GetInstance().addUI(this.transform.gameObject);
            }
            else
            {
                UIControl.GetInstance().closeUI(this.transform.gameObject);
                // Restores movement that GoToPetLevelUp froze.
                GameManager.GetInstance().canMove = true;
            }
        }
    }
}
