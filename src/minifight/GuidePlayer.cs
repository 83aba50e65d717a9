/*
 * Drives one cutscene character through Animator parameters and a speech bubble that GuideAction
 * assigns with setTalkObj. Each frame Update keeps the bubble at the character's UI position plus
 * an offset of (0.8, 1.8). Talk shows a line for 2.6 s using a private sequence.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace minifight
{
    public class GuidePlayer : MonoBehaviour {


        private Animator animator ;

        private Sequence mySequence;
        // Use this for initialization
        void Awake () {
            animator = GetComponent<Animator>();
            animator.gameObject.AddComponent<eventRecieve>();
        }
        void Start () {
		}
		
		// Update is called once per frame
		void Update () {
            // Nothing is positioned until setTalkObj has been called.
            if (mytalkobj != null)
            {
                if (UIControl.GetInstance().transform != null)
                {
                    var bubblePos = UIControl.GetInstance().WorldToUIPoint(transform);
                    bubblePos = new Vector3(bubblePos.x + 0.8f,bubblePos.y +  1.8f,bubblePos.z);
                    mytalkobj.transform.position = bubblePos;
                }
            }
		}

        public void setTalkObj(GameObject obj)
        {
            mytalkobj = obj;
        }

        public void Talk(string str)
        {
            if (mytalkobj != null)
            {
                var text = mytalkobj.transform.FindChild("Text").GetComponent<Text>();
                text.text = string.Empty;
                mytalkobj.SetActive(true);
                // Killing without completing drops the older line's pending hide, so it cannot
                // close the bubble that now shows the new line.
                if (mySequence != null) 
                {
                    mySequence.Kill(false);
                }
                mySequence = DOTween.Sequence();
                // OnKill also runs when the finished sequence is auto-killed, which leaves the
                // field null for the next call.
                mySequence.OnKill(()=>{
                    mySequence = null;
                });
                mySequence.AppendCallback(()=>{
                    text.text = str;
                });
                // The bubble stays visible for 2.6 s and then hides itself.
                mySequence.AppendInterval(2.6f);
                mySequence.AppendCallback(()=>{
                    mytalkobj.SetActive( false);
                });
            }
        }
        public  void PlayWalk()
        {
            // Walk is a trigger, while Run below is a bool that stays set until StopRun is called.
            animator.SetTrigger("Walk");
        }
        public  void PlayRun()
        {
            animator.SetBool("Run",true);
        }

        public  void StopRun()
        {
            animator.SetBool("Run",false);
        }

        public void setspeed(float s)
        {
            animator.speed = s;
        }

        public GameObject mytalkobj;
    }
}
