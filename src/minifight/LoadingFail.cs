/*
 * Plays the defeat transition. Show(true) switches to this panel and starts a fade on a black
 * Image, which stays opaque for one second and then loses about 0.5 alpha per second until it
 * drops below 0.2, roughly 1.6 seconds later. The panel then hides and BattleLose runs. Init must
 * run first, because it adds the MonoComponent that hosts the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace minifight
{
	public class LoadingFail : PanelBase {
		
		MonoComponent mono;
		
		private static LoadingFail _instance;
		
		public LoadingFail()
		{
		}
		
		public static LoadingFail GetInstance()
		{
			if (_instance == null)
			{
				_instance = new LoadingFail();
			}
			return _instance;
		}
		
		public void Init(Transform t){
			transform = t;
			mono = t.gameObject.AddComponent<MonoComponent>();
		}
		
		IEnumerator Anim()
		{
			Image image = transform.FindChild("Image").GetComponent<Image>();
			
			image.color = new Color(0, 0, 0, 1);
			
			yield return new WaitForSeconds(1);
			
			while(true)
			{
				float targetalpha = image.color.a - 0.5f * Time.deltaTime;
				image.color = new Color(0, 0, 0, targetalpha);
				
				if(targetalpha < 0.2f)
				{
					break;
				}
				
				yield return new WaitForFixedUpdate();
			}
			
			Show(false);
			GameManager.GetInstance().BattleLose();
		}
		
		public override void Show(bool b)
		{
			base.Show(b);
			if(b)
			{
				UIControl.GetInstance().changeUIImmediatly(transform.gameObject);
				
				mono.StartCoroutine(Anim());
			}
		}
	}
}
