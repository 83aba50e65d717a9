/*
 * Pulses x and y scale between start and to, stepping by (to − start) × deltaTime × 10 × speed
 * each frame and forcing z to 1. After reaching to, it shrinks back to start, then repeats if loop
 * is set, or else removes this component.
 */
using UnityEngine;

public class TweenScale : MonoBehaviour {
	public bool loop;
	public bool once;
	public float start;
	public float to;
	bool top;
    public float speed = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// once only grows toward to and then stops; it never shrinks or removes the component.
		if(once)
		{
			if(transform.localScale.x < to)
			{
				float tempchang = to - start;
				transform.localScale = new Vector3(transform.localScale.x + tempchang * Time.deltaTime * 10 * speed, transform.localScale.y + tempchang * Time.deltaTime * 10 * speed, 1);
			}
			return;
		}
		//记录每次缩放的值
		float change = to - start;

		if(!top)//当缩放大小没有大于设置的最大值时候
		{
            transform.localScale = new Vector3(transform.localScale.x + change * Time.deltaTime * 10 * speed, transform.localScale.y + change * Time.deltaTime * 10 * speed, 1);
			if(transform.localScale.x >= to)
			{
				top = true;
			}
		}
		else
		{
            transform.localScale = new Vector3(transform.localScale.x - change * Time.deltaTime * 10 * speed, transform.localScale.y - change * Time.deltaTime * 10 * speed, 1);

			if(transform.localScale.x <= start)
			{
				if(loop)//保持继续大小缩放
				{
					top = false;
				}
				else//只执行一次最大最小缩放
				{
					Destroy(this);
				}
			}
		}
	}
}
