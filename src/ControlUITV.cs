using System;
using UnityEngine;

/// <summary>
/// TV-remote focus of one panel. It owns a table of TVBtns (buttons), moves the focus (nowBtn)
/// with the arrow keys, clicks it with OK and runs the back key. Only the controller that
/// UIControl shows (UIControl.NowShowControlUITV) reacts to keys, and none while
/// UIControl.CanResponseKeyControlUITV is false. Keys are read in Update and delays use real time,
/// so it works while the game is paused (Time.timeScale 0).
///
/// Table: btnIndex is the 1-based position in buttons. A table set up by refreshButtonsTable is a
/// grid, row by row, xNum columns wide. A table set in the scene uses the IndexX/IndexY the scene
/// gave its buttons; if it gave none, the table is one line that left/right and also up/down walk
/// along (up/down only when no upControl/upAction or downControl/downAction is set for that way).
/// A cell may be empty (null) and the same button may fill several cells.
/// </summary>
public class ControlUITV : MonoBehaviour
{
    /// <summary>Set from the config text (cyber=1).</summary>
    public static bool iscyber;

    public TVBtn[] buttons = new TVBtn[0];
    public TVBtn nowBtn;
    //返回键点击的按钮(没有 backAction 时)
    public TVBtn backBtn;
    //上下到边时交给的控制器
    public ControlUITV upControl;
    public ControlUITV downControl;
    //回到此面板时只重新选中原来的按钮
    public bool isGetOldBut;
    public Action onAddOtherUI;
    public Action onPanelBack;
    //上下到边、返回键的动作, 参数是当前按钮
    public Action<object> upAction;
    public Action<object> downAction;
    public Action<object> backAction;
    /// <summary>
    /// The controller this one is entered from inside the same panel (set in the inspector);
    /// UIControl.changeUIInPanel does not push when that one is on top. Unset, UIControl reads it
    /// as the panel itself.
    /// </summary>
    public ControlUITV fromUI;

    // cell positions of the table's slots, and the table they were made for
    TVBtn[] layoutOf;
    int[] cellX = new int[0];
    int[] cellY = new int[0];
    bool listLayout;

    // slot of nowBtn (a button filling several cells is followed by the cell it was reached in)
    int nowCell = -1;
    // OK and back do nothing before this real time
    float openClickTime;
    // frame in which this controller became the shown one: that frame's key belongs to whoever
    // showed it, so it is not handled here as well
    int shownFrame = -1;

    /// <summary>Input.GetKeyDown for the box's channel.</summary>
    public static bool GetKeyDownForChannel(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }

    void OnEnable()
    {
        MarkShown();
    }

    void Update()
    {
        if (UIControl.NowShowControlUITV != this || !UIControl.CanResponseKeyControlUITV)
        {
            return;
        }
        if (shownFrame == Time.frameCount)
        {
            return;
        }
        bool up = GetKeyDownForChannel(KeyCode.UpArrow);
        bool down = GetKeyDownForChannel(KeyCode.DownArrow);
        bool left = GetKeyDownForChannel(KeyCode.LeftArrow);
        bool right = GetKeyDownForChannel(KeyCode.RightArrow);
        bool ok = GetKeyDownForChannel(KeyCode.Return) || GetKeyDownForChannel(UIControl.DPAD_CENTER)
            || GetKeyDownForChannel(KeyCode.JoystickButton0);
        bool back = GetKeyDownForChannel(KeyCode.Escape) || GetKeyDownForChannel(KeyCode.JoystickButton1);

        if (back)
        {
            Back();
        }
        else if (ok || ((up || down || left || right) && nowBtn != null && nowBtn.IsAnyKey))
        {
            Click();
        }
        else if (up)
        {
            Move(0, -1);
        }
        else if (down)
        {
            Move(0, 1);
        }
        else if (left)
        {
            Move(-1, 0);
        }
        else if (right)
        {
            Move(1, 0);
        }
    }

    /// <summary>
    /// Stamps every button of the table (its controller and indices) and chooses nowBtn: the
    /// current one if it is still in the table and active (and choosable, unless nothing else is);
    /// else the first active choosable button; else the current one if in the table; else the
    /// first active, then the first non-empty cell. It is highlighted only when this controller is
    /// the shown one. Works on an inactive object (no coroutine).
    /// </summary>
    public void refresh()
    {
        EnsureLayout();
        Stamp();
        ApplyChoice(PickCell());
        if (UIControl.NowShowControlUITV == this)
        {
            MarkShown();
        }
    }

    /// <summary>
    /// Replaces the table by btns (count is its length), laid out row by row xNum wide (rows
    /// follow from count, so yNum only documents the shape), then refreshes. The scroll
    /// values are not used.
    /// </summary>
    public void refreshButtonsTable(TVBtn[] btns, int count, int xNum, int yNum = 0, float scrollX = 0, float scrollY = 0)
    {
        buttons = btns;
        layoutOf = btns;
        listLayout = false;
        cellX = new int[count];
        cellY = new int[count];
        for (int i = 0; i < count; i++)
        {
            cellX[i] = i % xNum;
            cellY[i] = i / xNum;
        }
        refresh();
    }

    /// <summary>OK and back are ignored for the next seconds of real time.</summary>
    public void setOnOpenClickTime(float seconds)
    {
        openClickTime = Time.realtimeSinceStartup + seconds;
        MarkShown();
    }

    /// <summary>
    /// Focuses btn whether or not it is choosable (canchoose only limits arrow moves). It is
    /// highlighted when this controller is the shown one; otherwise when it is shown next.
    /// </summary>
    public void ChangeChooseBtn(TVBtn btn)
    {
        EnsureLayout();
        int cell = CellOf(btn);
        SetNow(cell, btn, UIControl.NowShowControlUITV == this);
    }

    /// <summary>
    /// Focuses the button at 1-based table position btnIndex. An index with no button (0, out of
    /// range, empty cell) only makes sure something is focused.
    /// </summary>
    public void ChangeChooseBtn(int btnIndex)
    {
        EnsureLayout();
        if (btnIndex < 1 || btnIndex > buttons.Length || buttons[btnIndex - 1] == null)
        {
            if (nowBtn == null || CellOf(nowBtn) < 0)
            {
                ApplyChoice(PickCell());
            }
            return;
        }
        SetNow(btnIndex - 1, buttons[btnIndex - 1], UIControl.NowShowControlUITV == this);
    }

    /// <summary>
    /// Hands the keys to target through UIControl.changeUIInPanel at once. seconds (0 from every
    /// caller) and flag are not used.
    /// </summary>
    public void WaitForTimesChangeUiInPanel(float seconds, ControlUITV target, bool flag)
    {
        HandOff(target);
    }

    /// <summary>
    /// true: highlights nowBtn (choosing one first if there is none usable), for a panel that
    /// became visible without being added again; false: removes the highlight.
    /// </summary>
    public void showChooseBtn(bool show)
    {
        bool shown = UIControl.NowShowControlUITV == this;
        if (show)
        {
            EnsureLayout();
            Stamp();
            int cell = PickCell();
            SetNow(cell, cell >= 0 ? buttons[cell] : nowBtn, false);
            if (nowBtn != null)
            {
                nowBtn.Choose(true);
            }
            else if (shown)
            {
                UIControl.GetInstance().ChooseBtn(null);
            }
            MarkShown();
        }
        else
        {
            if (nowBtn != null)
            {
                nowBtn.Choose(false);
            }
            if (shown)
            {
                UIControl.GetInstance().ChooseBtn(null);
            }
        }
    }

    void HandOff(ControlUITV target)
    {
        if (target == this)
        {
            return;
        }
        if (nowBtn != null)
        {
            nowBtn.Choose(false);
        }
        UIControl.GetInstance().changeUIInPanel(target.gameObject);
    }

    void MarkShown()
    {
        shownFrame = Time.frameCount;
    }

    void Click()
    {
        if (Time.realtimeSinceStartup < openClickTime)
        {
            return;
        }
        if (nowBtn != null && nowBtn.gameObject.activeInHierarchy)
        {
            nowBtn.tvOnClick();
        }
    }

    void Back()
    {
        if (Time.realtimeSinceStartup < openClickTime)
        {
            return;
        }
        if (backAction != null)
        {
            backAction(nowBtn);
        }
        else if (backBtn != null && backBtn.gameObject.activeInHierarchy)
        {
            backBtn.tvOnClick();
        }
    }

    void Move(int dx, int dy)
    {
        EnsureLayout();
        int cell = CellOf(nowBtn);
        if (cell < 0)
        {
            int first = FirstUsable();
            if (first >= 0)
            {
                SetNow(first, buttons[first], true);
            }
            else
            {
                Edge(dy);
            }
            return;
        }

        //指定的按钮 (1-based btnIndex)
        int appoint = dx < 0 ? nowBtn.AppointLeftBtn : dx > 0 ? nowBtn.AppointRightBtn
            : dy < 0 ? nowBtn.AppointUpBtn : nowBtn.AppointDownBtn;
        if (appoint > 0 && appoint <= buttons.Length && Usable(buttons[appoint - 1]) && buttons[appoint - 1] != nowBtn)
        {
            SetNow(appoint - 1, buttons[appoint - 1], true);
            return;
        }

        int sx = dx;
        int sy = dy;
        if (listLayout && dy != 0 && !HasHandOff(dy))
        {
            sx = dy;
            sy = 0;
        }
        int next = Step(cell, sx, sy, false);
        if (next < 0 && nowBtn.canEndToEnd)
        {
            next = Step(cell, sx, sy, true);
        }
        if (next >= 0)
        {
            SetNow(next, buttons[next], true);
        }
        else
        {
            Edge(dy);
        }
    }

    bool HasHandOff(int dy)
    {
        return dy < 0 ? (upControl != null || upAction != null) : (downControl != null || downAction != null);
    }

    // up/down past the edge of the table
    void Edge(int dy)
    {
        if (dy < 0)
        {
            if (upControl != null)
            {
                HandOff(upControl);
            }
            else if (upAction != null)
            {
                upAction(nowBtn);
            }
        }
        else if (dy > 0)
        {
            if (downControl != null)
            {
                HandOff(downControl);
            }
            else if (downAction != null)
            {
                downAction(nowBtn);
            }
        }
    }

    /// <summary>
    /// The usable cell one step from cell in direction (dx, dy). Left/right stay in the row and take
    /// the nearest cell ahead; up/down take, among the rows ahead, the cell closest to the column
    /// (same column first), then the nearest row. With wrap, the one farthest back instead. Cells
    /// holding the current button are skipped. -1 when there is none.
    /// </summary>
    int Step(int cell, int dx, int dy, bool wrap)
    {
        int px = cellX[cell];
        int py = cellY[cell];
        int best = -1;
        int bestSide = 0;
        int bestAlong = 0;
        for (int j = 0; j < buttons.Length; j++)
        {
            if (j == cell || !Usable(buttons[j]) || buttons[j] == nowBtn)
            {
                continue;
            }
            int along = dx != 0 ? (cellX[j] - px) * dx : (cellY[j] - py) * dy;
            int side = dx != 0 ? Math.Abs(cellY[j] - py) : Math.Abs(cellX[j] - px);
            if (dx != 0 && side != 0)
            {
                continue;
            }
            if (wrap)
            {
                along = dx != 0 ? cellX[j] * dx : cellY[j] * dy;
            }
            else if (along <= 0)
            {
                continue;
            }
            if (best < 0 || side < bestSide || (side == bestSide && along < bestAlong))
            {
                best = j;
                bestSide = side;
                bestAlong = along;
            }
        }
        return best;
    }

    static bool Usable(TVBtn b)
    {
        return b != null && b.canchoose && b.gameObject.activeInHierarchy;
    }

    int FirstUsable()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (Usable(buttons[i]))
            {
                return i;
            }
        }
        return -1;
    }

    // slot of btn: the remembered cell if it still holds btn, else its first cell, else -1
    int CellOf(TVBtn btn)
    {
        if (btn == null)
        {
            return -1;
        }
        if (nowCell >= 0 && nowCell < buttons.Length && buttons[nowCell] == btn)
        {
            return nowCell;
        }
        return Array.IndexOf(buttons, btn);
    }

    int PickCell()
    {
        int cell = CellOf(nowBtn);
        if (cell >= 0 && nowBtn.gameObject.activeInHierarchy && (nowBtn.canchoose || FirstUsable() < 0))
        {
            return cell;
        }
        int first = FirstUsable();
        if (first >= 0)
        {
            return first;
        }
        if (cell >= 0)
        {
            return cell;
        }
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null && buttons[i].gameObject.activeInHierarchy)
            {
                return i;
            }
        }
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                return i;
            }
        }
        return -1;
    }

    void ApplyChoice(int cell)
    {
        bool shown = UIControl.NowShowControlUITV == this;
        if (cell >= 0)
        {
            SetNow(cell, buttons[cell], shown);
            return;
        }
        if (nowBtn != null && CellOf(nowBtn) < 0)
        {
            nowBtn.Choose(false);
            nowBtn = null;
        }
        nowCell = -1;
        if (shown)
        {
            UIControl.GetInstance().ChooseBtn(null);
        }
    }

    void SetNow(int cell, TVBtn btn, bool highlight)
    {
        if (nowBtn != null && nowBtn != btn)
        {
            nowBtn.Choose(false);
        }
        nowBtn = btn;
        nowCell = cell;
        if (highlight && btn != null)
        {
            btn.Choose(true);
        }
    }

    void Stamp()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                buttons[i].SetMyControlUITV(this, 0, 0);
                buttons[i].SetBtnIndex(cellX[i], cellY[i], i + 1);
            }
        }
    }

    // Lays out a table that was set from outside (scene or assignment): by the buttons' own
    // IndexX/IndexY if the scene gave any, else as one line. Kept while the same array is used, so
    // replacing a cell keeps its place.
    void EnsureLayout()
    {
        if (buttons == layoutOf && cellX.Length == buttons.Length)
        {
            return;
        }
        layoutOf = buttons;
        int n = buttons.Length;
        cellX = new int[n];
        cellY = new int[n];
        bool placed = false;
        foreach (TVBtn b in buttons)
        {
            if (b != null && (b.IndexX != 0 || b.IndexY != 0))
            {
                placed = true;
            }
        }
        listLayout = !placed;
        for (int i = 0; i < n; i++)
        {
            if (placed && buttons[i] != null)
            {
                cellX[i] = buttons[i].IndexX;
                cellY[i] = buttons[i].IndexY;
            }
            else
            {
                cellX[i] = i;
                cellY[i] = 0;
            }
        }
    }
}
