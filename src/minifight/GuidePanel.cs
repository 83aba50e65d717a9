/*
 * Shows a guide bubble whose text is typed out one character at a time, over a mask that
 * highlights one of its children bg0 to bg12. ShowGuideNotice stores the step index, queues an
 * optional callback and starts GuideAni on the MonoComponent added in Init. The bubble's button
 * calls Close, which hides the bubble, runs the oldest queued callback and then moves the mask on
 * according to guideIndexTemp. Init must run before any other call, because the fields it sets are
 * used without null checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace minifight
{
	public class GuidePanel : PanelBase
	{
		private static GuidePanel _instance;

		private GameObject guideMask;

		/// <summary>
		/// Step index from the last ShowGuideNotice or ChangeMask; Close reads it and replaces it
		/// with the follow-up states -1 and -2.
		/// </summary>
		private int guideIndexTemp;

		private MonoComponent mono;

		private Text Des;

		public GameObject guide;

		public bool toMainMenu;

		public int closeTime = 60;

		private bool closeToZero;

		private List<Action> action = new List<Action>();

		private bool countFlag;

		/// <summary>
		/// Loops run from bg0 to bg{maskNum} inclusive, so all thirteen children must exist, or
		/// FindChild returns null and the following call throws.
		/// </summary>
		private int maskNum = 12;

		public static GuidePanel GetInstance()
		{
			if (_instance == null)
			{
				_instance = new GuidePanel();
			}
			return _instance;
		}

		public void Init(Transform t)
		{
			transform = t;
			guideMask = t.FindChild("guideMask").gameObject;
			Des = t.FindChild("guide/Des").GetComponent<Text>();
			mono = transform.gameObject.AddComponent<MonoComponent>();
			guide = t.FindChild("guide").gameObject;
			t.FindChild("guide/Button").GetComponent<Button>().onClick.AddListener(Close);
			// Up, down and back all go to OpenMenu, which does nothing unless the notice was
			// opened with toMainMenu.
			transform.GetComponent<ControlUITV>().upAction = delegate
			{
				OpenMenu();
			};
			transform.GetComponent<ControlUITV>().downAction = delegate
			{
				OpenMenu();
			};
			transform.GetComponent<ControlUITV>().backAction = delegate
			{
				OpenMenu();
			};
		}

		private void OpenMenu()
		{
			if (toMainMenu)
			{
				UIControl.GetInstance().closeUI(transform.gameObject);
				UIManager.GetInstance().OpenMenu();
				Show(false);
				Close();
			}
		}

		public void Close()
		{
			if (UIControl.NowShowControlUITV == transform.GetComponent<ControlUITV>())
			{
				UIControl.GetInstance().closeUI(transform.gameObject);
			}
			// -1 is set below after a step 0 or 1 mask, so the second Close after such a notice
			// hides the whole panel.
			if (guideIndexTemp == -1)
			{
				guideIndexTemp = -2;
				base.Show(false);
			}
			guide.SetActive(false);
			if (closeToZero)
			{
				closeToZero = false;
				Time.timeScale = 0f;
			}
			// Each Close runs only the oldest callback, and it runs before the mask checks below;
			// a callback that opens a new notice changes guideIndexTemp, and those checks then act
			// on the new index.
			if (action.Count != 0)
			{
				action[0]();
				action.RemoveAt(0);
			}
			if (guideIndexTemp == 2)
			{
				guideMask.SetActive(false);
				guideIndexTemp = -2;
			}
			else if (guideIndexTemp > -1)
			{
				guideMask.SetActive(true);
				for (int i = 0; i <= maskNum; i++)
				{
					guideMask.transform.FindChild("bg" + i).gameObject.SetActive(false);
				}
				guideMask.transform.FindChild("bg" + guideIndexTemp).gameObject.SetActive(true);
				// Example: with index 1, this Close shows bg1 and sets -1, and the next Close sets
				// -2 and hides the panel; other indexes go straight to -2, after which Close
				// leaves the mask alone.
				if (guideIndexTemp == 1 || guideIndexTemp == 0)
				{
					guideIndexTemp = -1;
				}
				else
				{
					guideIndexTemp = -2;
				}
			}
		}

		public override void Show(bool b)
		{
			base.Show(b);
			if (!b)
			{
				guideMask.SetActive(false);
			}
		}

		public void ShowGuideNotice(string text, int guideIndex, bool delay = false, Action action = null, bool toMainMenu = false, bool closeToZero = false, bool ControlToGuide = true, bool isRoleMove = true)
		{
			countFlag = false;
			UIControl.CanResponseKeyControlUITV = false;
			// WaitForSeconds runs on scaled time, so timeScale must be non-zero for GuideAni to
			// finish; with closeToZero, Close sets it back to 0.
			Time.timeScale = 1f;
			if (action != null)
			{
				this.action.Add(action);
			}
			// toMainMenu only ever latches to true here, so passing false keeps an earlier true.
			if (toMainMenu)
			{
				this.toMainMenu = toMainMenu;
			}
			this.closeToZero = closeToZero;
			Show(true);
			if (toMainMenu)
			{
				UIControl.GetInstance().addUI(transform.gameObject);
			}
			else if (ControlToGuide)
			{
				UIControl.GetInstance().addUI(transform.gameObject);
			}
			guide.SetActive(true);
			char[] typer = text.ToCharArray();
			// If hero 1's save has awake set, step 5 becomes 9 and step 4 becomes 10 before the
			// index is stored.
			if (guideIndex == 5 && GameManager.GetInstance().savedata.GetHeroSave(1).awake)
			{
				guideIndex = 9;
			}
			if (guideIndex == 4 && GameManager.GetInstance().savedata.GetHeroSave(1).awake)
			{
				guideIndex = 10;
			}
			guideIndexTemp = guideIndex;
			if (guideIndex != -1)
			{
				// With delay set, the mask turns on but keeps its previously chosen bg child,
				// leaving the choice to a later ChangeMask or Close.
				if (!delay)
				{
					guideMask.SetActive(true);
					for (int i = 0; i <= maskNum; i++)
					{
						guideMask.transform.FindChild("bg" + i).gameObject.SetActive(false);
					}
					guideMask.transform.FindChild("bg" + guideIndex).gameObject.SetActive(true);
				}
				guideMask.SetActive(true);
			}
			mono.StartCoroutine(GuideAni(typer, isRoleMove));
		}

		/// <summary>
		/// Also stores the index, so the next Close shows this bg and applies its follow-up state;
		/// -1 is ignored.
		/// </summary>
		public void ChangeMask(int guideIndex)
		{
			if (guideIndex != -1)
			{
				guideIndexTemp = guideIndex;
				guideMask.SetActive(true);
				for (int i = 0; i <= maskNum; i++)
				{
					guideMask.transform.FindChild("bg" + i).gameObject.SetActive(false);
				}
				guideMask.transform.FindChild("bg" + guideIndex).gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Button and key input stay off until the whole text is typed, so the notice cannot be
		/// closed mid-animation.
		/// </summary>
		private IEnumerator GuideAni(char[] typer, bool isRoleMove = true)
		{
			Des.text = string.Empty;
			if (isRoleMove)
			{
				transform.FindChild("guide/guideRole").GetComponent<Transform>().localPosition = new Vector3(650f, -305f, -300f);
			}
			transform.FindChild("guide/guideBg").localScale = Vector2.zero;
			transform.FindChild("guide/Button").gameObject.SetActive(false);
			transform.FindChild("guide/guideRole").GetComponent<Transform>().DOLocalMoveX(500f, 0.8f);
			yield return new WaitForSeconds(0.8f);
			transform.FindChild("guide/guideBg").DOScale(new Vector3(-1f, 1f, 1f), 0.5f);
			yield return new WaitForSeconds(0.6f);
			bool inColorSpan = false;
			bool inTag = false;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (char ch in typer)
			{
				// Text from '<' to '>' is a rich-text tag and is copied at once without a pause.
				// Each tag flips inColorSpan, so an opening tag turns it on and the closing tag
				// turns it off.
				if (ch.Equals('<') || inTag)
				{
					inTag = true;
					if (!inTag)
					{
						continue;
					}
					if (!ch.Equals('>'))
					{
						builder.Append(ch);
						continue;
					}
					builder.Append(ch);
					inTag = false;
					inColorSpan = !inColorSpan;
				}
				else
				{
					builder.Append(ch);
					if (inColorSpan)
					{
						// Example: for ab<color=red>cd</color>, after c is typed the label holds
						// ab<color=red>c</color>, so a half-typed coloured span still renders.
						Des.text = builder + "</color>";
					}
					else
					{
						Des.text = builder.ToString();
					}
					yield return new WaitForSeconds(0.05f);
				}
			}
			// With toMainMenu the button stays hidden, and the notice can only be left through the
			// key actions.
			if (!toMainMenu)
			{
				transform.FindChild("guide/Button").gameObject.SetActive(true);
			}
			UIControl.CanResponseKeyControlUITV = true;
		}
	}
}
