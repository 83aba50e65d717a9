/*
 * Runs the loading screen for world scenes. LoadScene unloads the world scene it loaded last time,
 * places the "door" and "stop" objects, shows a tip image with its description and a random tip
 * text, then starts AsyncLoading on the MonoComponent that Init added. Init must run first,
 * because it sets the transform, slider, tip text and coroutine host that LoadScene needs. The
 * coroutine fills the slider, lets the scene activate near 100%, waits half a second, hides the
 * panel and then runs the callback or re-enables key control. Hiding the panel calls
 * GameManager.LoadSceneOver.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
namespace minifight
{
    public class LoadingPanel: PanelBase
    {
        MonoComponent mono;
        Slider slider;
        /// <summary>
        /// Created lazily by GetInstance and shared by every caller.
        /// </summary>
        static LoadingPanel _instance;
         Text TipText;
        /// <summary>
        /// Picks the Tip image and description for the next load. It cycles 0..7 when itempay is
        /// set and 0..2 otherwise.
        /// </summary>
        int tipIndex;
        public static LoadingPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LoadingPanel();
            }
            return _instance;
        }
        public void Init(Transform t)
        {
            this.transform = t;
            mono = t.gameObject.AddComponent<MonoComponent>();

            slider = t.FindChild("slider").GetComponent<Slider>();
            TipText = t.FindChild("TipText").GetComponent<Text>();
            TipText.gameObject.SetActive(false);
        }
        /// <summary>
        /// Draws tips without replacement. When the pool is empty it is refilled from
        /// localdata.tipslist, so each tip appears once per cycle. If tipslist itself is empty, the
        /// text is hidden.
        /// </summary>
        public void showTip()
        {
            if (_tiplist.Count==0)
            {
                this._tiplist = new List<string>(GameManager.GetInstance().localdata.tipslist);
            }
            if (this._tiplist.Count>0)
            {
                int index = UnityEngine.Random.Range(0, _tiplist.Count);
                 TipText.text = _tiplist[index];
                _tiplist.RemoveAt(index);
                TipText.gameObject.SetActive(true);
            }else
            {
                TipText.gameObject.SetActive(false);
            }
           
        }

        /// <summary>
        /// Empty until the first load; after that it names the additively loaded world scene that
        /// the next LoadScene unloads.
        /// </summary>
        private string loadname=string.Empty;
        private float loadingSpeed = 2f;
        private List<string> _tiplist = new List<string>();
        public void LoadScene(int id, UnityAction action = null)
        {
            // The previous scene must be unloaded before loadname is overwritten, or its name
            // would be lost and the scene would stay loaded.
            if (loadname!= string.Empty)
            {
                SceneManager.UnloadScene(loadname);
            }
           
            // For example, id 3 gives "world03".
            loadname = "world0" + id;
            if (id == 1)
            {
                GameObject.Find("door").transform.position = new Vector2(100,0);
                GameObject.Find("stop").transform.position= new Vector2(110,0);
            }
            else
            {
                GameObject.Find("door").transform.position = new Vector2(105, 0);
                GameObject.Find("stop").transform.position = new Vector2(115, 0);
            }
            for (int i=0;i<8;i++)
            {
                transform.FindChild("Tip"+i).gameObject.SetActive(false);
            }
            // The current tipIndex is shown before it is advanced, so the next load shows the
            // following tip.
            transform.FindChild("Tip" +tipIndex).gameObject.SetActive(true);
            transform.FindChild("Description").GetComponent<Text>().text = GameManager.GetInstance().localdata.descriptionlist[tipIndex];
            if (GameManager.GetInstance().itempay)
            {
                // Wraps after the last tip; for example, tipIndex 7 becomes 0 here, while without
                // itempay 2 becomes 0.
                tipIndex = tipIndex + 1 > 7 ? 0 : tipIndex + 1;
            }
            else
            {
                tipIndex = tipIndex + 1 > 2 ? 0 : tipIndex + 1;
            }

            showTip();
            Show(true);
            mono.StartCoroutine(AsyncLoading(action));
        }
        IEnumerator AsyncLoading(UnityAction action = null)
        {
            slider.value = 0;
            AsyncOperation operation = SceneManager.LoadSceneAsync(loadname,LoadSceneMode.Additive);
            // With activation held, the operation stops at progress 0.9 until the slider has
            // visibly finished.
            operation.allowSceneActivation = false;
            float timer = 0f;
            while (true)
            {
                
                // The timer caps the shown target at timer/5, so even an instant load needs 150
                // iterations to reach 0.9. Each iteration waits at least 0.01s.
                timer += 0.03f;
                float targetvalue = operation.progress;
                if (targetvalue>timer/5)
                {
                    targetvalue = timer / 5;
                }

                // A progress of 0.9 means loading is done with activation held, so it is treated
                // as full.
                if (targetvalue>=0.9f)
                {
                    targetvalue = 1f;
                }
                if (targetvalue!= slider.value)
                {
                    // Each step covers 30% of the remaining gap; for example, from 0.5 toward 1
                    // the slider goes to 0.65. Because the slider only approaches 1 and never
                    // lands on it, the exit test uses 0.995.
                    slider.value = Mathf.Lerp(slider.value, targetvalue, .3f);
                    slider.transform.FindChild("Text").GetComponent<Text>().text = (int)(slider.value * 100f) + "%";
                }
                if (slider.value>=0.995f)
                {
                    slider.transform.FindChild("Text").GetComponent<Text>().text = "100%";
                    operation.allowSceneActivation = true;
                    break;
                }
                yield return new WaitForSeconds(0.01f);
            }

            yield return new WaitForSeconds(0.5f);
            Show(false);
            if (action != null)
            {
                // A callback takes over key control; without one, key control is handed back.
                UIControl.CanResponseKeyControlUITV = false;
                action();
            }
            else
            {
                UIControl.CanResponseKeyControlUITV = true;
            }
            // Only world01 to world03 show tasks. They are skipped just when the level is Defense
            // and defenseOver is set.
            if (loadname.EndsWith("world01")|| loadname.EndsWith("world02") || loadname.EndsWith("world03") )
            {
                if (GameManager.GetInstance().levelType!=LevelType.Defense|| !GameManager.GetInstance().defenseOver)
                {
                    TaskPanel.GetInstance().ShowTask();
                }
               
            }
        }
        /// <summary>
        /// Showing registers the panel with UIControl, freezes player movement and calls
        /// PauseBg(false). Hiding unregisters it and reports the finished load to GameManager.
        /// </summary>
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                UIControl.GetInstance().addUI(this.transform.gameObject);
                GameManager.GetInstance().canMove = false;
                AudioManager.Instance.PauseBg(false);
            }
            else
            {
                UIControl.GetInstance().closeUI(this.transform.gameObject);
                GameManager.GetInstance().LoadSceneOver();
            }
       
        }
    }
}
