/*
 * Runs a stage-based battle loop from one scene singleton. Awake reads a comma-separated config
 * resource into flags and builds the result-board rows. Start loads the save and either resumes a
 * stage or opens the rest scene. LoadLevel and LoadSpecialLevel pick the next FloorInfo into
 * nextfloor and ask LoadingPanel to load its scene. LoadSceneOver then spawns monsters, villagers
 * and boxes from nextfloor, using the resume index kept in PlayerPrefs. Clearing a stage goes
 * ClearLevel, GotoSmallTop, GotoWinPanel and then GotoNextLevel, while BattleEnd, LoadRest and
 * Relive handle defeat through savedata.deadtime, which must be empty for a stage to load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using GSDKUnityLib;

namespace minifight
{
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// When set, LoadLevel never hands the guide callbacks to LoadingPanel, so the floor 2 to 5
	/// tutorials are skipped.
	/// </summary>
	[Header("是否跳过引导")]
	public bool NoGuide;
	/// <summary>
	/// When set, GotoSmallTop schedules GotoWinPanel one second after the board opens, and
	/// GotoWinPanel cancels any such pending Invoke so it cannot fire twice.
	/// </summary>
	[Header("测试功能，全自动（除了释放物品道具）")]
	public bool auto;
	[Header("测试功能，清档")]
	public bool qingdang = true;
	[Header("测试功能，加速倍数")]
	public int SpeedUp = 20;
	/// <summary>
	/// Read from the config key itempay in Awake. It selects the payment init path, whether
	/// GuideIndex comes from PlayerPrefs, whether saved item slots are restored, mystery boxes, how
	/// pets are shown, and which villagers can appear.
	/// </summary>
	public bool itempay;
	/// <summary>
	/// Read from the config key monthtotal in Awake.
	/// </summary>
	public bool monthtotal;
	/// <summary>
	/// Follower pet whose child model and Animator are replaced by ChangePet; the Animator is
	/// checked for null before it is destroyed.
	/// </summary>
	public Pet pet;
	/// <summary>
	/// Pet shown in the rest scene. ShowPet looks it up lazily by the object name relivePetFather,
	/// so it stays null until the rest scene has been shown once.
	/// </summary>
	public Pet relivePet;
	/// <summary>
	/// Assigned in Awake; GetInstance returns null to any caller that runs before that.
	/// </summary>
	private static GameManager _instance;
	/// <summary>
	/// KillAllMonster calls die on every live entry and then clears the list, and MonsterKill
	/// removes single entries. Nothing in this class adds to it.
	/// </summary>
	public List<Monster>monsterlist = new List<Monster>();
	/// <summary>
	/// Talk markers and dropped pickups. KillAllMonster credits each by tag and destroys it before
	/// the next stage spawns.
	/// </summary>
	public List<GameObject>itemlist = new List<GameObject>();
	/// <summary>
	/// Filled in Start from Player1, Player2 and Player3, so index i always holds hero id i + 1.
	/// Several methods index 0 to 2 directly and rely on all three being present.
	/// </summary>
	public List<Player>playerlist = new List<Player>();
	public SaveData savedata = new SaveData();
	public LocalData localdata = new LocalData();
	public LevelType levelType;
	public LevelHardType levelHardType;
	/// <summary>
	/// Slot index in a normal stage where a villager and talk marker take the place of a monster
	/// group; -1 means the stage has none.
	/// </summary>
	public int protectIndex;
	public Villager villager;
	public Villager villager2;
	public Villager villager3;
	/// <summary>
	/// Chosen in LoadSceneOver when a villager is placed in a normal stage.
	/// </summary>
	public NpcType npcType;
	/// <summary>
	/// Set by WaitClearLevel once a finished defence stage starts closing.
	/// </summary>
	public bool defenseOver;

	
	[Header("以上为单点内容")]
	[HideInInspector]
	public bool bossFight;
	/// <summary>
	/// Written by LoadLevel and LoadSpecialLevel, and read by LoadSceneOver and Update.
	/// </summary>
	public FloorInfo nextfloor;

	public bool canMove;
	public bool canBattle;
	/// <summary>
	/// Tutorial step. It stays -1 unless itempay loads it from mini_new_guide, and LoadLevel
	/// compares it with 3, 5, 7 and 9 on floors 2 to 5.
	/// </summary>
	public int GuideIndex = -1;
	GameObject smallTop;
	Slider processSlider;
	/// <summary>
	/// Number of monster slots in a normal stage.
	/// </summary>
	private int monstercount;
	/// <summary>
	/// First-wave slot count in a special stage. Slot monstercount1 holds the little boss, and the
	/// second wave follows it, so a special stage has monstercount1 + monstercount2 + 1 slots in
	/// all.
	/// </summary>
	private int monstercount1;
	private int monstercount2;

	/// <summary>
	/// UseItem enqueues one summed attack per bomb and Bomb dequeues one 0.5 s later. Each bomb
	/// therefore deals the damage measured when it was used, even when several are in flight.
	/// </summary>
	Queue<int> bombAttackQueue = new Queue<int>();

	/// <summary>
	/// One entry per child of the SmallTop grid, built in Awake and filled by GotoSmallTop.
	/// </summary>
	List<topinfoUI> topuilist1 = new List<topinfoUI> ();

	/// <summary>
	/// Lets GotoSmallTop open the result board only once per stage. LoadLevel and LoadSpecialLevel
	/// set it back to true.
	/// </summary>
	bool enterDoorOnce = true;

	/// <summary>
	/// Grows by a random 0.34 to 0.66 on each normal clear. LoadSceneOver places a villager once it
	/// reaches 1, so one appears on the second or third clear: two clears add 0.68 to 1.32, and
	/// three add at least 1.02.
	/// </summary>
	float specialIndex;
	public static GameManager GetInstance()
	{
		return _instance;
	}
	/// <summary>
	/// Parses the config text as key=value pairs split on commas, such as itempay=1,cyber=0. A
	/// value of 1 gives true and any other integer gives false. Pairs without '=' and unknown keys
	/// are ignored, and a non-integer value makes int.Parse throw.
	/// </summary>
	void Awake()
	{
		_instance = this;
		TextAsset obj = (TextAsset)Resources.Load("config");
		if(obj != null)
		{
			string[] datas = obj.text.Split(',');
			foreach(string data in datas)
			{
				string[] sec = data.Split('=');
				if(sec.Length > 1)
				{
					bool value = int.Parse(sec[1]) == 1 ? true : false;
					switch(sec[0])
					{
						case "itempay":
							itempay = value;
							break;
						case "monthtotal":
							monthtotal = value;
							break;
						case "cyber":
							ControlUITV.iscyber = value;
							break;
					}
				}
			}
		}
		// Local tables are loaded here, before Start, because Start and every stage load read
		// floor, monster and equipment info from localdata.
		localdata.Init("portaldata.db");
		// Only the itempay path initialises GSDK and restores the saved tutorial step; otherwise
		// GuideIndex stays -1 and no guide is triggered.
		if(itempay){
			GSDK.Instance.Initialize (null);
			GSDKpay.GetInstance ().Init ();
			GuideIndex=PlayerPrefs.GetInt("mini_new_guide",0);
		}
		else
		{
			GSDKpay.GetInstance ().Init ();
		}
		// The SmallTop result board starts hidden. Its button leads on to the win panel, and its
		// grid children become the ranking rows.
		smallTop = GameObject.Find("Canvas").transform.FindChild("SmallTop").gameObject;
		smallTop.GetComponentInChildren<Button>().onClick.AddListener(GotoWinPanel);
		Transform grid = smallTop.transform.FindChild ("grid");
		foreach(Transform trans in grid){
			topinfoUI ui = new topinfoUI ();
			ui.Init (trans);
			topuilist1.Add (ui);
		}
	}
	/// <summary>
	/// The save is loaded before the players are found, because RefreshPlayerState reads each
	/// hero's save to decide which of Player1 to Player3 are active.
	/// </summary>
	void Start()
	{
		villager = GameObject.Find("villager").GetComponent<Villager>();
		villager.gameObject.SetActive(false);
		villager2 = GameObject.Find("villager2").GetComponent<Villager>();
		villager2.gameObject.SetActive(false);
		villager3 = GameObject.Find("villager3").GetComponent<Villager>();
		villager3.gameObject.SetActive(false);
		processSlider = GameObject.Find("Canvas/battleui/Process/Slider").GetComponent<Slider>();
		savedata.LoadPlayer();
		for(int i = 0; i < 3; i++)
		{
			Player player = GameObject.Find("Player" + (i + 1)).GetComponent<Player>();
			playerlist.Add(player);
		}
		RefreshPlayerState();
		UIManager.GetInstance().InitSkillBtn();
		UIManager.GetInstance().RefreshPlayer();
		UIManager.GetInstance().RefreshPlayerSkill();
		AccountPanel.GetInstance().RefreshCoin();
		AccountPanel.GetInstance().RefreshGold();
		// mini_mod_level records the mode of an unfinished stage: -1 is normal, 1 escort, 2
		// defence, and any other value loads nothing. Special stages are resumed with relive false
		// so that Relive is not called.
		if(savedata.deadtime == string.Empty)
		{
			switch(PlayerPrefs.GetInt ("mini_mod_level",-1)){
			case -1:
				LoadLevel ();
				break;
			case 1:
				LoadSpecialLevel (LevelType.Protect, false);
				break;
			case 2:
				LoadSpecialLevel (LevelType.Defense,false);
				break;
			}
		}
		else
		{
			LoadRest();
		}
		// Without itempay, items held in the three saved slots are handed back at start. A stored
		// 0 means the slot is empty; EatItem saves each again in the first free slot.
		if (!itempay) {
			for(int i = 0; i < 3; i++)
			{
				ItemType itemType = (ItemType)Enum.ToObject(typeof(ItemType), PlayerPrefs.GetInt("mini_Item" + i, 0));
				if(itemType != ItemType.None)
				{
					PlayerPrefs.SetInt("mini_Item" + i, 0);
					savedata.EatItem(itemType);
				}
			}
		}
		// Gold held in mini_temp_gold is credited at start whenever it is above zero, and taken
		// out of it (isTask).
		if (PlayerPrefs.GetInt ("mini_temp_gold") > 0) {
			savedata.AddGold(PlayerPrefs.GetInt ("mini_temp_gold"),true,true,false);
		}
		// GetSpecialBox adds to these per-item counters. The loop ends only when EatItem(i) brings
		// the stored count back to zero.
		for(int i = 0;i<3;i++){
			while(PlayerPrefs.GetInt("tempItemNum"+i,0)>0){
				savedata.EatItem (i);
			}
		}
	}
	/// <summary>
	/// Hides the board and shows the win panel with the experience the stage earned, read from
	/// miniExp or miniExpSpecial. Every owned hero, meaning lv above 0, is reactivated, and a
	/// fallen one gets 1 hp and is parked at y = -100.
	/// </summary>
	void GotoWinPanel()
	{
		if (auto) {
			CancelInvoke ("GotoWinPanel");
		}
		UIControl.GetInstance().closeUI(smallTop);
		smallTop.transform.FindChild ("Exit/choose").gameObject.SetActive(false);
		smallTop.SetActive(false);
		WinPanel.GetInstance().Show(true);
		if (levelType == LevelType.Normal) {
			WinPanel.GetInstance ().Refresh (PlayerPrefs.GetInt ("miniExp"));
		} else {
			WinPanel.GetInstance ().Refresh (PlayerPrefs.GetInt ("miniExpSpecial"));
		}
		for(int i = 0; i < playerlist.Count; i++)
		{
			if(playerlist[i].attribute.lv > 0)
			{
				playerlist[i].PlayJump();
				playerlist[i].transform.localScale = Vector3.one;
				playerlist[i].gameObject.SetActive(true);
				if(playerlist[i].attribute.hp <= 0)
				{
					playerlist[i].attribute.hp = 1;
					playerlist[i].transform.position = new Vector3(0, -100, 0);
				}
			}
		}
		UIManager.GetInstance().RefreshPlayer();
		UIManager.GetInstance().RefreshPlayerSkill();
	}
	/// <summary>
	/// Used when a defence stage is reopened after its last slot is passed and no special box is
	/// pending. It closes the stage two seconds later.
	/// </summary>
	IEnumerator WaitClearLevel() {
		defenseOver = true;
		yield return new WaitForSeconds (2f);
		ClearLevel ();
	}
	public void ClearLevel()
	{
		UIManager.GetInstance().ClearWaiting(true);
		StartCoroutine(GotoSmallTop());
	}
	/// <summary>
	/// If the task panel is animating, it waits only one fixed step and does not loop. The board
	/// shows this stage's kills plus the stored total. The row whose id equals the returned rank is
	/// highlighted, and rows beyond the list keep their previous contents.
	/// </summary>
	IEnumerator GotoSmallTop(){
		if(TaskPanel.GetInstance().isAnimation){
			yield return new WaitForFixedUpdate ();
		}
		if (enterDoorOnce) {
			enterDoorOnce = false;
			AudioManager.Instance.StopBgMusic ();
			AudioManager.Instance.PlayEffectMusic ("win", 0f, 1f);
			List<TopInfo> mylist;
			int playerrank;
			if (levelType == LevelType.Normal) {
				smallTop.transform.FindChild("Monster").GetComponent<Text> ().text = "本次击杀：" + PlayerPrefs.GetInt ("minikillonce", 0);
				smallTop.transform.FindChild("MonsterTotal").GetComponent<Text> ().text = "累计击杀：" + (PlayerPrefs.GetInt ("minikillonce", 0) + PlayerPrefs.GetInt ("minikill", 0));
				mylist = TopPanel.GetInstance().getMyRankList2 (PlayerPrefs.GetString("mininame"), PlayerPrefs.GetInt ("minikillonce", 0) + PlayerPrefs.GetInt ("minikill", 0));
				playerrank = TopPanel.GetInstance().GetMyRank2 (PlayerPrefs.GetInt ("minikillonce", 0) + PlayerPrefs.GetInt ("minikill", 0));
			} else {
				smallTop.transform.FindChild("Monster").GetComponent<Text> ().text = "本次击杀：" + PlayerPrefs.GetInt ("specialkillonce", 0);
				smallTop.transform.FindChild("MonsterTotal").GetComponent<Text> ().text = "累计击杀：" + (PlayerPrefs.GetInt ("specialkillonce", 0) + PlayerPrefs.GetInt ("minikill", 0));
				mylist = TopPanel.GetInstance().getMyRankList2 (PlayerPrefs.GetString("mininame"), PlayerPrefs.GetInt ("specialkillonce", 0)+ PlayerPrefs.GetInt ("minikill", 0));
				playerrank = TopPanel.GetInstance().GetMyRank2 (PlayerPrefs.GetInt ("specialkillonce", 0) + PlayerPrefs.GetInt ("minikill", 0));
			}
			UIControl.GetInstance().addUI(smallTop);
			smallTop.transform.FindChild ("Exit/choose").gameObject.SetActive(true);
			for (int i = 0; i < topuilist1.Count; i++) {
				if (i < mylist.Count) {
					topuilist1 [i].Refresh (mylist [i].id, mylist [i].name, mylist [i].score, mylist [i].id == playerrank, true);
				}
			}
			smallTop.SetActive(true);
			if(auto){
				Invoke ("GotoWinPanel", 1f);
			}
		}
	}
	public void GotoNextLevel()
	{
		StartCoroutine (waitNextLevel());
	}
	/// <summary>
	/// Waits one fixed step, then advances the floor, saves the heroes and resets the per-stage
	/// PlayerPrefs. It always finishes by loading a normal stage, even after a special one.
	/// </summary>
	IEnumerator waitNextLevel(){
		yield return new WaitForFixedUpdate ();
		if (levelType == LevelType.Normal) {
			// The stage number is floor + 50 * floor50. maxfloor is updated before the increment,
			// so it records the stage just cleared.
			specialIndex += UnityEngine.Random.Range (0.34f, 0.66f);
			if (savedata.floor + 50*savedata.floor50 > savedata.maxfloor)
				savedata.maxfloor = savedata.floor +50*savedata.floor50;
			// Floor wraps from 100 to 51 while floor50 grows, so the stage number keeps rising by
			// one. For example, floor 100 with floor50 0 is stage 100, and the next floor is 51
			// with floor50 1, which is stage 101.
			if (savedata.floor == 100) {
				savedata.floor50 ++;
				savedata.floor = 51;
			} else {
				savedata.floor ++;
			}
		}
		for (int i = 0; i < playerlist.Count; i++)
		{
			savedata.UpdateHeroSave(playerlist[i].attribute);
		}
		if (levelType == LevelType.Normal) {
			PlayerPrefs.SetInt ("miniItem", 0);
			PlayerPrefs.SetInt ("mini_monsterStartIndex", 0);
			PlayerPrefs.SetInt ("miniExp", 0);
			// This stage's kills are folded into the running total minikill before the per-stage
			// counter is zeroed, which keeps GotoSmallTop's total correct next time.
			PlayerPrefs.SetInt ("minikill", PlayerPrefs.GetInt ("minikillonce",0)+PlayerPrefs.GetInt ("minikill", 0));
			PlayerPrefs.SetInt ("minikillonce", 0);
		} else {
			PlayerPrefs.SetInt ("minikill", PlayerPrefs.GetInt ("specialkillonce", 0) + PlayerPrefs.GetInt ("minikill", 0));
		}
		PlayerPrefs.SetInt ("mini_monsterStartIndexSpecial", 0);
		PlayerPrefs.SetInt ("miniExpSpecial", 0);
		PlayerPrefs.SetInt ("specialkillonce", 0);
		// A value of -1 makes the next LoadSpecialLevel draw a new special floor variant.
		PlayerPrefs.SetInt ("special_level_randomNum", -1);
		PlayerPrefs.SetInt ("taskRefresh", 1);
		PlayerPrefs.SetInt ("missionOn", 1);
		PlayerPrefs.Save();
		savedata.SavePlayer();
		LoadLevel();
	}
	/// <summary>
	/// Builds the stage just loaded from nextfloor and levelType. While the party is dead, it shows
	/// the revive screen instead. Saved start indices let an interrupted stage resume with only the
	/// slots not yet passed.
	/// </summary>
	public void LoadSceneOver()
	{
		villager.goInDoor = false;
		villager2.goInDoor = false;
		villager3.goInDoor = false;
		villager.StopAllCoroutines();
		villager2.StopAllCoroutines();
		villager3.StopAllCoroutines();
		if(savedata.deadtime == string.Empty)
		{
			// Used only when deadtime is empty; in the dead branch no stage content is built.
			FloorInfo floorinfo = nextfloor;
			switch(levelType)
			{
			case LevelType.Normal:
				// Stage number for the label, e.g. floor 51 with floor50 1 gives 101.
				LoadingFloor.GetInstance().LoadFloor("第 " + (savedata.floor + savedata.floor50*50) + " 关");
				GameObject.Find("Canvas/battleui/Level/LevelTextBg/LevelTextBgImage/LevelText").GetComponent<Text>().text = savedata.floor + savedata.floor50*50 + "关";
				// Spaces pad the label by digit count.
				if (savedata.floor + savedata.floor50 * 50 < 10) {
					GameObject.Find("Canvas/battleui/Level/LevelTextBg").GetComponent<Text> ().text =
						"   " + (savedata.floor + savedata.floor50 * 50) + "关   ";
				} else if (savedata.floor + savedata.floor50 * 50 >= 10 && savedata.floor + savedata.floor50 * 50 < 100) {
					GameObject.Find("Canvas/battleui/Level/LevelTextBg").GetComponent<Text> ().text =
						"  " + (savedata.floor + savedata.floor50 * 50) + "关  ";
				} else {
					GameObject.Find("Canvas/battleui/Level/LevelTextBg").GetComponent<Text> ().text =
						" " + (savedata.floor + savedata.floor50 * 50) + "关 ";
				}
				break;
			case LevelType.Protect:
				LoadingFloor.GetInstance().LoadFloor("护送小女孩");
				GameObject.Find("Canvas/battleui/Level/LevelTextBg/LevelTextBgImage/LevelText").GetComponent<Text>().text = "护送";
				break;
			case LevelType.Defense:
				LoadingFloor.GetInstance().LoadFloor("保护小男孩");
				GameObject.Find("Canvas/battleui/Level/LevelTextBg/LevelTextBgImage/LevelText").GetComponent<Text>().text = "防守";
				break;
			}
			GameObject.Find("Canvas/main/status").SetActive(true);
			GameObject.Find("Canvas/battleui/Level").SetActive(true);
			if (levelType == LevelType.Normal) {
				villager.gameObject.SetActive (false);
				villager2.gameObject.SetActive (false);
				villager3.gameObject.SetActive (false);
				if(floorinfo != null)
				{
					// protectIndex is drawn from 2 to 4, since the upper bound of the integer
					// Range is exclusive. That slot must fall inside [start, monstercount) for the
					// villager to appear.
					monstercount = floorinfo.GetMonsterCount();
					protectIndex = -1;
					if(specialIndex >= 1){
						specialIndex = 0;
						protectIndex = UnityEngine.Random.Range(2, 5);
					}
					// mini_monsterStartIndex is the first slot not yet passed, so the bar starts
					// at the resumed fraction, e.g. 4 of 10 slots gives 0.4.
					processSlider.value = (float)PlayerPrefs.GetInt("mini_monsterStartIndex", 0) / monstercount;
					List<int> itemIndex = new List<int>();
					if (!itempay) {
						// Items still owed are the floor's item count minus those already taken on
						// this stage, keyed by stage number. That many distinct slot indices are
						// drawn from the remaining range.
						int itemcount = floorinfo.GetItemcount () - PlayerPrefs.GetInt ("miniItem" + (savedata.floor + savedata.floor50 * 50), 0);
						while (itemIndex.Count < itemcount) {
							int index = UnityEngine.Random.Range (PlayerPrefs.GetInt ("mini_monsterStartIndex", 0), monstercount);
							bool alreadyPicked = false;
							for (int i = 0; i < itemIndex.Count; i++) {
								if (itemIndex [i] == index) {
									alreadyPicked = true;
									break;
								}
							}
							if (!alreadyPicked) {
								itemIndex.Add (index);
							}
						}
					}
					for(int i = PlayerPrefs.GetInt("mini_monsterStartIndex", 0); i < monstercount; i++)
					{
						if(protectIndex == i){
							GameObject obj = Instantiate(Resources.Load("mini/talk")) as GameObject;
							itemlist.Add(obj);
							obj.tag = "specialTalk";
							// Until npcType_first is set (LoadSpecialLevel sets it), the villager
							// is always one that starts an escort or defence stage (without itempay,
							// which has no defence mode, the escort). After that, villager3 appears
							// half the time.
							if (UnityEngine.Random.Range (0, 100) % 2 == 0 || PlayerPrefs.GetInt ("npcType_first", 0) == 0) {
								// Without itempay this branch always gives the escort villager;
								// with itempay it is the escort or defence villager with equal
								// odds.
								if (!itempay || UnityEngine.Random.Range (0, 100) % 2 == 0) {
									villager.gameObject.SetActive (true);
									npcType = NpcType.Protect;
								} else {
									villager2.gameObject.SetActive (true);
									npcType = NpcType.Defense;
								}
							} else {
								villager3.gameObject.SetActive (true);
								// Wake is possible only when AwakePanel.RefreshRandom(false) is
								// true, and then only on an even roll; otherwise the villager
								// offers a chest.
								if (AwakePanel.GetInstance ().RefreshRandom (false) && UnityEngine.Random.Range (0, 99) % 2 ==0) {
									npcType = NpcType.Wake;
								} else {
									npcType = NpcType.Chest;
								}
							}
							if (villager.gameObject.activeSelf) {
								// Slot i sits at x = (i + 1) * 82 / monstercount, so with 10
								// slots, slot 0 is at 8.2 and slot 9 at 82. The talk marker is one
								// unit in front of the villager.
								villager.transform.position = new Vector3 ((i + 1) * (82f / monstercount), 0, 2f);
								villager.transform.rotation = Quaternion.Euler (0, -130, 0);
								villager.WaveHand ();
								obj.transform.position = villager.transform.position - new Vector3 (1, 0, 0);
							}
							if (villager2.gameObject.activeSelf) {
								villager2.transform.position = new Vector3 ((i + 1) * (82f / monstercount), 0, 2f);
								villager2.transform.rotation = Quaternion.Euler (0, -130, 0);
								villager2.WaveHand ();
								obj.transform.position = villager2.transform.position - new Vector3 (1, 0, 0);
							}
							if (villager3.gameObject.activeSelf) {
								villager3.transform.position = new Vector3 ((i + 1) * (82f / monstercount), 0, 2f);
								villager3.transform.rotation = Quaternion.Euler (0, -130, 0);
								villager3.WaveHand ();
								obj.transform.position = villager3.transform.position - new Vector3 (1, 0, 0);
							}
						}else {
							bool itemFlag = false;
							if (!itempay) {
								itemFlag = itemIndex.Contains (i);
							}
							// Each slot spawns a leader with a random monster from the floor and
							// possibly extra followers. Followers share the leader's item flag and
							// are tracked in the leader's smalllist.
							MonsterInfo monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
							GameObject mprefab = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
							GameObject obj = GameObject.Instantiate(mprefab);
							obj.transform.position = new Vector3((i + 1) * (82f / monstercount), 0f, 0f);
							obj.transform.rotation = Quaternion.Euler(0, -84, 0);
							Monster monster = obj.GetComponent<Monster>();
							monster.itemFlag = itemFlag;
							monster.attribute.id = monsterinfo.id;
							int smallCount = 0;
							// The number of extras depends on owned heroes: 1 hero gives 0 or 1, 2
							// heroes give 0 to 2, 3 heroes give 1 or 2, and any other count gives
							// none.
							switch (savedata.getHeroCount()) {
							case 1:
								smallCount = UnityEngine.Random.Range (0, 2);
								break;
							case 2:
								smallCount = UnityEngine.Random.Range (0, 3);
								break;
							case 3:
								smallCount = UnityEngine.Random.Range (1, 3);
								break;
							}
							for (int k = 0; k < smallCount; k++) {
								monsterinfo = localdata.GetMonsterInfo (floorinfo.RandMonster ());
								GameObject mprefab2 = Resources.Load ("mini/monster/" + monsterinfo.usePrefab) as GameObject;
								GameObject obj2 = GameObject.Instantiate (mprefab2);
								// Extra k is placed k + 1 units right of the leader and 0.3 * (k +
								// 1) nearer on z, so followers fan out in a line.
								obj2.transform.position = obj.transform.position + Vector3.right * (k + 1) + Vector3.forward * (k + 1) * -0.3f;
								obj2.transform.rotation = Quaternion.Euler (0, -84, 0);
								Monster monster2 = obj2.GetComponent<Monster> ();
								monster2.itemFlag = itemFlag;
								monster.smalllist.Add (monster2);
								monster2.attribute.id = monsterinfo.id;
							}
							monster.Init(savedata.floor + savedata.floor50*50, 1, true);
						}
					}
					// A boss is placed on floor 1 and on every floor divisible by 5, unless
					// mini_Boss plus the stage number is set.
					if (savedata.floor % 5 == 0 || savedata.floor == 1) {
						if(PlayerPrefs.GetInt("mini_Boss" + (savedata.floor + savedata.floor50 * 50), 0) == 0)
						{
							GameObject mprefab = Resources.Load("mini/monster/" + floorinfo.boss) as GameObject;
							GameObject obj = GameObject.Instantiate(mprefab);
							obj.transform.position = new Vector3(92f, 0f, 0f);
							obj.transform.rotation = Quaternion.Euler(0, -84, 0);
							Monster monster = obj.GetComponent<Monster>();
							monster.attribute.id = floorinfo.boss;
							monster.Init(savedata.floor + savedata.floor50*50, 1, false);
							// Dialogue is keyed by the floor within a block of 50, with 0 mapped
							// to 50: floor 100 asks for 50 and floor 55 for 5.
							if(localdata.hasDialogue(savedata.floor % 50 == 0 ? 50 : savedata.floor % 50))
							{
								GameObject talkMarker = Instantiate(Resources.Load("mini/talk")) as GameObject;
								talkMarker.transform.position = new Vector3(88f, 0f, 0f);
								itemlist.Add(talkMarker);
							}
							GameObject.Find("Canvas/battleui/skill/boss").SetActive(true);
							GameObject.Find("Canvas/battleui/skill/noBoss").SetActive(false);
						}
						else
						{
							GameObject.Find("Canvas/battleui/skill/noBoss").SetActive(true);
							GameObject.Find("Canvas/battleui/skill/boss").SetActive(false);
						}
					}
					else
					{
						GameObject.Find("Canvas/battleui/skill/noBoss").SetActive(true);
						GameObject.Find("Canvas/battleui/skill/boss").SetActive(false);
					}
					//装备箱
					if (itempay && PlayerPrefs.GetInt ("mini_MysteryBox", 0) ==1) {
						// Only one box is placed per normal stage, with the mystery box taking
						// precedence over the chest and the chest over the special box. All three
						// sit at x = 92.
						GameObject boxprefab = Resources.Load("mini/box") as GameObject;
						GameObject obj2 = GameObject.Instantiate(boxprefab);
						obj2.transform.position = new Vector3(92f, 0f, 0f);
						obj2.transform.SetParent (transform.parent);
						obj2.transform.localPosition = obj2.transform.localPosition+new Vector3(1,0,0);
						obj2.transform.rotation = boxprefab.transform.rotation;
						obj2.name = "MysteryBox";
						obj2.tag = "MysteryBox";
					}
					else if (PlayerPrefs.GetInt ("mini_Chest", 0) == 1) {
						GameObject boxprefab = Resources.Load("mini/box") as GameObject;
						GameObject obj2 = GameObject.Instantiate(boxprefab);
						obj2.transform.position = new Vector3(92f, 0f, 0f);
						obj2.transform.SetParent (transform.parent);
						obj2.transform.rotation = boxprefab.transform.rotation;
					} else if(PlayerPrefs.GetInt ("mini_SpecialBox",0)>0){
						GameObject boxprefab = Resources.Load("mini/box") as GameObject;
						GameObject obj2 = GameObject.Instantiate(boxprefab);
						obj2.transform.position = new Vector3(92f, 0f, 0f);
						obj2.transform.SetParent (transform.parent);
						obj2.transform.localPosition = obj2.transform.localPosition+new Vector3(1,0,0);
						obj2.transform.rotation = boxprefab.transform.rotation;
						obj2.name = "SpecialBox";
						obj2.tag = "SpecialBox";
					}
				}
			} else if(floorinfo != null){
				// Difficulty follows floorinfo.level: 2 gives 1.4 and Normal, 3 gives 1.6 and
				// Hard, and any other level gives 1.2 and Easy. The multiplier is passed to every
				// monster's Init.
				float times = 1.2f;
				levelHardType = LevelHardType.Easy;
				switch(floorinfo.level){
				case 2:
					times = 1.4f;
					levelHardType = LevelHardType.Normal;
					break;
				case 3:
					times = 1.6f;
					levelHardType = LevelHardType.Hard;
					break;
				}
				monstercount1 = floorinfo.GetMonsterCount1 ();
				monstercount2 = floorinfo.GetMonsterCount2 ();
				float modlong = 82f;
				// Defence stages spread slots over 84 units instead of 82.
				if (levelType == LevelType.Defense) {
					modlong = 84f;
					// Progress beyond the boss slot means the stage was already finished. A
					// pending special box is dropped near the boy, otherwise the stage closes
					// after two seconds. The early return skips the pet, player and music setup
					// below.
					if (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) - 1 > monstercount1 + monstercount2) {
						if (PlayerPrefs.GetInt ("mini_SpecialBox",-1) != -1) {
							GameObject boxprefab = Resources.Load("mini/box") as GameObject;
							GameObject obj2 = GameObject.Instantiate(boxprefab,villager2.transform);
							obj2.transform.localPosition = Vector2.zero;
							obj2.transform.SetParent (transform.parent);
							obj2.transform.localPosition = obj2.transform.localPosition+new Vector3(8,0,0);
							obj2.transform.rotation = boxprefab.transform.rotation;
							obj2.name = "SpecialBox";
							obj2.tag = "SpecialBox";
							Debug.Log ("特殊关卡 " + levelType +" 难度 ： " + levelHardType);
						}else{
							StartCoroutine (WaitClearLevel ());
						}
						return;
					} else {
						villager2.transform.position = new Vector3 (6, 0, 0);
						villager2.transform.rotation = Quaternion.Euler (0, -270, 0);
						villager2.gameObject.SetActive (true);
						villager2.Still = false;
						if (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) < monstercount1 + monstercount2 + 2) {
							GameObject obj = Instantiate (Resources.Load ("mini/talk")) as GameObject;
							obj.transform.position = new Vector3 (11.8f, 0, 0);
							itemlist.Add (obj);
						}
					}
				} else {
					// The escort villager resumes where it was. With 4 + 5 monsters there are 10
					// slots, so progress 3 puts it at -3 + 3 * 84 / 10 = 22.2, and once past the
					// boss it stands at 81.
					if (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) > monstercount1 + monstercount2 + 1) {
						villager.transform.position = new Vector3 (81, 0, 0);
					} else {
						villager.transform.position = new Vector3 (-3, 0, 0) + PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) * new Vector3 (84f / (monstercount1 + monstercount2 + 1), 0, 0);
					}
					villager.transform.rotation = Quaternion.Euler (0, -270, 0);
					villager.gameObject.SetActive (true);
					villager.Still = false;
					if (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) < monstercount1 + monstercount2 + 2) {
						GameObject obj = Instantiate (Resources.Load ("mini/talk")) as GameObject;
						obj.transform.position = new Vector3 (88f, 0, 0);
						itemlist.Add (obj);
					}
				}
				// The denominator counts every slot including the little boss, so progress 5 of 10
				// slots gives 0.5.
				processSlider.value = (float)PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) / (monstercount1 + monstercount2 + 1);
				// First wave, from the resumed index up to monstercount1 - 1. Each slot gets a
				// leader and two followers 1.5 units ahead at z = -1 and z = +1.
				for(int i = PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0); i < monstercount1; i++)
				{
					MonsterInfo monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
					GameObject mprefab = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					GameObject obj = GameObject.Instantiate(mprefab);
					// In defence the whole line shifts by progress * 84 / slots - 15. With 10
					// slots and progress 0, slot 0 moves from 8.4 to 23.4, and with progress 2 it
					// sits at 6.6.
					obj.transform.position = new Vector3((i + 1) * (modlong / (monstercount1 + monstercount2 + 1)), 0f, 0f) - ((levelType == LevelType.Defense ? (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) * new Vector3 (84f / (monstercount1 + monstercount2 + 1), 0, 0) - new Vector3 (15, 0, 0)):Vector3.zero));
					obj.transform.rotation = Quaternion.Euler(0, -84, 0);
					Monster monster = obj.GetComponent<Monster>();
					monster.attribute.id = monsterinfo.id;
					monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
					GameObject mprefab2 = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					GameObject obj2 = GameObject.Instantiate(mprefab2);
					obj2.transform.position = obj.transform.position + new Vector3(1.5f, 0, -1);
					obj2.transform.rotation = Quaternion.Euler(0, -84, 0);
					Monster monster2 = obj2.GetComponent<Monster>();
					monster.smalllist.Add(monster2);
					monster2.attribute.id = monsterinfo.id;
					monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
					mprefab2 = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					obj2 = GameObject.Instantiate(mprefab2);
					obj2.transform.position = obj.transform.position + new Vector3(1.5f, 0, 1);
					obj2.transform.rotation = Quaternion.Euler(0, -84, 0);
					monster2 = obj2.GetComponent<Monster>();
					monster.smalllist.Add(monster2);
					monster2.attribute.id = monsterinfo.id;
					monster.Init(savedata.floor + savedata.floor50*50, times, true);
				}
				// The second wave starts at the later of the resumed index and monstercount1 + 1,
				// skipping the little boss slot, and runs to the last slot.
				for(int i = PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) > monstercount1 + 1 ? PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) : monstercount1 + 1; i < monstercount1 + monstercount2 + 1; i++) {
					MonsterInfo monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
					GameObject mprefab = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					GameObject obj = GameObject.Instantiate(mprefab);
					obj.transform.position = new Vector3((i + 1) * (modlong / (monstercount1 + monstercount2 + 1)), 0f, 0f) - ((levelType == LevelType.Defense ? (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) * new Vector3 (84f / (monstercount1 + monstercount2 + 1), 0, 0) - new Vector3 (15, 0, 0)):Vector3.zero));
					obj.transform.rotation = Quaternion.Euler(0, -84, 0);
					Monster monster = obj.GetComponent<Monster>();
					monster.attribute.id = monsterinfo.id;
					monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
					GameObject mprefab2 = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					GameObject obj2 = GameObject.Instantiate(mprefab2);
					obj2.transform.position = obj.transform.position + new Vector3(1.5f, 0, -1);
					obj2.transform.rotation = Quaternion.Euler(0, -84, 0);
					Monster monster2 = obj2.GetComponent<Monster>();
					monster.smalllist.Add(monster2);
					monster2.attribute.id = monsterinfo.id;
					monsterinfo = localdata.GetMonsterInfo(floorinfo.RandMonster());
					mprefab2 = Resources.Load("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					obj2 = GameObject.Instantiate(mprefab2);
					obj2.transform.position = obj.transform.position + new Vector3(1.5f, 0, 1);
					obj2.transform.rotation = Quaternion.Euler(0, -84, 0);
					monster2 = obj2.GetComponent<Monster>();
					monster.smalllist.Add(monster2);
					monster2.attribute.id = monsterinfo.id;
					monster.Init(savedata.floor + savedata.floor50*50, times, true);
				}
				// The little boss occupies slot monstercount1 and is spawned only while progress
				// has not passed it.
				if (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) < monstercount1 + 1) {
					GameObject mprefab = Resources.Load ("mini/monster/" + floorinfo.GetBossPrefabId(false)) as GameObject;
					GameObject obj = GameObject.Instantiate (mprefab);
					obj.transform.position = new Vector3 ((monstercount1 + 1) * (modlong / (monstercount1 + monstercount2 + 1)), 0f, 0f) - ((levelType == LevelType.Defense ? (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) * new Vector3 (84f / (monstercount1 + monstercount2 + 1), 0, 0) - new Vector3 (15, 0, 0)):Vector3.zero));
					obj.transform.rotation = Quaternion.Euler (0, -84, 0);
					Monster monster = obj.GetComponent<Monster> ();
					monster.attribute.id = floorinfo.littleBoss;
					MonsterInfo monsterinfo = localdata.GetMonsterInfo (floorinfo.RandMonster ());
					GameObject mprefab2 = Resources.Load ("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					GameObject obj2 = GameObject.Instantiate (mprefab2);
					obj2.transform.position = monster.transform.position + new Vector3 (1.5f, 0, -1);
					obj2.transform.rotation = Quaternion.Euler (0, -84, 0);
					Monster monster2 = obj2.GetComponent<Monster> ();
					monster.smalllist.Add (monster2);
					monster2.attribute.id = monsterinfo.id;
					monsterinfo = localdata.GetMonsterInfo (floorinfo.RandMonster ());
					mprefab2 = Resources.Load ("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					obj2 = GameObject.Instantiate (mprefab2);
					obj2.transform.position = monster.transform.position + new Vector3 (1.5f, 0, 1);
					obj2.transform.rotation = Quaternion.Euler (0, -84, 0);
					monster2 = obj2.GetComponent<Monster> ();
					monster.smalllist.Add (monster2);
					monster2.attribute.id = monsterinfo.id;
					monster.Init (savedata.floor + savedata.floor50 * 50, times, true);
				}

				// The final boss comes after all slots. In escort it is fixed at x = 92, and in
				// defence it is at 96 with the same shift as the other slots.
				if (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) < monstercount1 + monstercount2 + 2) {
					GameObject mprefab = Resources.Load ("mini/monster/" + floorinfo.GetBossPrefabId(true)) as GameObject;
					GameObject obj = GameObject.Instantiate (mprefab);
					if (levelType == LevelType.Defense) {
						obj.transform.position = new Vector3 (96f, 0f, 0f) - (PlayerPrefs.GetInt ("mini_monsterStartIndexSpecial", 0) * new Vector3 (84f / (monstercount1 + monstercount2 + 1), 0, 0) - new Vector3 (15, 0, 0));

					} else {
						obj.transform.position = new Vector3 (92f, 0f, 0f);
					}
					obj.transform.rotation = Quaternion.Euler (0, -84, 0);
					Monster monster = obj.GetComponent<Monster> ();
					monster.attribute.id = floorinfo.boss;
					MonsterInfo monsterinfo = localdata.GetMonsterInfo (floorinfo.RandMonster ());
					GameObject mprefab2 = Resources.Load ("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					GameObject obj2 = GameObject.Instantiate (mprefab2);
					obj2.transform.position = monster.transform.position + new Vector3 (1.5f, 0, -1);
					obj2.transform.rotation = Quaternion.Euler (0, -84, 0);
					Monster monster2 = obj2.GetComponent<Monster> ();
					monster.smalllist.Add (monster2);
					monster2.attribute.id = monsterinfo.id;
					monsterinfo = localdata.GetMonsterInfo (floorinfo.RandMonster ());
					mprefab2 = Resources.Load ("mini/monster/" + monsterinfo.usePrefab) as GameObject;
					obj2 = GameObject.Instantiate (mprefab2);
					obj2.transform.position = monster.transform.position + new Vector3 (1.5f, 0, 1);
					obj2.transform.rotation = Quaternion.Euler (0, -84, 0);
					monster2 = obj2.GetComponent<Monster> ();
					monster.smalllist.Add (monster2);
					monster2.attribute.id = monsterinfo.id;
					monster.Init (savedata.floor + savedata.floor50 * 50, times, false);
				}
					// In special stages the boss skill button is always shown.
					GameObject.Find ("Canvas/battleui/skill/boss").SetActive (true);
					GameObject.Find ("Canvas/battleui/skill/noBoss").SetActive (false);
				//特殊宝箱
				if (PlayerPrefs.GetInt ("mini_SpecialBox",-1) != -1) {
					GameObject boxprefab = Resources.Load("mini/box") as GameObject;
					GameObject obj2 = GameObject.Instantiate(boxprefab,villager2.transform);
					obj2.transform.localPosition = Vector2.zero;
					obj2.transform.SetParent (transform.parent);
					obj2.transform.position = new Vector3(92f, 0f, 0f);
					obj2.transform.rotation = boxprefab.transform.rotation;
					obj2.name = "SpecialBox";
					obj2.tag = "SpecialBox";
					Debug.Log ("特殊关卡 " + levelType +" 难度 ： " + levelHardType);
				}
			}
			// Players and pet are placed from the slot count of the current mode, matching the
			// spacing used above.
			if(levelType == LevelType.Normal)
			{
				pet.ResetPosition(monstercount, levelType);
				for(int i = 0;i<playerlist.Count;i++){
					playerlist[i].ResetPosition(monstercount, levelType,false);
				}
			}
			else
			{
				pet.ResetPosition(monstercount1 + monstercount2 + 1, levelType);
				for(int i = 0;i<playerlist.Count;i++){
					playerlist[i].ResetPosition(monstercount1 + monstercount2 + 1, levelType,false);
				}
			}
			// With itempay the pet model is rebuilt from the saved index on every stage load.
			if(itempay)
			{
				pet.gameObject.SetActive(true);
				if(PlayerPrefs.GetInt("mini_pet", -1) != -1)
				{
					ChangePet(PlayerPrefs.GetInt("mini_pet", -1));
				}
			}
			PlayerCamera.GetInstance().RefreshTarget();
			if(PlayerPrefs.GetInt("mini_pet", -1) != -1)
			{
				pet.gameObject.SetActive(true);
				pet.animator.SetBool("Upset", false);
				pet.animator.SetBool("Run", false);
			}
			else
			{
				// With no pet chosen only the shadow is hidden.
				pet.transform.FindChild("Shadow").gameObject.SetActive(false);
			}
			for(int i = 0;i<playerlist.Count;i++){
				playerlist [i].Reset ();
			}
			AudioManager.Instance.PlayBgMusic("bgm1", 1f);
		}
		else
		{
			// Dead branch: the party waits in the rest scene with the revive panel. A mystery box
			// earned by a lost battle under itempay is consumed here and shown at once.
			UIManager.GetInstance().ClearWaiting(true);
			UIManager.GetInstance().battleUI.SetActive(false);
			RelivePanel.GetInstance().Show(true);
			if (itempay && PlayerPrefs.GetInt ("mini_MysteryBox", 0) == 1) {
				PlayerPrefs.SetInt ("mini_MysteryBox", 0);
				PlayerPrefs.Save ();
				MysteryBoxPanel.GetInstance ().needMoveTrueOnClose = false;
				MysteryBoxPanel.GetInstance ().Show (true);
			}
			canMove = false;
			// Fixed rest-scene arrangement of the three heroes around x = 6; it indexes all three
			// players whether or not they are owned.
			playerlist[2].transform.position = new Vector3(4, 0, 0);
			playerlist[2].transform.rotation = Quaternion.Euler(0, 112, 0);
			playerlist[1].transform.position = new Vector3(8, 0, 0);
			playerlist[1].transform.rotation = Quaternion.Euler(0, -112, 0);
			playerlist[0].transform.position = new Vector3(6, 0, 2.5f);
			playerlist[0].transform.rotation = Quaternion.Euler(0, 180, 0);
			AudioManager.Instance.PlayBgMusic("bgmNight", 1f);
		}
	}
	/// <summary>
	/// Walks both lists backwards and checks each Unity object before use, so entries already
	/// destroyed are skipped. Pickups still lying on the field are credited: Coin gives 1 coin, and
	/// bomb, freeze and protect items are stored through EatItem. DestroyImmediate removes them
	/// before the next stage is built.
	/// </summary>
	void KillAllMonster()
	{
		for(int i = monsterlist.Count - 1; i >= 0; i--)
		{
			if(monsterlist[i])
			{
				monsterlist[i].die(true);
			}
		}
		monsterlist.Clear();
		for(int i = itemlist.Count - 1; i >= 0; i--)
		{
			if(itemlist[i])
			{
				switch(itemlist[i].tag)
				{
				case "Coin":
					savedata.AddCoin(1, true);
					break;
				case "Bomb":
					savedata.EatItem(ItemType.Bomb);
					break;
				case "FreezeBomb":
					savedata.EatItem(ItemType.FreezeBomb);
					break;
				case "Protect":
					savedata.EatItem(ItemType.Protect);
					break;
				}
				DestroyImmediate(itemlist[i]);
			}
		}
		itemlist.Clear();
	}
	/// <summary>
	/// Clears the field, hides all villagers and loads the rest scene, with ShowPet as the load
	/// callback. Every hero shows its recovery state.
	/// </summary>
	void LoadRest()
	{
		KillAllMonster();
		villager.gameObject.SetActive(false);
		villager2.gameObject.SetActive(false);
		villager3.gameObject.SetActive (false);
		LoadingPanel.GetInstance().LoadScene(10, ShowPet);
		PlayerCamera.GetInstance().LoadScene(2);
		PlayerCamera.GetInstance().StartRest(true);
		for(int i = 0; i < playerlist.Count; i++)
			{
			playerlist [i].showRecover (true);
		}
	}
	/// <summary>
	/// Allows TV key control again and sets up the rest-scene pet. Under itempay with a pet chosen,
	/// its model is replaced. Pet 1 sits 0.8 units higher than the others, and the Upset animation
	/// flag is set.
	/// </summary>
	void ShowPet()
	{
		UIControl.CanResponseKeyControlUITV = true;
		if(relivePet == null)
		{
			relivePet = GameObject.Find("relivePetFather").GetComponent<Pet>();
			relivePet.transform.FindChild("Shadow").gameObject.SetActive(false);
		}
		if(itempay) {
			if(PlayerPrefs.GetInt("mini_pet", -1) != -1) {
				relivePet.gameObject.SetActive(true);
				if(relivePet.animator != null) {
					Destroy(relivePet.animator.gameObject);
				}
				GameObject petobj = Instantiate(Resources.Load<GameObject>("mini/pet/pet" + PlayerPrefs.GetInt("mini_pet", -1)), relivePet.transform);
				if(PlayerPrefs.GetInt("mini_pet", -1) == 1) {
					petobj.transform.localPosition = new Vector3(0, 0.8f, 0);
				}
				else
				{
					petobj.transform.localPosition = Vector3.zero;
				}
				petobj.transform.localScale = Vector3.one;
				petobj.transform.localRotation = new Quaternion (0, 0, 0, 0);
				relivePet.animator = petobj.GetComponent<Animator>();
				relivePet.animator.SetBool("Upset", true);
			}
		} else {
			relivePet.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Starts a special stage. By default it revives first, and Start passes relive false.
	/// mini_mod_level is saved so that an interrupted special stage is reloaded by Start.
	/// </summary>
	public void LoadSpecialLevel(LevelType levelType, bool relive = true){
		if (relive) {
			Relive (false);
		}
		switch (levelType) {
		case LevelType.Protect:
			PlayerPrefs.SetInt ("mini_mod_level", 1);
			break;
		case LevelType.Defense:
			PlayerPrefs.SetInt ("mini_mod_level", 2);
			break;
		}
		UIManager.GetInstance().ClearCD();
		enterDoorOnce = true;
		UIManager.GetInstance().ResetControl ();
		GameObject.Find ("BossBg").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (682, 218);
		KillAllMonster();
		// The variant is drawn once from 5 to 9 and kept until waitNextLevel resets it to -1, so
		// reloading the same special stage uses the same floor.
		if (PlayerPrefs.GetInt ("special_level_randomNum", -1) == -1) {
			PlayerPrefs.SetInt ("special_level_randomNum", UnityEngine.Random.Range (5, 10));
		}
		// From now on LoadSceneOver may offer villager3 instead of always an escort or defence
		// villager.
		PlayerPrefs.SetInt ("npcType_first", 1);
		PlayerPrefs.Save();
		nextfloor = localdata.GetSpecialFloorInfo(savedata.floor, PlayerPrefs.GetInt("special_level_randomNum"));
		LoadingPanel.GetInstance().LoadScene(nextfloor.scene, null);
		PlayerCamera.GetInstance().LoadScene(nextfloor.scene);
		UIManager.GetInstance().RefreshPlayerSkill();
		// levelType is assigned only after the load has been requested; LoadSceneOver reads it to
		// choose normal or special setup.
		this.levelType = levelType;
	}
	/// <summary>
	/// Prepares a normal stage: it raises difficulty, clears the special-mode state, clears the
	/// field, and loads the floor's scene with a guide or hero-offer callback where one applies.
	/// </summary>
	void LoadLevel()
	{
		// Above stage 10, the first visit to each stage adds 0.1 to level_hard, which starts from
		// 1 if unset. A per-stage flag stops repeat visits from adding more, so the first visit to
		// stage 11 gives 1.1.
		if (savedata.floor50 * 50 + savedata.floor > 10 && PlayerPrefs.GetInt ("level_hard_flag" + (savedata.floor50 * 50 + savedata.floor),0) == 0) {
			PlayerPrefs.SetFloat ("level_hard", 0.1f+PlayerPrefs.GetFloat("level_hard",1));
			PlayerPrefs.SetInt ("level_hard_flag" + (savedata.floor50 * 50 + savedata.floor),1);
		}
		PlayerPrefs.SetInt ("specialkillonce", 0);
		PlayerPrefs.SetInt ("mini_mod_level", -1);
		PlayerPrefs.Save();
		levelType = LevelType.Normal;
		UIManager.GetInstance().ClearCD();
		enterDoorOnce = true;
		UIManager.GetInstance().ResetControl ();
		GameObject.Find ("BossBg").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (682, 218);
		KillAllMonster();
		nextfloor = localdata.GetFloorInfo(savedata.floor);
		// Tutorial steps match a floor with an expected GuideIndex: floor 2 with 3, floor 3 with
		// 5, floor 4 with 7, and floor 5 with 9.
		if(savedata.floor == 2 && GuideIndex==3 && !NoGuide) {
			LoadingPanel.GetInstance().LoadScene(nextfloor.scene, NewGuideBuyHero0);
		}
		else if(savedata.floor == 3 && GuideIndex==5 && !NoGuide) {
			LoadingPanel.GetInstance().LoadScene(nextfloor.scene, WaitGuide);
		}
		else if(savedata.floor == 4 && GuideIndex==7 && !NoGuide) {
			LoadingPanel.GetInstance().LoadScene(nextfloor.scene, BuyAttributeGuide0);
		}
		else if(savedata.floor == 5 && GuideIndex==9 && !NoGuide) {
			LoadingPanel.GetInstance().LoadScene(nextfloor.scene, ByPetGuide0);
		}
		else if(itempay && savedata.floor > 5 &&  savedata.floor % 3 == 0)
		{
			if(PlayerPrefs.GetInt("push" + savedata.GetFloorUse(), 0) == 0)
			{
				LoadingPanel.GetInstance().LoadScene(nextfloor.scene, PushHero);
			}
			else
			{
				LoadingPanel.GetInstance().LoadScene(nextfloor.scene, null);
			}
		}else{
			LoadingPanel.GetInstance().LoadScene(nextfloor.scene, null);
		}
		PlayerCamera.GetInstance().LoadScene(nextfloor.scene);
		UIManager.GetInstance().RefreshPlayerSkill();
	}

	void ByPetGuide0()
	{
		StartCoroutine(ByPetGuide1());
	}
	/// <summary>
	/// After 3 s it pauses the run and records step 10; when the notice ends, ByPetGuide2 runs.
	/// </summary>
	IEnumerator ByPetGuide1()
	{
		yield return new WaitForSeconds(3);
		GuideIndex = 10;
		GuidePause();
		GuidePanel.GetInstance().ShowGuideNotice("请按<color=green>上键</color>，<color=green>下键</color>或者<color=green>返回键</color>打开菜单！", 8, false, ByPetGuide2, true, true, true, true);
	}
	/// <summary>
	/// Locks every menu button except index 3 and moves the selection onto it, so only that entry
	/// can be picked.
	/// </summary>
	void ByPetGuide2()
	{
		foreach(TVBtn btn in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
		{
			btn.canchoose = false;
		}
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[3].canchoose = true;
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().ChangeChooseBtn(UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[3]);
		GuidePanel.GetInstance().ShowGuideNotice("点击<color=green>宠物</color>进入下一步！", 7, false, null, false, true, true, true);
	}
	/// <summary>
	/// Stops movement and the Run animation on active living heroes and on the pet if one is owned.
	/// </summary>
	public void GuidePause()
	{
		canMove = false;
		for(int i = 0; i < playerlist.Count; i++)
		{
			if(playerlist[i].gameObject.activeSelf && playerlist[i].attribute.hp > 0)
			{
				playerlist[i].animator.SetBool("Run", false);
			}
		}
		if(PlayerPrefs.GetInt("mini_pet", -1) != -1) {
			pet.animator.SetBool("Run", false);
		}
	}
	/// <summary>
	/// In defence only movement is re-enabled, and the heroes' states and animations are left as
	/// they are.
	/// </summary>
	public void GuideUnPause()
	{
		canMove = true;
		if(levelType == LevelType.Defense)
		{
			return;
		}
		for(int i = 0; i < playerlist.Count; i++)
		{
			if(playerlist[i].gameObject.activeSelf && playerlist[i].attribute.hp > 0)
			{
				playerlist[i].ResetPlayerState();
				playerlist[i].animator.SetBool("Run", true);
			}
		}
		if(PlayerPrefs.GetInt("mini_pet", -1) != -1) {
			pet.animator.SetBool("Run", true);
		}
	}
	void BuyAttributeGuide0()
	{
		StartCoroutine(BuyAttributeGuide1());
	}
	/// <summary>
	/// Same pattern as the pet guide, but it records step 8 and leads to menu button 1.
	/// </summary>
	IEnumerator BuyAttributeGuide1()
	{
		yield return new WaitForSeconds(3);
		GuideIndex = 8;
		GuidePause();
		GuidePanel.GetInstance().ShowGuideNotice("请按<color=green>上键</color>，<color=green>下键</color>或者<color=green>返回键</color>打开菜单！", 8, false, BuyAttributeGuide2, true, true, true, true);
	}
	void BuyAttributeGuide2()
	{
		GuidePanel.GetInstance().ShowGuideNotice("点击<color=green>英雄</color>进入下一步！", 3, false, null, false, true, true, true);
		foreach(TVBtn btn in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
		{
			btn.canchoose = false;
		}
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[1].canchoose = true;
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().ChangeChooseBtn(UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[1]);
	}
	/// <summary>
	/// With exactly one hero the recruit guide runs. Otherwise the step is skipped to 5 and saved,
	/// and key control is handed back.
	/// </summary>
	void NewGuideBuyHero0()
	{
		if(savedata.getHeroCount() == 1) {
			StartCoroutine(NewGuideBuyHero1());
		}
		else
		{
			GuideIndex = 5;
			PlayerPrefs.SetInt("mini_new_guide", 5);
			PlayerPrefs.Save();
			UIControl.CanResponseKeyControlUITV = true;
		}
	}
	IEnumerator NewGuideBuyHero1()
	{
		yield return new WaitForSeconds(3);
		GuidePause();
		GuideIndex = 4;
		GuidePanel.GetInstance().ShowGuideNotice("请按<color=green>上键</color>，<color=green>下键</color>或者<color=green>返回键</color>打开菜单！", 8, false, NewGuideBuyHero2, true, true, true, true);
	}
	void NewGuideBuyHero2()
	{
		foreach(TVBtn btn in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
		{
			btn.canchoose = false;
		}
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[1].canchoose = true;
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().ChangeChooseBtn(UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[1]);
		GuidePanel.GetInstance().ShowGuideNotice("点击<color=green>英雄</color>进入下一步！", 3, false, null, false, true, true, true);
	}
	/// <summary>
	/// Final recruit step: all menu buttons are unlocked again, and NewGuideBuyOver runs when the
	/// notice ends.
	/// </summary>
	public void NewGuideBuyHero3()
	{
		foreach(TVBtn btn in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
		{
			btn.canchoose = true;
		}
		GuidePanel.GetInstance().ShowGuideNotice("点击按钮招募英雄,闯关事半功倍！",-1,false, NewGuideBuyOver, false, true, true, true);
	}
	/// <summary>
	/// Saves step 5 so the recruit guide is not repeated, then resumes the run and gives control
	/// back to the hero panel.
	/// </summary>
	void NewGuideBuyOver()
	{
		PlayerPrefs.SetInt("mini_new_guide", 5);
		PlayerPrefs.Save();
		GuideUnPause();
		HeroPanel.GetInstance().RecoverControl();
	}
	/// <summary>
	/// Runs the skill guide only if the first hero's third skill is still level 0. Otherwise it
	/// jumps to step 7 and saves it.
	/// </summary>
	void WaitGuide()
	{
		GuideIndex = 6;
		if(playerlist[0].attribute.skilllvlist[2] == 0) {
			StartCoroutine(GuideLearnSkill());
		}
		else
		{
			GuideIndex = 7;
			PlayerPrefs.SetInt("mini_new_guide", 7);
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// Offers hero 2 if it is not owned, otherwise hero 3 if not owned. The push key is set either
	/// way, so the offer is made at most once per floor key.
	/// </summary>
	void PushHero()
	{
		UIControl.CanResponseKeyControlUITV = true;
		if(playerlist[1].attribute.lv == 0)
		{
			UIManager.GetInstance().ShowHeroPush(2, true, true);
		}
		else if(playerlist[2].attribute.lv == 0)
		{
			UIManager.GetInstance().ShowHeroPush(3, true, true);
		}
		PlayerPrefs.SetInt("push" + savedata.GetFloorUse(), 1);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Pauses, shows a two-second hero speech on the account screen, returns to the battle UI, then
	/// prompts for the menu with GuideLearnSkill2 as the next step.
	/// </summary>
	IEnumerator GuideLearnSkill()
	{
		yield return new WaitForSeconds(3);
		GuidePause();
		if(PlayerPrefs.GetInt("mini_pet", -1) != -1) {
			pet.animator.SetBool("Run", false);
		}
		canMove = false;
		UIControl.GetInstance().changeUIImmediatly(GameObject.Find("account"));
		UIManager.GetInstance().playerTalk.SetActive(true);
		UIManager.GetInstance().playerTalk.GetComponent<RectTransform>().anchoredPosition = new Vector2(-28, 74);
		UIManager.GetInstance().playerTalk.GetComponentInChildren<Text>().text = "学习技能可以使我变得更加强大！";
		yield return new WaitForSeconds(2);
		UIManager.GetInstance().playerTalk.SetActive(false);
		UIControl.GetInstance().changeUIImmediatly(UIManager.GetInstance().battleUI);
		GuidePanel.GetInstance().ShowGuideNotice("<color=green>升级技能</color>可以使你的英雄更加强大！请按<color=green>上键</color>，<color=green>下键</color>或者<color=green>返回键</color>打开菜单！", 8, false, GuideLearnSkill2, true, false, true, true);
	}
	void GuideLearnSkill2()
	{
		GuidePanel.GetInstance().ShowGuideNotice("点击<color=green>英雄</color>进入下一步！", 3, false, null, false, true, true, true);
		foreach(TVBtn btn in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
		{
			btn.canchoose = false;
		}
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[1].canchoose = true;
		UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().ChangeChooseBtn(UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons[1]);
	}
	/// <summary>
	/// Activates each hero with a save and hides the rest. A hero that was inactive is placed 1.5
	/// units behind hero 1 on z -1 (hero 2) or z +1 (hero 3) before loading its data.
	/// </summary>
	public void RefreshPlayerState()
	{
		for(int i = 0; i < playerlist.Count; i++)
		{
			HeroSave herosave = savedata.GetHeroSave(i + 1);
			if(herosave != null)
			{
				if(!playerlist[i].gameObject.activeSelf)
				{
					playerlist[i].gameObject.SetActive(true);
					switch(i + 1)
					{
					case 2:
						playerlist[i].transform.position = new Vector3(playerlist[0].transform.position.x - 1.5f, 0, -1);
						break;
					case 3:
						playerlist[i].transform.position = new Vector3(playerlist[0].transform.position.x - 1.5f, 0, 1);
						break;
					}
				}
				playerlist[i].Load(i + 1);
			}
			else
			{
				playerlist[i].gameObject.SetActive(false);
			}
		}
		PlayerCamera.GetInstance().RefreshTarget();
	}
	/// <summary>
	/// id is a hero id from 1 to 3 and is used as id - 1 into playerlist. Heroes 2 and 3 are
	/// positioned only while the party is alive, behind the pet under itempay or behind hero 1
	/// otherwise. Hero 1 is never moved here.
	/// </summary>
	public void AddPlayer(int id)
	{
		if(savedata.deadtime == string.Empty) {
			if(itempay) {
				switch(id) {
				case 2:
					playerlist[id - 1].transform.position = new Vector3(pet.transform.position.x - 2.1f, 0, -1);
					break;
				case 3:
					playerlist[id - 1].transform.position = new Vector3(pet.transform.position.x - 2.1f, 0, 1);
					break;
				}
			}
			else
			{
				switch(id) {
				case 2:
					playerlist[id - 1].transform.position = new Vector3(playerlist[0].transform.position.x - 1.5f, 0, -1);
					break;
				case 3:
					playerlist[id - 1].transform.position = new Vector3(playerlist[0].transform.position.x - 1.5f, 0, 1);
					break;
				}
			}
		}
		playerlist[id - 1].gameObject.SetActive(true);
		playerlist[id - 1].Load(id);
		PlayerCamera.GetInstance().RefreshTarget();
	}
	/// <summary>
	/// The chest flag is cleared before anything else, so the chest is not placed again. Floor 1
	/// always gives equipment 1. A new piece is added, a known one is levelled, and the result
	/// panel opens when the box animation calls back.
	/// </summary>
	public void GetBox(Box box)
	{
		PlayerPrefs.SetInt ("mini_Chest", 0);
		PlayerPrefs.Save ();
		FloorInfo floorinfo = localdata.GetFloorInfo(savedata.floor);
		int equipindex = floorinfo.randEquip();
		if(savedata.floor == 1)
		{
			equipindex = 1;
		}
		Debug.Log(
			 "随机到装备：" + equipindex);
		EquipSave getequip = null;
		if(equipindex > 0 && localdata.GetEquipInfo(equipindex) != null)
		{
			if(savedata.GetEquipSave(equipindex) == null)
			{
				savedata.AddEquipSave(equipindex);
			} else
			{
				savedata.UpLvEquipSave(equipindex, 1);
			}
			for(int i = 0; i < playerlist.Count; i++)
			{
				if(playerlist[i].gameObject.activeSelf)
				{
					playerlist[i].RefreshAttribute();
				}
			}
			getequip = savedata.GetEquipSave(equipindex);
		}
		box.OpenBox(() => {
			if(getequip != null)
			{
				getOrUpEquip.GetInstance().needMoveTrueOnClose = true;
				getOrUpEquip.GetInstance().Refresh(getequip);
			}
		});
	}
	/// <summary>
	/// Clears the pending flag and opens the mystery box panel; the box object is destroyed only
	/// when one is passed.
	/// </summary>
	public void GetMysteryBox(Box box = null)
	{
		PlayerPrefs.SetInt ("mini_MysteryBox", 0);
		PlayerPrefs.Save ();
		MysteryBoxPanel.GetInstance ().needMoveTrueOnClose = true;
		MysteryBoxPanel.GetInstance ().Show (true);
		if (box != null) {
			Destroy (box.gameObject);
		}
	}
	/// <summary>
	/// Consumes the stored special box type, where -1 means none. Types 0 to 3 give equipment of
	/// quality type + 1. Types 4, 5 and 6 give 1, 2 or 3 different items, and any higher type gives
	/// one item.
	/// </summary>
	public void GetSpecialBox(Box box){
		Vector3 boxpos = new Vector3(box.transform.position.x, box.transform.position.y, 0f);
		// Defence drops are moved two units left of the box.
		if(GameManager.GetInstance().levelType == LevelType.Defense){
			boxpos = new Vector3(box.transform.position.x-2f, box.transform.position.y, 0f);
		}
		int type = PlayerPrefs.GetInt ("mini_SpecialBox",-1);
		if (type > -1) {
			PlayerPrefs.SetInt ("mini_SpecialBox",-1);
			PlayerPrefs.Save();
			EquipSave getequip = null;
			List<int> arr = new List<int> ();
			if(type <= 3)
			{
				//装备上箱子
				Debug.Log ("特殊宝箱 装备宝箱  " + type);
				int equipindex = randEquipByQuality(type + 1);
				if(equipindex > 0 && localdata.GetEquipInfo(equipindex) != null)
				{
					if(savedata.GetEquipSave(equipindex) == null)
					{
						savedata.AddEquipSave(equipindex);
					} else
					{
						savedata.UpLvEquipSave(equipindex, 1);
					}
					for(int i = 0; i < playerlist.Count; i++)
					{
						if(playerlist[i].gameObject.activeSelf)
						{
							playerlist[i].RefreshAttribute();
						}
					}
					getequip = savedata.GetEquipSave(equipindex);
				}

			}else{
				//道具箱子
				Debug.Log ("特殊宝箱 道具宝箱  " + type);

				int randboxtype = 1;
				switch (type) {
				case 4:
					randboxtype = 1;
					break;
				case 5:
					randboxtype = 2;
					break;
				case 6:
					randboxtype = 3;
					break;
				
				}
				if (randboxtype == 1) {
					arr.Add (UnityEngine.Random.Range(1,4));
				} else if (randboxtype == 2) {
					// Picks two different items: for example, firstPick 2 takes item 2 and leaves
					// [1, 3], then secondPick 2 takes item 3.
					List<int> list1 = new List<int>(){1,2,3};
					int firstPick = UnityEngine.Random.Range(1,4);
					arr.Add (list1[firstPick-1]);
					list1.RemoveAt (firstPick-1);
					int secondPick = UnityEngine.Random.Range(1,3);
					arr.Add (list1[secondPick-1]);
				} else {
					arr = new List<int>{1,2,3};
				}
				// The counts are stored before any pickup appears, so Start can still grant them
				// if the session ends first.
				for (int i = 0;i<arr.Count;i++){
					Debug.Log ("转 ： " + arr[i]);
					if(arr[i]==1){
						PlayerPrefs.SetInt("tempItemNum"+0,PlayerPrefs.GetInt("tempItemNum"+0,0)+1);
					}else if(arr[i]==2){
						PlayerPrefs.SetInt("tempItemNum"+1,PlayerPrefs.GetInt("tempItemNum"+1,0)+1);
					}else if(arr[i]==3){
						PlayerPrefs.SetInt("tempItemNum"+2,PlayerPrefs.GetInt("tempItemNum"+2,0)+1);
					}
				}
			}
				
			box.OpenBox(() => {
				if(getequip != null)
				{
					
					getOrUpEquip.GetInstance().needMoveTrueOnClose = true;
					getOrUpEquip.GetInstance().Refresh(getequip);
				}else{
					AudioManager.Instance.PlayEffectMusic ("getEquip", 0f, 1f);
				}
				// Runs after the box opens: each item becomes a pickup 1, 2 or 3 units right of
				// the drop point, according to its type. These are added to itemlist, so
				// KillAllMonster credits any left uncollected.
				for (int i = 0;i<arr.Count;i++){
					Debug.Log ("转 ： " + arr[i]);
					if(arr[i]==1){
						GameObject prefab = Resources.Load("mini/bomb") as GameObject;
						GameObject obj = Instantiate(prefab, new Vector3(boxpos.x + 1, boxpos.y, 0), prefab.transform.rotation);
						GameManager.GetInstance().itemlist.Add(obj);
					}else if(arr[i]==2){
						GameObject prefab = Resources.Load("mini/freezeBomb") as GameObject;
						GameObject obj = Instantiate(prefab, new Vector3(boxpos.x + 2, boxpos.y, 0), prefab.transform.rotation);
						GameManager.GetInstance().itemlist.Add(obj);
					}else if(arr[i]==3){
						GameObject prefab = Resources.Load("mini/protect") as GameObject;
						GameObject obj = Instantiate(prefab, new Vector3(boxpos.x + 3, boxpos.y, 0), prefab.transform.rotation);
						GameManager.GetInstance().itemlist.Add(obj);
					}
				}
			});
		}
	}
	/// <summary>
	/// Keeps only equipment of this quality whose Target hero is owned, then picks one uniformly.
	/// If none are left, Range(0, 0) returns 0 and list[0] throws ArgumentOutOfRangeException.
	/// </summary>
	public int randEquipByQuality(int qua){
		Debug.Log (" randEquipByQuality : " + qua);
		List<EquipInfo> list = GameManager.GetInstance().localdata.GetEquipListInfoByQuality(qua);
		for (int i = 0; i < list.Count; i++) {
			if(GameManager.GetInstance().savedata.GetHeroSave(list[i].Target)==null){
				list.RemoveAt (i);
				i--;
			}
		}
		int index = UnityEngine.Random.Range (0, list.Count);
		return list[index].id;
	}
	/// <summary>
	/// Restores every owned hero and clears deadtime, which sends Start and LoadSceneOver back to
	/// the normal path. LoadSpecialLevel passes false because it loads its own scene.
	/// </summary>
	public void Relive(bool loadLevel = true)
	{
		for(int i = 0; i < playerlist.Count; i++)
		{
			if(playerlist[i].attribute.lv > 0)
			{
				playerlist[i].attribute.Reset();
				savedata.UpdateHeroSave(playerlist[i].attribute);
				playerlist[i].PlayJump();
				playerlist[i].ResetPlayerState();
				playerlist[i].transform.localScale = Vector3.one;
				playerlist[i].gameObject.SetActive(true);
			}
		}
		UIManager.GetInstance().RefreshPlayer();
		savedata.deadtime = string.Empty;
		savedata.SavePlayer();
		if(loadLevel)
		{
			LoadLevel();
			PlayerCamera.GetInstance().StartRest(false);
		}
	}
	/// <summary>
	/// Saves every hero's state. A loss records the current time in deadtime, which marks the party
	/// as dead for Start and LoadSceneOver. Under itempay a loss also queues a mystery box. Hp bars
	/// of active heroes are hidden.
	/// </summary>
	public void BattleEnd(bool win)
	{
		for(int i = 0; i < playerlist.Count; i++)
		{
			savedata.UpdateHeroSave(playerlist[i].attribute);
		}
		if(!win)
		{
			savedata.deadtime = System.DateTime.Now.ToString();
			if(itempay)
			{
				PlayerPrefs.SetInt("mini_MysteryBox", 1);
				PlayerPrefs.Save();
			}
		}
		savedata.SavePlayer();
		PlayerCamera.GetInstance().SetMask(true);
		PlayerCamera.GetInstance().RefreshTarget();
		for(int i = 0; i < playerlist.Count; i++)
		{
			if(playerlist[i].gameObject.activeSelf)
			{
				playerlist[i].hpui.gameObject.SetActive(false);
			}
		}
	}
	public void BattleLose()
	{
		LoadRest();
	}
	/// <summary>
	/// Saves the new pet index and, if it changed, refreshes hero attributes. When the new or the
	/// previous pet has the Life skill, each living hero keeps the same fraction of hp, so 50 of
	/// 100 becomes 60 of 120.
	/// </summary>
	public void ChangePet(int petIndex)
	{
		int lastpet = PlayerPrefs.GetInt("mini_pet", -1);
		PlayerPrefs.SetInt("mini_pet", petIndex);
		if(lastpet != petIndex)
		{
			// Pet info is looked up with the index plus one.
			PetInfo petinfo = localdata.GetPetInfo(petIndex + 1);
			float[] lasthppercent = new float[3];
			for(int i = 0; i < playerlist.Count; i++) {
				if(playerlist[i].gameObject.activeSelf && playerlist[i].attribute.hp > 0) {
					lasthppercent[i] = (float)playerlist[i].attribute.hp / playerlist[i].attribute.maxhp;
				}
			}
			for(int i = 0; i < playerlist.Count; i++) {
				if(playerlist[i].gameObject.activeSelf) {
					playerlist[i].RefreshAttribute();
					if(petinfo.skillType == (int)Addition.Life || lastpet > -1 && localdata.GetPetInfo(lastpet + 1).skillType == (int)Addition.Life) {
						if(lasthppercent[i] > 0) {
							playerlist[i].attribute.hp = Mathf.FloorToInt(playerlist[i].attribute.maxhp * lasthppercent[i]);
							GetInstance().savedata.UpdateHeroSave(playerlist[i].attribute);
						}
					}
				}
			}
			UIManager.GetInstance().RefreshPlayer();
			GetInstance().savedata.SavePlayer();
			
		}
		if(pet.animator != null)
		{
			Destroy(pet.animator.gameObject);
		}
		// The model is rebuilt even when the index is unchanged, replacing the previous child
		// whose Animator was held.
		GameObject petobj = Instantiate(Resources.Load<GameObject>("mini/pet/pet" + PlayerPrefs.GetInt("mini_pet", -1)), pet.transform);
		if(PlayerPrefs.GetInt("mini_pet", -1) == 1) {
			petobj.transform.localPosition = new Vector3(0, 0.8f, 0);
		}
		else
		{
			petobj.transform.localPosition = Vector3.zero;
		}
		petobj.transform.localScale = Vector3.one;
		petobj.transform.localRotation = Quaternion.identity;
		pet.animator = petobj.GetComponent<Animator>();
		pet.index = PlayerPrefs.GetInt("mini_pet", -1);
		pet.transform.FindChild("Shadow").gameObject.SetActive(true);
		// Shadow size depends on the pet index, and pet 1 has no shadow.
		if (petIndex == 4) {
			pet.transform.FindChild ("Shadow").localScale = new Vector3 (1.3f, 1, 3f);
		}else if (petIndex == 3) {
			pet.transform.FindChild ("Shadow").localScale = new Vector3 (2f, 1f, 2f);
		}else  if (petIndex == 1) {
			pet.transform.FindChild ("Shadow").gameObject.SetActive(false);
		}else {
			pet.transform.FindChild ("Shadow").localScale = Vector3.one;
		}
		// Outside the revive screen, the first living hero and the pet are moved in z so they do
		// not overlap: pet 1 sits in front at -1.4 with the hero at 0.1, and other pets sit behind
		// at 1.1 with the hero at -0.5.
		if(!RelivePanel.GetInstance().transform.gameObject.activeSelf) {
			if(petIndex == 1) {
				if(playerlist[0].attribute.hp > 0) {
					playerlist[0].transform.position = new Vector3(playerlist[0].transform.position.x, playerlist[0].transform.position.y, 0.1f);
				}
				else if(playerlist[1].attribute.hp > 0) {
					playerlist[1].transform.position = new Vector3(playerlist[1].transform.position.x, playerlist[1].transform.position.y, 0.1f);
				}
				else {
					playerlist[2].transform.position = new Vector3(playerlist[2].transform.position.x, playerlist[2].transform.position.y, 0.1f);
				}
				pet.transform.position = new Vector3(pet.transform.position.x, pet.transform.position.y, -1.4f);
			}
			else
			{
				if(playerlist[0].attribute.hp > 0) {
					playerlist[0].transform.position = new Vector3(playerlist[0].transform.position.x, playerlist[0].transform.position.y, -0.5f);
				}
				else if(playerlist[1].attribute.hp > 0) {
					playerlist[1].transform.position = new Vector3(playerlist[1].transform.position.x, playerlist[1].transform.position.y, -0.5f);
				}
				else {
					playerlist[2].transform.position = new Vector3(playerlist[2].transform.position.x, playerlist[2].transform.position.y, -0.5f);
				}
				pet.transform.position = new Vector3(pet.transform.position.x, pet.transform.position.y, 1.1f);
			}
		}
		// The rest-scene pet, once it has been found, is given the same model and shadow so both
		// scenes match.
		if(relivePet != null)
		{
			if(relivePet.animator != null)
			{
				Destroy(relivePet.animator.gameObject);
			}
			petobj = Instantiate(Resources.Load<GameObject>("mini/pet/pet" + PlayerPrefs.GetInt("mini_pet", -1)), relivePet.transform);
			if(PlayerPrefs.GetInt("mini_pet", -1) == 1) {
				petobj.transform.localPosition = new Vector3(0, 0.8f, 0);
			}
			else
			{
				petobj.transform.localPosition = Vector3.zero;
			}
			petobj.transform.localScale = Vector3.one;
			petobj.transform.localRotation = new Quaternion (0, 0, 0, 0);
			relivePet.animator = petobj.GetComponent<Animator>();
			relivePet.animator.SetBool("Upset", true);
			relivePet.transform.FindChild("Shadow").gameObject.SetActive(true);
			if (petIndex == 4) {
				relivePet.transform.FindChild ("Shadow").localScale = new Vector3 (1.3f, 1, 3f);
			}else if (petIndex == 3) {
				relivePet.transform.FindChild ("Shadow").localScale = new Vector3 (2f, 1f, 2f);
			}else  if (petIndex == 1) {
				relivePet.transform.FindChild ("Shadow").gameObject.SetActive(false);
			}else {
				relivePet.transform.FindChild ("Shadow").localScale = Vector3.one;
			}
		}
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Experience is added to the counter for the current mode, which GotoWinPanel later shows. The
	/// monster is removed from the list so KillAllMonster does not kill it again.
	/// </summary>
	public void MonsterKill(Monster m)
	{
		if(levelType == LevelType.Normal) {
			PlayerPrefs.SetInt("miniExp", PlayerPrefs.GetInt("miniExp", 0) + m.attribute.exp);
		}else{
			PlayerPrefs.SetInt("miniExpSpecial", PlayerPrefs.GetInt("miniExpSpecial", 0) + m.attribute.exp);
		}
		monsterlist.Remove(m);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Moves the progress bar toward the saved progress while the run is moving and no guide is
	/// open.
	/// </summary>
	void Update()
	{
		if(HeroDetailPanel.GetInstance().transform == null || playerlist == null) {
			return;
		}
		if(processSlider != null && !GuidePanel.GetInstance().transform.gameObject.activeSelf && canMove && levelType == LevelType.Normal) {
			// In normal mode the bar rises 1/15 per second, so a full bar takes 15 seconds. The
			// level task is counted on each frame the bar sits exactly at 1 on a floor not
			// divisible by 5.
			if(processSlider.value < (float)PlayerPrefs.GetInt("mini_monsterStartIndex", 0) / monstercount)
			{
				processSlider.value += Time.deltaTime / 15;
			}
			else if(processSlider.value == 1 && savedata.floor % 5 != 0) {
				TaskPanel.GetInstance().AddTaskNum(TaskType.Level);
			}
		}
		if(processSlider != null && !GuidePanel.GetInstance().transform.gameObject.activeSelf && canMove && levelType != LevelType.Normal) {
			// In special mode the target is progress over all slots plus one, and the speed scales
			// by 8 over the monster count.
			if(processSlider.value < (float)PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) / (nextfloor.GetMonsterCountAll() + 1))
			{
				processSlider.value += Time.deltaTime/15*8 / nextfloor.GetMonsterCountAll();
			}
		}
	}
	/// <summary>
	/// Deals twice the attack queued by the matching UseItem to every living monster in the battle
	/// list, using hero 1's first skill as the damage source.
	/// </summary>
	void Bomb()
	{
		AudioManager.Instance.PlayEffectMusic ("bomb", 0f, 1f);
		int damage = 2*bombAttackQueue.Dequeue();
		foreach(Monster monster in Battle.GetInstance().monsterlist)
		{
			if(monster.attribute.hp > 0)
			{
				monster.LoseHp(damage, playerlist[0].attribute.skilllist[0], 0, 1f, null, true, true);
			}
		}
	}
	/// <summary>
	/// Bomb sums the attack of every owned hero, living or not, and its effect prefab is spawned
	/// only when 1 to 3 monsters are fighting. The damage itself lands 0.5 s later through Invoke.
	/// </summary>
	public void UseItem(ItemType itemType)
	{
		print("UseItem" + (int)itemType);
		switch(itemType)
		{
		case ItemType.Bomb:
			int attack = 0;
			for(int i = 0; i < playerlist.Count; i++) {
				if (savedata.GetHeroSave (i + 1) != null) {
					attack += playerlist [i].attribute.att;
				}
			}
			bombAttackQueue.Enqueue(attack);
			switch(Battle.GetInstance().monsterlist.Count) {
			case 1:
				Instantiate(Resources.Load("mini/fx/item01"), Battle.GetInstance().monsterPos, (Resources.Load("mini/fx/item01") as GameObject).transform.rotation);
				break;
			case 2:
				Instantiate(Resources.Load("mini/fx/item01"), Battle.GetInstance().monsterPos, (Resources.Load("mini/fx/item01") as GameObject).transform.rotation);
				break;
			case 3:
				Instantiate(Resources.Load("mini/fx/item01"), Battle.GetInstance().monsterPos, (Resources.Load("mini/fx/item01") as GameObject).transform.rotation);
				break;
			}
			Invoke("Bomb", 0.5f);
			break;
		case ItemType.FreezeBomb:
			AudioManager.Instance.PlayEffectMusic ("stunItem", 0f, 1f);
			foreach(Monster monster in Battle.GetInstance().monsterlist)
			{
				if(monster.attribute.hp > 0)
				{
					monster.ItemStunFx();
				}
			}
			break;
		// Protect goes only to heroes that are active and alive.
		case ItemType.Protect:
			for(int i = 0; i < playerlist.Count; i++)
			{
				if(playerlist[i].gameObject.activeSelf && playerlist[i].attribute.hp > 0)
				{
					playerlist[i].ItemWudi();
				}
			}
			
			AudioManager.Instance.PlayEffectMusic ("protect", 0f, 1f);
			break;
		}
	}
}
}
