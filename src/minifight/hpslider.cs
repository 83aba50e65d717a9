/*
 * Keeps a slider above targetrans by converting that world position to UI space every frame;
 * Refresh sets the fill value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class hpslider : MonoBehaviour
    {
        Slider slider;
        public Transform targetrans;
        void Awake()
        {
            slider = GetComponent<Slider>();
        }

        // Update is called once per frame
        void Update()
        {
            transform.position = UIManager.GetInstance().WorldToUIPoint(targetrans.position);
        }

        public void Refresh(float v)
        {
            slider.value = v;
        }
    }
}
