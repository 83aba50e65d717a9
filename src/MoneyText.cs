/*
 * Shows a "+value" label under the Canvas at a random whole x from 181 to 200 and y 258. It then
 * tweens the label up to y 299 over two seconds and destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoneyText : MonoBehaviour
{
    public void Refresh(int value)
    {
        this.GetComponent<Text>().text = "+" + value;
        this.transform.SetParent(GameObject.Find("Canvas").transform);
        this.transform.localScale = Vector2.one;
        float posX = Random.Range(181, 201);
        this.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(posX, 258, 0);
        this.GetComponent<RectTransform>().DOAnchorPos(new Vector2(posX, 299), 2, false).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
