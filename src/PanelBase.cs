/*
 * Base for UI panels that show or hide by toggling their transform's GameObject.
 */
using UnityEngine;

public class PanelBase
{
    public Transform transform;

    public virtual void Show(bool b)
    {
        transform.gameObject.SetActive(b);
    }

    public void Show()
    {
        Show(true);
    }
}
