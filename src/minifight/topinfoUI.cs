/*
 * Rank row widget. It writes a rank, a name and a score into its num, name and score Text
 * children, optionally coloured, and turns an optional self marker on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    /// <summary>
    /// 排名ui脚本
    /// </summary>
    public class topinfoUI : PanelBase
    {
        public void Init(Transform t)
        {
            transform = t;
        }

        public void Refresh(int id,string name,int score,bool self,bool isLittle=false)
        {
            // Colour applies only when both self and isLittle are set. TopPanel's calls leave
            // isLittle false, so its self rows show plain text and rely on the marker.
            if (self&&isLittle)
            {
                // Uses rich-text colour tags, which render only when rich text is enabled on the
                // Text component.
                transform.FindChild("num").GetComponent<Text>().text = "<color=#B40104FF>" + id + "</color>";
                transform.FindChild("name").GetComponent<Text>().text = "<color=#B40104FF>" + name + "</color>";
                transform.FindChild("score").GetComponent<Text>().text = "<color=#B40104FF>" + score + "</color>";
            }
            else
            {
                transform.FindChild("num").GetComponent<Text>().text = id + "";
                transform.FindChild("name").GetComponent<Text>().text = name + "";
                transform.FindChild("score").GetComponent<Text>().text = score + "";
            }

            // The self child is optional, and rows without it skip the marker.
            if (transform.FindChild("self"))
            {
                transform.FindChild("self").gameObject.SetActive(self);
            }
        }
    }

}
