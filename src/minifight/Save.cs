/*
 * Plain save records for pets, heroes, equipment and attribute-shop purchases. EquipSave and
 * AttributeShopSave look up their design data through GameManager's localdata. EquipSave caches
 * the result in Init, while AttributeShopSave looks it up on every GetInfo call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace minifight
{
    /// <summary>
    /// 宠物存档信息
    /// </summary>
    public class PetSave
    {
        public int id;
        public int lv;
        public int exp;
        public int att;
    }

    /// <summary>
    /// 英雄存档信息
    /// </summary>
    public class HeroSave
    {
        public int id;
        public int lv;
        public int exp;
        public int hp;
        public bool awake;
        /// <summary>
        /// 技能等级.
        /// </summary>
        public List<int> skilllvlist = new List<int>();
    }

    /// <summary>
    /// 装备存档信息
    /// </summary>
    public class EquipSave
    {
        /// <summary>
        /// 装备ID
        /// </summary>
        public int id;
        /// <summary>
        /// 装备等级
        /// </summary>
        public int lv;

        /// <summary>
        /// 对应设计信息
        /// </summary>
        private EquipInfo info;

        /// <summary>
        /// Must run before GetInfo or GetAddValue, which both rely on the cached info. The cache is
        /// filled only here, so changing id later does not update it.
        /// </summary>
        public void Init(int equipId,int level)
        {
            id = equipId;
            lv = level;
            info = GameManager.GetInstance().localdata.GetEquipInfo(id);
        }

        /// <summary>
        /// 根据装备id找到对应的设计信息
        /// </summary>
        /// <returns></returns>
        public EquipInfo GetInfo()
        {
            return info;
        }

        /// <summary>
        /// 装备属性加成
        /// </summary>
        /// <returns></returns>
        public float GetAddValue()
        {
            // The bonus uses the current lv, so raising lv changes the result without calling Init
            // again.
            return GetInfo().GetAddValueForLv(lv);
        }
    }

    /// <summary>
    /// 属性商店存档信息
    /// </summary>
    public class AttributeShopSave
    {
        public int Target;
        public Addition Attribute;
        public int BuyTimes;

        /// <summary>
        /// The lookup uses only Attribute; Target and BuyTimes play no part in it.
        /// </summary>
        public AttributeShopInfo GetInfo()
        {
            return GameManager.GetInstance().localdata.GetAttributeShopInfo(Attribute);
        }
    }

}
