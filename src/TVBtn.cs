/*
 * Represents one selectable button for remote-control style navigation. A controller calls Choose
 * to highlight or unhighlight it, which scales it, shows its own selection effect or moves
 * UIControl's shared selection frame onto it, and fires callbacks. ChangePos buttons rise by
 * chooseAddY on selection and return to a resting position captured on first use. INPUT buttons
 * enable and focus their InputField. tvOnClick runs the confirm action, and openChoosePanel and
 * CloseChoosePanel swap named child objects to show an opened or closed sub-panel state.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//tv按钮 要放置在canvas的第一级上
public class TVBtn : MonoBehaviour {
    public enum btnType
    {
        NULL,
        ChangePos,
        INPUT,
    }

    /// <summary>
    /// Read in Awake to fetch the InputField, so a button switched to INPUT afterwards has no
    /// inputfield.
    /// </summary>
    public btnType btntype;

    public bool canchoose = true;

    //是否静态按钮，什么意思呢，就是选中，不选中内部效果不会 有变化，不会变大变小
    public bool isStaticBtn;
    //选中时的缩放
    public float chooseScale;

    //我自己的在场景中的缩放，便于统一管理
    public float mylocalScale;

    //  选中时的特效
    private GameObject chooseEffect;

    //是否可以上下左右 首位相连
    public bool canEndToEnd = false;
    //我的控制器
    public ControlUITV myControlUITV;

    //触控时，是否相应点击事件，就是不用按确认键的点击响应，直接触控到弹出
    public bool touchToOnClick;
    //特指触屏响应当前控制器指向的btn
    public GameObject OnClickToOtherBtn;
    //坐标
    public int IndexX;
    public int IndexY;

    //单个ControlUITV里的index，指的是自己在参与指定的ControlUITV 里的第几号  相当于是ControlUITV的一个属性
    public int btnIndex;


    //指定上下左右的按钮索引
    public int AppointLeftBtn = -1;
    public int AppointRightBtn = -1;
    public int AppointUpBtn = -1;
    public int AppointDownBtn = -1;

    //是否接受所有键的 ，
    public bool IsAnyKey;
    //是否选中,一直变化 
    private bool isOnChoose;
    //这个属性主要是通过判断 isonchoose 是否是通过 手机执行的点击发送，将 true 
    //如果是测试则为false
    public bool isonChooseSendMessage;
    /// <summary>
    /// Receives this TVBtn as its argument; when set, it replaces the synthetic pointer click in
    /// tvOnClick.
    /// </summary>
    public System.Action<object> tvonclick;
    /// <summary>
    /// Called with this TVBtn on selection, but only when touchToOnClick is false and the object is
    /// active in the hierarchy.
    /// </summary>
    public System.Action<object> tvonchoose;
    /// <summary>
    /// //取消
    /// </summary>
    public System.Action<object> tvchoosefalse;

    //地址改变
    public float chooseAddY = 0;
    /// <summary>
    /// Becomes true once myinitpos has been captured from chooseAddYObj, so the resting position is
    /// recorded only once.
    /// </summary>
    private bool getmyinitpos = false;
    public GameObject chooseAddYObj;
    //是否选中
    private bool chooseNow;//选中标记
    //是否弹出了选择面板
    public bool hasOpenChoosePanel = false;
    //上浮的一级btn
    public float hasChangePosY;
    //输入框
    InputField inputfield;

    /// <summary>
    /// A direct child named choose becomes the selection effect; without one, selection moves
    /// UIControl's shared frame instead.
    /// </summary>
    void Awake()
    {
        if (transform.FindChild("choose"))
        {
            chooseEffect = transform.FindChild("choose").gameObject;
        }

        if (chooseAddYObj == null)
            chooseAddYObj = gameObject;

        if (btntype == btnType.INPUT)
        {
            inputfield = this.GetComponent<InputField>();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void tvOnClick()
    {
        if (tvonclick != null)
        {
            tvonclick(this);
        }
        else
        {
            // The synthetic click is delivered only to pointer click handlers on this GameObject
            // itself.
            ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

    }

    public void ChooseNow(bool open)
    {
        Choose(open);
    }

    /// <summary>
    /// Order matters: visuals and scale come first, then onChoose, which reads isOnChoose as the
    /// previous state; isOnChoose is updated only at the end.
    /// </summary>
    public void Choose(bool open)
    {

        setChooseUIActive(open);

        // Static buttons never enlarge, and a chooseScale of zero disables scaling entirely.
        if (open && !isStaticBtn)
        {
            //设置选中时的缩放
            if (chooseScale != 0)
            {
                this.transform.localScale = new Vector3(chooseScale, chooseScale, this.transform.localScale.z);
            }

        }
        else
        {
            // Deselecting, or selecting a static button, restores mylocalScale, or 1 when that is
            // zero, and keeps z unchanged.
            if (chooseScale != 0)
            {
                if (mylocalScale != 0)
                {
                    this.transform.localScale = new Vector3(mylocalScale, mylocalScale, transform.localScale.z);
                }
                else
                {
                    this.transform.localScale = Vector3.one;
                }
            }
        }

        if (open)
        {

            onChoose();

        }
        else
        {
            if (tvchoosefalse != null)
            {
                tvchoosefalse(this);
            }

            // Puts a ChangePos button back to its resting y, keeping its current x and z.
            if (btntype == btnType.ChangePos)
            {
                if (chooseAddYObj == null)
                    chooseAddYObj = gameObject;
                // Capturing here as well means a button deselected before it was ever selected
                // still records its resting position.
                if (!getmyinitpos && chooseAddYObj != null)
                {
                    getmyinitpos = true;
                    myinitpos = chooseAddYObj.transform.localPosition;

                }
                if (getmyinitpos)
                {
                    if (myinitpos.y != chooseAddYObj.transform.localPosition.y)
                    {
                        if (chooseAddYObj != null)
                        {
                            chooseAddYObj.transform.localPosition = new Vector3(chooseAddYObj.transform.localPosition.x, myinitpos.y, chooseAddYObj.transform.localPosition.z);
                        }
                    }
                }
            }
            else if (btntype == btnType.INPUT)
            {
                if (inputfield)
                {
                    inputfield.enabled = false;
                }
            }

        }
        isOnChoose = open;
    }

    /// <summary>
    /// 选中时
    /// </summary>
    private Vector3 myinitpos = Vector3.zero;
    /// <summary>
    /// With touchToOnClick, selection itself clicks the button, but only on the transition from
    /// unselected, so repeated Choose(true) calls don't click again. isonChooseSendMessage is true
    /// only during that click, so handlers can tell it apart.
    /// </summary>
    void onChoose()
    {
        if (touchToOnClick)
        {
            if (!isOnChoose && gameObject.activeInHierarchy)
            {
                isonChooseSendMessage = true;
                ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                isonChooseSendMessage = false;
            }
        }
        else
        {
            if (tvonchoose != null && gameObject.activeInHierarchy)
            {
                tvonchoose(this);
            }
        }
        if (btntype == btnType.ChangePos)
        {
            if (chooseAddYObj == null)
                chooseAddYObj = gameObject;
            if (!getmyinitpos && chooseAddYObj != null)
            {
                getmyinitpos = true;
                myinitpos = chooseAddYObj.transform.localPosition;

            }
            if (getmyinitpos)
            {
                // Raises the object only while it sits at its resting y. Example: with rest y 0
                // and chooseAddY 20, the first call moves it to 20; a second call sees 20 and
                // leaves it there.
                if (myinitpos.y == chooseAddYObj.transform.localPosition.y)
                {
                    if (chooseAddYObj != null)
                    {
                        chooseAddYObj.transform.localPosition = new Vector3(chooseAddYObj.transform.localPosition.x, chooseAddYObj.transform.localPosition.y + chooseAddY, chooseAddYObj.transform.localPosition.z);
                    }
                }
            }

        }
        else if (btntype == btnType.INPUT)
        {
            inputfield.enabled = true;
            inputfield.ActivateInputField();
        }
    }



    /// <summary>
    /// With its own effect, the button hides the shared frame so that only one highlight shows;
    /// otherwise the shared frame follows this transform. Deactivating leaves the shared frame
    /// untouched.
    /// </summary>
    void setChooseUIActive(bool Active)
    {
        if (chooseEffect)
        {
            chooseEffect.SetActive(Active);
            if (Active)
            {
                UIControl.GetInstance().ChooseBtn(null);
            }
        }
        else//没有选中图片特效时，遍历的找 找transform
        {
            if (Active)
            {
                UIControl.GetInstance().ChooseBtn(this.transform);
            }
        }
    }

    /// <summary>
    /// 设置按钮索引 便于直接提取
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="index"></param>
    public void SetBtnIndex(int x, int y, int index)
    {
        IndexX = x;
        IndexY = y;
        this.btnIndex = index;
    }

    public int[] GetBtnIndex()
    {
        return new int[] { IndexX, IndexY };
    }

    public void SetMyControlUITV(ControlUITV uitv, float scrollX, float scrollY)
    {
        myControlUITV = uitv;

    }
    /// <summary>
    ///执行事件选择按钮
    /// </summary>
    /// <returns></returns>
    public bool openChoosePanel()
    {
        bool isopen = false;
        //显示选中特效
        setChooseUIActive(true);
        // The opened state shows choosep and hides Sprite and Sprite (1) under the effect;
        // CloseChoosePanel reverses exactly these toggles.
        if (chooseEffect != null && chooseEffect.transform.FindChild("choosep"))
        {
            chooseEffect.transform.FindChild("choosep").gameObject.SetActive(true);
            if (chooseEffect.transform.FindChild("Sprite (1)"))
            {
                chooseEffect.transform.FindChild("Sprite (1)").gameObject.SetActive(false);
            }
            if (chooseEffect.transform.FindChild("Sprite"))
            {
                chooseEffect.transform.FindChild("Sprite").gameObject.SetActive(false);
            }
        }
        // NOChoosePanel is a direct child of the button: hidden while opened, shown again on
        // close.
        if (transform.FindChild("NOChoosePanel"))
        {
            if (transform.FindChild("NOChoosePanel").gameObject.activeSelf)
            {
                transform.FindChild("NOChoosePanel").gameObject.SetActive(false);
            }

        }
        return isopen;
    }
    /// <summary>
    /// 关闭选择按钮
    /// </summary>
    public void CloseChoosePanel()
    {
        if (chooseEffect != null && chooseEffect.transform.FindChild("choosep"))
        {
            chooseEffect.transform.FindChild("choosep").gameObject.SetActive(false);
            if (chooseEffect.transform.FindChild("Sprite (1)"))
            {
                chooseEffect.transform.FindChild("Sprite (1)").gameObject.SetActive(true);
            }
            if (chooseEffect.transform.FindChild("Sprite"))
            {
                chooseEffect.transform.FindChild("Sprite").gameObject.SetActive(true);
            }

        }

        if (transform.FindChild("NOChoosePanel"))
        {
            if (!transform.FindChild("NOChoosePanel").gameObject.activeSelf)
            {
                transform.FindChild("NOChoosePanel").gameObject.SetActive(true);
            }
        }
    }





}
