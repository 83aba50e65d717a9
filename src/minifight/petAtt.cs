/*
 * Makes one pet attack the current monster target from Battle. Its effect name and vertical offset
 * are set in Awake from petIndex.
 */
using UnityEngine;
namespace minifight
{
    public class petAtt : MonoBehaviour {

        // Use this for initialization
        public int petIndex;
        private SkillInfo skillInfo = new SkillInfo();
        void Awake () {
            // For example, petIndex 3 gives "pet03fx".
            skillInfo.fx = "pet0"+petIndex+"fx";
            skillInfo.type = SkillType.ATT;
            // Pets 2, 3 and 5 use offset 1; all others use 0.1.
            if (petIndex == 2 || petIndex == 3 || petIndex == 5)
            {
                skillInfo.offsety = 1f;
            }else
            {
                skillInfo.offsety = 0.1f;
            }
        }
        public  void Attack (float critical) {
            var target = Battle.GetInstance().GetMonsterTarget();
            if (target != null)
            {
                
                // Pet 2 attacks without the sound.
                if (petIndex != 2)
                {
                    AudioManager.Instance.PlayEffectMusic("petAttack",0,1);
                }
                // Uses the pet's saved att and passes 1 + critical, so critical 0.5 gives 1.5.
                // Nothing happens when there is no target.
                target.LoseHp(GameManager.GetInstance().savedata.GetPetSave(petIndex).att,skillInfo,0,1+critical);
            }
            
        }
    }

}
