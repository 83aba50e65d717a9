/*
 * Shows a skill banner: on each enable the talk child scales in over 0.3 s, and 1.5 s later
 * Disappear scales it out and deactivates the object, so re-enabling replays it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class SkillAni : MonoBehaviour
    {
        private Image head;
        private Transform talk;
        void OnEnable()
        {
            // Children are found once and cached for later enables.
            if (head == null)
            {
                head = transform.FindChild("head").GetComponent<Image>();
            }

            if (talk == null)
            {
                talk = transform.FindChild("talk");
            }

            talk.transform.DOScale(1, 0.3f);
            Invoke("Disappear", 1.5f);
        }

        void Disappear()
        {
            talk.transform.DOScale(0, 0.3f).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
