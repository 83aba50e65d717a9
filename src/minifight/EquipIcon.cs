/*
 * Drives one equipment slot's frame, icon, level text and lock marker, and passes clicks and TV
 * selection on to callbacks set by the owner. Init must run first, to cache the children and hook
 * up the Button. updata then draws an owned item by its quality and level, or an unowned one as a
 * black shape.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace minifight
{
	public class EquipIcon
	{
		public int index;

		public EquipSave equipsave;

		public EquipInfo equipinfo;

		public Transform transform;

		/// <summary>
		/// Indexed by quality minus one, so setQuality accepts qualities 1 to 4 only.
		/// </summary>
		public static Color[] equipColors = 
		{
			new Color (1f, 1f, 1f),
			new Color (0.7137255f, 0.9529412f, 0.372549f),
			new Color (0.8784314f, 0.6862745f, 1f),
			new Color (1f, 0.7764706f, 0.1019608f),
		};

		/// <summary>
		/// Returns an empty string for any quality other than 1 to 4.
		/// </summary>
		public static string GetQualityStr(int qua)
		{
			string str = string.Empty;
			switch (qua)
			{
			case 1:
				str = "普通";
				break;
			case 2:
				str = "罕见";
				break;
			case 3:
				str = "稀有";
				break;
			case 4:
				str = "极品";
				break;
			}
			return str;
		}

		System.Action<object,EquipIcon> tvonchoosefun;

		Image Bg;

		Image tubiao;

		Text lv;

		GameObject lockobj;


		public void Init(Transform t)
		{
			Init(t,0);
		}

		public void Init(Transform t,int _index)
		{
			index = _index;
			transform = t;
			Bg = t.FindChild("bg").GetComponent<Image> ();
			tubiao = t.FindChild("Image").GetComponent<Image>();
			lv = t.FindChild("lv").GetComponent<Text>();
			lockobj = t.FindChild("lock").gameObject;
			lockobj.SetActive(false);
			transform.GetComponent<Button>().onClick.AddListener(onClick);
		}

		public void setQuality(int q)
		{
			lv.color = equipColors[q -1];
			Bg.sprite = UIManager.GetInstance().GetSprite ("ui/equip/ui_zbk" + q);
		}

		/// <summary>
		/// With a save, a null info is taken from the save, and the level shows as lv-1 (lv 3 shows
		/// "+2"; lv 1 hides it). With neither a save nor an info, it returns at once and leaves the
		/// old sprites in place. With info but no save, it shows frame 5 and a black tint.
		/// </summary>
		public void updata(EquipInfo info,EquipSave save)
		{
			equipsave = save;
			equipinfo = info;
			if (equipsave != null) {
				if(info == null)
					equipinfo = equipsave.GetInfo();
				if (equipsave.lv > 1) {
					lv.gameObject.SetActive (true);
					lv.text = "+" + (equipsave.lv - 1).ToString ();
				} else {
					lv.gameObject.SetActive (false);
				}
				setQuality(equipinfo.quality);	
				tubiao.color = Color.white;
			} else {
				if(info == null)
					return;
				lv.gameObject.SetActive (false);
				Bg.sprite = UIManager.GetInstance().GetSprite ("ui/equip/ui_zbk5");
				tubiao.color = Color.black;
			}
			tubiao.sprite = UIManager.GetInstance().GetSprite ("ui/equip/" + equipinfo.pic);
		}

		/// <summary>
		/// Hooks up only if a TVBtn is present. The lambda reads the field when it runs, so a later
		/// call replaces the callback.
		/// </summary>
		public void setTvOnchooseAction(Action<object,EquipIcon> _tvonchoosefun)
		{
			tvonchoosefun = _tvonchoosefun;
			if (transform.GetComponent<TVBtn> ()) {
				transform.GetComponent<TVBtn> ().tvonchoose = (obj) => {
					if (tvonchoosefun != null)
						tvonchoosefun (obj,this); 
				};
			}
		}

		Action<EquipIcon> onclickfun;

		public void setOnClickAction(Action<EquipIcon> _onclickfun){
			onclickfun = _onclickfun;
		}

		void onClick(){
			if(onclickfun != null)
				onclickfun(this);
		}
	}
}
