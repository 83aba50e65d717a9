/*
 * Switches an Image between two sprites every 0.3 seconds of unscaled time, so it keeps blinking
 * while the game is paused; each enable restarts the cycle on buttonOn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
	public class ButtonImage : MonoBehaviour 
	{
		public Sprite buttonOn;
		public Sprite buttonOff;
		private float timer = 0;
		private bool showingOff;
		void OnEnable () 
		{
			timer = 0;
			GetComponent<Image>().sprite = buttonOn;
			showingOff = false;
		}
		
		void Update ()
		{
			timer += Time.unscaledDeltaTime;
			if(timer > 0.3f)
			{
				timer = 0;	
				if(showingOff)
				{
					GetComponent<Image>().sprite = buttonOn;
				}else
				{
					GetComponent<Image>().sprite = buttonOff;
				}
				showingOff = !showingOff;
			}
		}
	}
}
