/*
 * Serializable stats for one fighter: level, experience, hit points, attack, defence, attack
 * cooldown, and two parallel lists holding skills and their levels.
 */
using System;
using System.Collections.Generic;
namespace minifight
{
    /// <summary>
    /// 属性类
    /// </summary>
    [Serializable]
    public class Attribute
    {
        public int id;
        public int lv;
        public int exp;
        public string name;
        public int hp;
        public int maxhp;
        public int att;
        public int def;
        /// <summary>
        /// 攻速
        /// </summary>
        public float attcd = 2;
        private int _hp;

        /// <summary>
        /// HP变化值
        /// </summary>
        public int HP
        {
            // Reading HP clamps a negative hp to 0 in place, so a read also writes the field. hp
            // can still be negative between reads.
            get
            {
                if (hp < 0)
                {
                    hp = 0;
                }
                return hp;
            }
        }

        /// <summary>
        /// 技能加攻点数
        /// </summary>
        public float skillAddPer;


        /// <summary>
        /// 技能列表.
        /// </summary>
        public List<SkillInfo> skilllist = new List<SkillInfo>();

        /// <summary>
        /// 技能等级列表
        /// </summary>
        public List<int> skilllvlist = new List<int>();

        /// <summary>
        /// Refills hp to maxhp and leaves every other stat and both skill lists as they are.
        /// </summary>
        public void Reset()
        {
            hp = maxhp;
        }
    }

}
