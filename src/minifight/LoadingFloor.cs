/*
 * Shows a floor title over a black Image that fades out, and blocks player movement meanwhile.
 * LoadFloor sets the text, clears GameManager.canMove and starts Anim on the MonoComponent that
 * Init added. The image stays opaque for one second, then loses about 0.5 alpha per second until
 * it drops below 0.2. The panel then closes and canMove is set back to true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace minifight
{
	public class LoadingFloor : PanelBase {
		
		MonoComponent mono;
		
		private static LoadingFloor _instance;
		
		public LoadingFloor()
		{
		}
		
		public static LoadingFloor GetInstance()
		{
			if (_instance == null)
			{
				_instance = new LoadingFloor();
			}
			return _instance;
		}
		
		public void Init(Transform t){
			transform = t;
			mono = t.gameObject.AddComponent<MonoComponent>();
		}
		
		public void LoadFloor(string value)
		{
			transform.FindChild("Text").GetComponent<Text>().text = value;
			
			GameManager.GetInstance().canMove = false;
			
			Show(true);
			
			UIControl.GetInstance().addUI(transform.gameObject);
			
			mono.StartCoroutine(Anim());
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
			UIControl.GetInstance().closeUI(transform.gameObject);
			GameManager.GetInstance().canMove = true;
		}
	}
}
