// The scene builders after the title screen: the intro (worldguide), the game (main), the floor scenes world01..world09
// and the rest scene world010. Each creates what the Unity scene would hold that the code cannot find or make by itself:
// the root objects with the project's scripts in script order, objects looked up by a single name, tags, colliders,
// inspector values, the panels that start hidden and the button tables of the controllers. No art and no layout.
using UnityEngine;
using UnityEngine.UI;
using minifight;

namespace play
{
    public static partial class Scenes
    {
        public const string Intro = "worldguide";
        public const string Main = "main";
        public const string Rest = "world010";

        static partial void RegisterMore()
        {
            Engine.RegisterScene(Intro, BuildIntro);
            Engine.RegisterScene(Main, BuildMain);
            for (int n = 1; n <= 9; n++)
            {
                int scene = n;
                Engine.RegisterScene("world0" + scene, () => BuildFloor(scene));
            }
            Engine.RegisterScene(Rest, BuildRest);
            Prefabs.Register();
        }

        // ---------- helpers ----------
        static Transform Place(Transform t, float x, float y, float z) { t.localPosition = new Vector3(x, y, z); return t; }
        static SphereCollider Sphere(GameObject g, float radius) { var c = g.AddComponent<SphereCollider>(); c.radius = radius; return c; }
        static Text Label(Transform t, string path) => Child(t, path).gameObject.AddComponent<Text>();

        /// <summary>A hero (scene Player1..3 and prefab mini/PlayerN): Animator, trigger collider, Player with its inspector objects.</summary>
        public static Player Hero(GameObject g)
        {
            var t = g.transform;
            g.tag = "Player";
            g.AddComponent<Animator>();
            Sphere(g, 0.5f);
            Hidden(t, "recovery");
            Hidden(t, "Protect");
            Place(Child(t, "head"), 0, 2, 0);
            var p = g.AddComponent<Player>();
            p.speed = 4;   // the walkers' pace (Pet, Monster, Villager)
            p.hasProtect = true;
            p.weaponNormal = Child(t, "weaponNormal").gameObject;
            p.weaponAwake = Hidden(t, "weaponAwake");
            p.air = Hidden(t, "air");
            p.wing = Hidden(t, "wing");
            p.wing.AddComponent<Animator>();
            return p;
        }

        // ---------- the intro (GuideAction) ----------
        static void BuildIntro()
        {
            Root("AudioManager", typeof(AudioManager));
            Root("Audio Source", typeof(AudioSource));
            // GuideAction times the walk from these places: Player2/3 start at x 0 and walk 1 unit/s, the camera follows
            // them from x 8.4, and Player1 waits ahead of them (at x 40, beyond where they stop).
            Place(Root("Main Camera", typeof(Camera)).transform, 8.4f, 3.6f, -9.4f);
            var canvas = new GameObject("Canvas").transform;
            canvas.gameObject.AddComponent<Canvas>();
            Child(canvas, "choose");
            Child(canvas, "TalkObjBig");
            var loading = Child(canvas, "loading");
            Child(loading, "Image").gameObject.AddComponent<Image>();
            for (int i = 1; i <= 3; i++) Label(Child(canvas, "TalkObj" + i), "Text");
            var skip = Child(canvas, "SkipPanel");
            var resume = Btn(skip, "close");
            Control(skip, Btn(skip, "Button"), resume).backBtn = resume;
            Child(skip, "Button/choose").gameObject.AddComponent<SkeletonGraphic>();
            Child(skip, "close/choose").gameObject.AddComponent<SkeletonGraphic>();
            float[] x = { 40, 0, 0 }, z = { 0, -1, 1 };
            for (int i = 0; i < 3; i++)
            {
                var p = Root("Player" + (i + 1), typeof(Animator), typeof(GuidePlayer));
                Place(p.transform, x[i], 0, z[i]);
            }
            Root("GuideAction", typeof(GuideAction));
        }

        // ---------- the game (GameManager, UIManager) ----------
        static void BuildMain()
        {
            Root("AudioManager", typeof(AudioManager));
            // PlayerCamera sets its instance in Start, which GameManager.Start needs: it is added first.
            var cam = Root("Main Camera", typeof(Camera), typeof(PlayerCamera)).transform;
            cam.gameObject.tag = "MainCamera";
            Place(cam, 0, 3.6f, -9.4f);
            Hidden(cam, "rain");

            var door = Root("door");
            door.tag = "Door";
            Sphere(door, 0.5f);
            var stop = Root("stop");
            stop.tag = "stop";
            Sphere(stop, 0.5f);

            LevelType[] villagerType = { LevelType.Protect, LevelType.Defense, LevelType.Normal };
            string[] villagerName = { "villager", "villager2", "villager3" };
            for (int i = 0; i < 3; i++)
            {
                var v = Root(villagerName[i], typeof(Animator), typeof(Villager)).GetComponent<Villager>();
                v.levelType = villagerType[i];
            }
            float[] z = { 0, -1, 1 };
            for (int i = 0; i < 3; i++) Place(Hero(new GameObject("Player" + (i + 1))).transform, i == 0 ? 0 : -1.5f, 0, z[i]);
            var pet = Root("petFather", typeof(Pet)).GetComponent<Pet>();
            Child(pet.transform, "Shadow");

            Root("GameManager", typeof(GameManager));
            BuildCanvas();
        }

        static void BuildCanvas()
        {
            var canvas = new GameObject("Canvas").transform;
            canvas.gameObject.AddComponent<Canvas>();
            Child(canvas, "choose");

            var talk = Child(canvas, "talk");
            Hidden(talk, "bossTalk");
            Hidden(talk, "playerTalk");
            Hidden(talk, "randomTalk");

            // the battle interface: skills and items in one row (up and down open the menu, back too)
            var battle = Child(canvas, "battleui");
            var skill = Child(battle, "skill");
            var row = new TVBtn[6];
            for (int i = 0; i < 3; i++) row[i] = Btn(skill, "Button" + (i + 1));
            for (int i = 0; i < 3; i++) row[3 + i] = Btn(skill, "Item" + i);
            foreach (var b in row)
            {
                Label(b.transform, "cd");
                Child(Hidden(b.transform, "choose").transform, "Tips");   // the highlight with its tip shows on the focused button
                Child(b.transform, "icon").gameObject.AddComponent<Image>();
                Child(b.transform, "Image").gameObject.AddComponent<Image>();
            }
            Child(skill, "boss");
            Hidden(skill, "noBoss");
            Child(Hidden(battle, "waitUse").transform, "icon").gameObject.AddComponent<Image>();
            Hidden(battle, "ItemGet").AddComponent<GetItemUI>();
            for (int i = 1; i <= 3; i++)
            {
                var banner = Hidden(battle, "Skill" + i);
                Child(banner.transform, "head").gameObject.AddComponent<Image>();
                Child(banner.transform, "talk");
                banner.AddComponent<SkillAni>();
            }
            Child(battle, "skillPos");
            Child(battle, "Process/Slider").gameObject.AddComponent<Slider>();
            Label(battle, "Level/LevelTextBg");
            Label(battle, "Level/LevelTextBg/LevelTextBgImage/LevelText");
            var boss = Child(battle, "BossBg");
            Child(boss, "Slider").gameObject.AddComponent<Slider>();

            // hero status and the menu button; the revive countdown (rest scene)
            var main = Child(canvas, "main");
            var close = Btn(main, "close");
            Control(battle, row).backBtn = close;
            for (int i = 1; i <= 3; i++) Child(main, "status/heroContent/hero" + i);
            var relive = Hidden(main, "relive").transform;
            Control(relive, Btn(relive, "ReadyGo/relivebtn"), Btn(relive, "Waiting/rmbRelivebtn"));
            Label(relive, "Waiting/time");
            Child(relive, "Waiting/Slider").gameObject.AddComponent<Slider>();

            var account = Child(canvas, "account");
            Label(account, "coin");
            Label(account, "GoldPanel/gold");
            Child(account, "GoldPanel/Icon (1)");
            Child(account, "Icon");
            Label(account, "close/Text").text = "菜单";

            // the floor task and what flies from it
            var task = Child(canvas, "task");
            Child(task, "Gold");
            Label(task, "Count");
            Label(task, "TaskText");
            Child(task, "TaskOver");
            task.gameObject.AddComponent<TaskPanel>();
            Child(canvas, "NewTask");
            Child(canvas, "FlyMoneyFather");
            Child(canvas, "Message");

            var loading = Hidden(canvas, "loading").transform;
            Label(Child(loading, "slider"), "Text");
            Child(loading, "slider").gameObject.AddComponent<Slider>();
            Label(loading, "TipText");
            for (int i = 0; i < 8; i++) Hidden(loading, "Tip" + i);
            Label(loading, "Description");
            Label(Hidden(canvas, "loadingfloor").transform, "Text");
            Child(canvas, "loadingfloor/Image").gameObject.AddComponent<Image>();
            Child(Hidden(canvas, "loadingfail").transform, "Image").gameObject.AddComponent<Image>();

            // the results overlay after the door, and the win panel
            var top = Hidden(canvas, "SmallTop").transform;
            Control(top, Btn(top, "Button"));
            for (int i = 0; i < 3; i++) Row(Child(top, "grid/" + i));
            Label(top, "Monster");
            Label(top, "MonsterTotal");
            Child(top, "Exit/choose");
            var win = Hidden(canvas, "win").transform;
            Control(win, Btn(win, "continue"));

            // popups
            Panel(canvas, "notice", "CancelButton", "Button", "CancelButton");
            Label(canvas, "notice/Text");
            Label(canvas, "notice/Title");
            Panel(canvas, "getorupequip", null, "Button");
            Panel(canvas, "mysteryboxpanel", "ButtonClose", "ButtonBuy", "ButtonClose");
            Child(canvas, "mysteryboxpanel/New SkeletonGraphic").gameObject.AddComponent<SkeletonGraphic>();
            Label(canvas, "mysteryboxpanel/Image (3)/PriceText").text = "300";   // the price lives only in this label
            Panel(canvas, "petDetail", "close", "close");
            var guide = Panel(canvas, "guidePanel", null, "guide/Button");
            Hidden(guide, "guide");
            Label(guide, "guide/Des");
            var mask = Hidden(guide, "guideMask").transform;
            for (int i = 0; i <= 12; i++) Hidden(mask, "bg" + i);
            Panel(canvas, "awakePanel", "close", "Button", "close");
            Panel(canvas, "GetAwakePanel", null, "Button");
            Panel(canvas, "heroPush", "close", "Button", "close");
            Panel(canvas, "buyNotice", "Exit", "Button", "Exit");
            Panel(canvas, "relivepanel", "Exit", "Button", "Exit");

            // ranking
            var rank = Panel(canvas, "topPanel", "quitbtn", "quitbtn");
            for (int i = 0; i < 10; i++) { Row(Child(rank, "top01/grid/" + i)); Row(Child(rank, "top02/grid/" + i)); }
            Panel(canvas, "topChoose", "quitbtn", "LevelTop", "KillTop", "quitbtn");   // UIManager hides it itself

            // hero detail: the code remakes its table (skills or attribute shop); the scene's holds the skill buttons,
            // whose focus Refresh reads on first opening
            var detail = Panel(canvas, "herodetail", "close", "SkillPanel/Skill1/Button", "SkillPanel/Skill2/Button", "SkillPanel/Skill3/Button");
            for (int i = 1; i <= 3; i++)
            {
                Btn(detail, "SkillPanel/Skill" + i + "/Button");
                Btn(detail, "AttributeShopPanel/Shop" + i + "/Button");
            }

            // the menu: itempay uses menuDanDian (with pets, shop, gift code), else menu
            var menu = Panel(canvas, "menuDanDian", "close", "close", "herobtn", "equipbtn", "petbtn", "topbtn", "shopbtn", "giftbtn", "quitbtn");
            Btn(menu, "shopbtn2");
            Panel(canvas, "menu", "close", "close", "herobtn", "equipbtn", "topbtn", "quitbtn");

            // menu panels: tables made by the code (heroes 3x3, pets 5x2, equipment list 6 wide)
            foreach (var name in new[] { "heroDanDian", "hero" })
            {
                var heroes = Panel(canvas, name, "close");
                for (int i = 1; i <= 3; i++)
                {
                    var h = Child(heroes, "hero0" + i);
                    Btn(h, "unlock/Button");
                    Btn(h, "unlock/SkillButton");
                    Btn(h, "unlock/WakeButton");
                    Btn(h, "priceButton");
                }
            }
            var pets = Panel(canvas, "petChoose", "close");
            for (int i = 1; i <= 5; i++)
            {
                var p = Child(pets, "pet0" + i);
                Btn(p, "price");
                Btn(p, "UseButton");
                Btn(p, "checkButton");
                Hidden(p, "use");
            }
            var equip = Panel(canvas, "equip", "close", "wuqi", "fangju", "shipin");
            var list = Child(equip, "ListUI");
            list.gameObject.AddComponent<ControlUITV>().fromUI = equip.GetComponent<ControlUITV>();   // the list is entered from the tabs above it
            for (int i = 1; i <= 12; i++) Btn(list, "equipIcon_" + i);
            Panel(canvas, "shoppanel", "close");   // ShopPanel fills its table with the pay packs

            // UIManager wakes after GameManager and starts after it (it reads GameManager's settings and players)
            canvas.gameObject.AddComponent<UIManager>();
        }

        /// <summary>A hidden panel with its controller: the buttons in one line, back clicks backName.</summary>
        static Transform Panel(Transform canvas, string name, string backName, params string[] buttons)
        {
            var t = Hidden(canvas, name).transform;
            var table = new TVBtn[buttons.Length];
            for (int i = 0; i < buttons.Length; i++) table[i] = Btn(t, buttons[i]);
            var c = Control(t, table);
            if (backName != null) c.backBtn = Btn(t, backName);
            return t;
        }

        /// <summary>A ranking row (topinfoUI).</summary>
        static void Row(Transform t)
        {
            Label(t, "num");
            Label(t, "name");
            Label(t, "score");
        }

        // ---------- the floors and the rest scene (additive) ----------
        static void BuildFloor(int n) => Root("world0" + n);

        static void BuildRest()
        {
            Root(Rest);
            var pet = Root("relivePetFather", typeof(Pet)).transform;
            Place(pet, 6, 0, -1.5f);
            Child(pet, "Shadow");
        }
    }
}
