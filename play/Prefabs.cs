// The placeholder prefab table (what Resources.Load returns for the prefabs whose scripts, tags, colliders or inspector
// values the code needs; every other path stays a blank placeholder) and the placeholder animation clip table (which
// Animator state fires which animation event). No art.
using UnityEngine;
using UnityEngine.UI;
using minifight;

namespace play
{
    public static class Prefabs
    {
        public static void Register()
        {
            // exact paths first: the first registered entry that matches a path builds it
            for (int i = 1; i <= 3; i++) Engine.RegisterPrefab("mini/Player" + i, g => Scenes.Hero(g));
            Engine.RegisterPrefab("mini/box", Box);
            Engine.RegisterPrefab("mini/coin", g => Pickup(g, "Coin", false));
            Engine.RegisterPrefab("mini/gold", g => Pickup(g, "gold", false));
            Engine.RegisterPrefab("mini/hpBig", g => Pickup(g, "HpBig", true));
            Engine.RegisterPrefab("mini/bomb", g => Pickup(g, "Bomb", true));
            Engine.RegisterPrefab("mini/freezeBomb", g => Pickup(g, "FreezeBomb", true));
            Engine.RegisterPrefab("mini/protect", g => Pickup(g, "Protect", true));
            // a talk marker is a thin wall across the path (the villager's marker stands at z 2, beside the heroes' lane)
            Engine.RegisterPrefab("mini/talk", g => { g.tag = "talk"; g.AddComponent<BoxCollider>().size = new Vector3(0.2f, 4f, 6f); });
            Engine.RegisterPrefab("mini/Money", g => { g.AddComponent<Text>(); g.AddComponent<MoneyText>(); });
            Engine.RegisterPrefab("mini/ui/hp", g => { g.AddComponent<Slider>(); g.AddComponent<hpslider>(); });
            // floating numbers and banners go away after a while
            foreach (var ui in new[] { "damage", "damageHard", "damageAvoid", "hard", "avoid", "health", "skill" })
                Engine.RegisterPrefab("mini/ui/" + ui, g => { g.AddComponent<Text>(); Fade(g, 1.5f); });
            // stun marks are kept on the monster and switched; the coin flight destroys itself; other effects fade
            foreach (var kept in new[] { "stun01", "stun02", "stun03", "eatcoin" }) Engine.RegisterPrefab("mini/fx/" + kept, g => { });
            Engine.RegisterPrefab("mini/fx/", g => Fade(g, 1f));
            Engine.RegisterPrefab("mini/monster/", Monster);
            Engine.RegisterPrefab("mini/pet/", Pet);

            // Animation events, keyed by the state names the database holds (Skill.Anim, Monster.Die): a hero's normal
            // attack 'Attack' deals its hit through Player.attack(1), its skill 'Skill' through Player.attack(2); a
            // monster's 'MonsterAttack' hits through eventRecieve.attack() and 'Die' ends it through eventRecieve.die()
            // (eventRecieve sits on the monster's model, beside its Animator); a pet's Skill1..Skill4 hit through
            // petAtt.Attack(critical).
            Engine.RegisterClip("Attack", 0.5f, "attack", 1);
            Engine.RegisterClip("Skill", 0.8f, "attack", 2);
            Engine.RegisterClip("MonsterAttack", 0.6f, "attack");
            Engine.RegisterClip("Die", 0.8f, "die");
            for (int i = 1; i <= 4; i++) Engine.RegisterClip("Skill" + i, 0.6f, "Attack", 0f);
        }

        static GameObject Child(GameObject g, string path) => g.transform.FindChild(path).gameObject;
        static void Sphere(GameObject g, float radius) => g.AddComponent<SphereCollider>().radius = radius;
        static void Fade(GameObject g, float seconds) => g.AddComponent<WaitDestroy>().waittime = seconds;

        /// <summary>mini/monster/N (N is the UsePrefab value, or a floor boss's ID): Monster, trigger collider, tag, and the
        /// model child with the Animator (resting in the database's Idle state) and the points the code aims at.</summary>
        static void Monster(GameObject g)
        {
            int.TryParse(g.name, out int n);
            MonsterInfo info = null;
            var game = GameManager.GetInstance();
            if (game != null)
                foreach (var m in game.localdata.monsterlist)
                    if (m.usePrefab == n || info == null && m.id == n) { info = m; if (m.usePrefab == n) break; }
            g.tag = "Monster";
            Sphere(g, info != null && info.boss > 0 ? 1f : 0.5f);
            g.AddComponent<Monster>();
            var model = Child(g, "model");
            model.AddComponent<Animator>().defaultState = info != null && info.idle.Length > 0 ? info.idle : "Idle";
            Child(model, "RigHeadGizmo").transform.localPosition = new Vector3(0, 1.5f, 0);
            Child(model, "RigLArmPalmGizmo").transform.localPosition = new Vector3(0.3f, 1f, 0);
        }

        /// <summary>mini/pet/petN (N = mini_pet, 0..4): the model with its Animator (resting in 'Aidle') and petAtt for pet N+1.</summary>
        static void Pet(GameObject g)
        {
            int.TryParse(g.name.Replace("pet", ""), out int n);
            g.AddComponent<Animator>().defaultState = "Aidle";
            g.AddComponent<petAtt>().petIndex = n + 1;
        }

        /// <summary>mini/box: the chest (Box, legacy Animation); like the pickups it hops out and lands (Coin, Rigidbody).</summary>
        static void Box(GameObject g)
        {
            g.tag = "Box";
            Sphere(g, 0.4f);
            g.AddComponent<Rigidbody>();
            g.AddComponent<Animation>();
            g.AddComponent<Box>();
            g.AddComponent<Coin>().item = true;
        }

        /// <summary>A drop: it hops out of the monster with a Rigidbody and lands (Coin), and is picked up by touch.</summary>
        static void Pickup(GameObject g, string tag, bool item)
        {
            g.tag = tag;
            Sphere(g, 0.4f);
            g.AddComponent<Rigidbody>();
            g.AddComponent<Coin>().item = item;
        }
    }
}
