/*
 * Singleton coordinator for remote-control UI navigation. It keeps a stack of ControlUITV panels,
 * whose top is NowShowControlUITV, and one shared selection frame, the canvas child choose, which
 * it moves onto the selected button. Init must run first with the canvas transform; it attaches a
 * MonoComponent whose update hook keeps the frame following its target. addUI pushes a panel,
 * closeUI pops back to the previous one, and the change methods reset the stack before showing a
 * new panel. It also maps world positions onto the canvas plane.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//总体tv控制类 便于快捷管理ui
public class UIControl : PanelBase
{

    /// <summary>
    /// Hosts the per-frame Update and the coroutine used by changeUI, since this class is not a
    /// MonoBehaviour.
    /// </summary>
    MonoComponent mono;

    Transform chooseobj;
    /// <summary>
    /// The last transform passed to ChooseBtn. Hiding the frame does not clear it, so Update keeps
    /// moving the hidden frame along with it.
    /// </summary>
    Transform targettrans;

    //当前显示的控制体
    public static ControlUITV NowShowControlUITV;

    public static bool CanResponseKeyControlUITV = true;



    //键盘控制用 DPAD_CENTER KEYCODE要加10
    public static KeyCode DPAD_CENTER = (KeyCode)10;
    /// <summary>
    /// Static stack shared by all callers; its last element is the panel being navigated.
    /// </summary>
    public static List<ControlUITV> controlList = new List<ControlUITV>();

    Canvas canvas;
    private static UIControl _instance;
    /// <summary>
    /// The instance is created without a transform, so Init must run before ChooseBtn, changeUI or
    /// the other methods that touch chooseobj or mono.
    /// </summary>
    public static UIControl GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UIControl();
        }
        //这里是保证单例
        return _instance;
    }

    //初始化
    public void Init(Transform t)
    {
        transform = t;
        //附上mono控制脚本
        mono = transform.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
        canvas = t.GetComponent<Canvas>();
        chooseobj = t.FindChild("choose");
    }


    void Update()
    {
        // 始终和目标trans一起动
        if (targettrans && chooseobj.position != targettrans.position)
        {
            chooseobj.position = targettrans.position;
        }
    }

    /// <summary>
    /// 坐标转换
    /// </summary>
    /// <param name="worldGo"></param>
    /// <returns></returns>
    public Vector3 WorldToUIPoint(Transform worldGo)
    {
        // Projects through the main camera to screen space, then back out through the canvas
        // camera, keeping the canvas's own z so the point lies on the canvas plane. Without a
        // canvas, it returns Vector3.zero.
        if (canvas)
        {
            Vector3 maincampos = Camera.main.WorldToScreenPoint(worldGo.position);
            Vector3 canvasPoint = canvas.worldCamera.ScreenToWorldPoint(maincampos);
            return new Vector3(canvasPoint.x, canvasPoint.y, canvas.transform.position.z);
        }
        else
        {
            return Vector3.zero;
        }

    }

    public Vector3 WorldToUIPoint(Vector3 worldPos)
    {
        if (canvas)
        {
            Vector3 maincampos = Camera.main.WorldToScreenPoint(worldPos);

            Vector3 canvasPoint = canvas.worldCamera.ScreenToWorldPoint(maincampos);
            return new Vector3(canvasPoint.x, canvasPoint.y, canvas.transform.position.z);
        }
        else
        {
            return Vector3.zero;
        }
    }


    /// <summary>
    /// 添加需要控制的ui
    /// </summary>
    /// <param name="obj"></param>
    public void addUI(GameObject obj)
    {
        //当有的控制ui要打开，将现在显示的btn反选中
        if (NowShowControlUITV && NowShowControlUITV.nowBtn != null)
        {
            NowShowControlUITV.nowBtn.Choose(false);
        }
        // The old button is deselected before the checks below, so it stays deselected even when
        // obj has no ControlUITV or is already current.
        ControlUITV tempui = obj.GetComponent<ControlUITV>();
        if (tempui && NowShowControlUITV != tempui)//保证添加的tempUI 和现在显示的controlUITV不相同
        {
            // Lets the covered panel react before the new one takes over.
            if (NowShowControlUITV && NowShowControlUITV.onAddOtherUI != null)
            {
                NowShowControlUITV.onAddOtherUI();
            }

            //显示最上层的控制面板中对应的按钮是否已经存储 现在需要处理的是 添加返回的操作
            controlList.Add(tempui);

            NowShowControlUITV = tempui;

            tempui.refresh();//此方法是核心方法

            //设置没有物体，就将选择框隐藏
            if (tempui.buttons.Length == 0)
            {
                ChooseBtn(null);
            }
        }
    }

    /// <summary>
    /// 添加 对应删除需要控制的ui
    /// </summary>
    /// <param name="obj"></param>
    public void closeUI(GameObject obj)
    {
        ControlUITV tempui = obj.GetComponent<ControlUITV>();

        // Only closes the top panel; any other panel is ignored. Closing the sole panel leaves no
        // panel shown.
        if (controlList.Count > 0 && controlList[controlList.Count - 1] == tempui)
        {
            controlList.RemoveAt(controlList.Count - 1);//将当前的排除 
            if (controlList.Count == 0)
            {
                NowShowControlUITV = null;
                return;
            }
            ControlUITV lastui = controlList[controlList.Count - 1];//取上一级ui

            lastui.setOnOpenClickTime(0.1f);

            NowShowControlUITV = lastui;

            //返回上一个控制物体 需要获取上次的按钮 如果有按钮 选中 如果没有按钮 什么也不做
            //之所以不changeUI 是因为changeUI需要重置数据


            if (!NowShowControlUITV.isGetOldBut)
            {
                // isGetOldBut chooses between rebuilding the revealed panel and reselecting the
                // button it had before it was covered; with no such button, the frame is hidden.
                NowShowControlUITV.refresh();
            }
            else
            {
                if (NowShowControlUITV.nowBtn != null)
                {
                    NowShowControlUITV.nowBtn.Choose(true);
                }
                else
                {
                    ChooseBtn(null);
                }
            }
            //有返回操作
            if (NowShowControlUITV.onPanelBack != null)
            {
                // Runs after the selection has been restored.
                NowShowControlUITV.onPanelBack();
            }

        }
    }
    /// <summary>
    ///关闭当前(这个所有的界面都不存储了，所有的都是单机界面，因为整个游戏一般来说不需要太多界面，当前界面可以完成所有工作了，或者对单播有影响)
    ///界面并将指定的界面设置成控制面板  obj不能为空
    /// </summary>
    /// <param name="obj"></param>
    public void changeUIImmediatly(GameObject obj)
    {
        // Deselects the button of every stacked panel, empties the stack and hides the frame
        // before installing obj as the only panel.
        foreach (var v in controlList)
        {
            if (v.nowBtn != null)
            {
                v.nowBtn.Choose(false);
            }
        }
        controlList.Clear();

        chooseobj.gameObject.SetActive(false);
        NowShowControlUITV = null;
        ControlUITV tempui = obj.GetComponent<ControlUITV>();
        // NowShowControlUITV is null here, so this check only rejects an obj without a
        // ControlUITV.
        if (tempui && NowShowControlUITV != tempui)//保证添加的tempUI 和现在显示的controlUITV不相同
        {
            controlList.Add(tempui);
            NowShowControlUITV = tempui;
            tempui.refresh();//此方法是核心方法
        }
    }

    /// <summary>
    /// 有面板内 立马 刷新
    /// </summary>
    /// <param name="obj"></param>
    public void changeUIInPanel(GameObject obj)
    {
        // Unlike changeUI, this keeps the stack. Example: with stack [A] and obj B whose fromUI is
        // A, B becomes current but the stack stays [A]; with fromUI unset, the stack becomes [A,
        // B].
        foreach (var v in controlList)
        {
            if (v.nowBtn != null)
            {
                v.nowBtn.Choose(false);
            }
        }
        ControlUITV tempui = obj.GetComponent<ControlUITV>();
        if (tempui && NowShowControlUITV != tempui)//保证添加的tempUI 和现在显示的controlUITV不相同
        {
            ControlUITV fromUI = tempui.fromUI;
            if (fromUI == null)
            {
                fromUI = tempui;
            }

            if (controlList.Count == 0 || controlList[controlList.Count - 1] != fromUI)
            {
                controlList.Add(tempui);
            }

            tempui.setOnOpenClickTime(0.2f);
            NowShowControlUITV = tempui;
            tempui.refresh();//此方法是核心方法

            if (tempui.buttons.Length == 0)
            {
                ChooseBtn(null);
            }
        }
    }

    /// <summary>
    ///关闭当前(这个所有的界面都不存储了，所有的都是单机界面，因为整个游戏一般来说不需要太多界面，当前界面可以完成所有工作了，或者对单播有影响)
    ///界面并将指定的界面设置成控制面板  obj不能为空
    /// </summary>
    /// <param name="obj"></param>
    public void changeUI(GameObject obj)
    {


        foreach (var v in controlList)
        {
            if (v.nowBtn != null)
            {
                v.nowBtn.Choose(false);
            }
        }
        controlList.Clear();

        NowShowControlUITV = null;

        // The new panel is installed after a 0.01 s wait on mono; until then, NowShowControlUITV
        // is null and the stack is empty.
        mono.StartCoroutine(changeUIWaitTime(obj));
    }

    IEnumerator changeUIWaitTime(GameObject obj)
    {
        chooseobj.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.01f);
        ControlUITV tempui = obj.GetComponent<ControlUITV>();

        if (tempui && NowShowControlUITV != tempui)//保证添加的tempUI 和现在显示的controlUITV不相同
        {
            controlList.Add(tempui);
            NowShowControlUITV = tempui;
            tempui.refresh();//此方法是核心方法

            //选择按钮处理
            if (tempui.buttons.Length == 0)
            {
                ChooseBtn(null);
            }
        }
    }

    public void ChooseBtn(Transform trans)
    {
        // Null or a transform that is not activeSelf hides the frame and leaves targettrans as it
        // was; activeSelf ignores inactive parents.
        if (trans == null || !trans.gameObject.activeSelf)
        {
            chooseobj.gameObject.SetActive(false);
        }
        else
        {
            targettrans = trans;
            chooseobj.gameObject.SetActive(true);
            // Jumps at once rather than waiting for the next Update.
            chooseobj.position = trans.position;
        }
    }

}
