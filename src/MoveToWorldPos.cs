/*
 * Each frame places this UI object over a world transform, or over targetpos plus offset, using
 * UIControl. With desself set, it destroys itself once no transform is set.
 */
using UnityEngine;

public class MoveToWorldPos : MonoBehaviour {
	public bool desself;
    public Transform taget;
    public Vector3 targetpos;
    public Vector3 offset;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(taget == null && desself)
		{
			Destroy(gameObject);
		}
		else if(taget)
		{
			transform.position = UIControl.GetInstance().WorldToUIPoint(taget);
		}
		else
		{
			transform.position = UIControl.GetInstance().WorldToUIPoint(targetpos);
			transform.localPosition += offset;
		}
	}
}
