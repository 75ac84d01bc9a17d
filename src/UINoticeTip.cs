/*
 * Shows a full-screen FairyGUI notice window with one or two buttons, handing the texts and click
 * handlers to the UINoticeTipComponent found inside the window's content. The window is built
 * once, either by InitWind or on the first read of Wind, and after that each Show method only
 * makes it visible and wraps the caller's handlers so the relevant buttons hide it again.
 * LastClickIndex and isDone let coroutine code wait for an answer; within this class only
 * ShowOneButtonTip writes LastClickIndex, resetting it to -1.
 */
using System;
using FairyGUI;
using System.Collections;
using UnityEngine;
using XLua;

[Hotfix]
[LuaCallCSharp(GenFlag.No)]
public class UINoticeTip : MonoSingleton<UINoticeTip>
{
    private GObject objWind;

    private UINoticeTipComponent m_NoticeTipComponent;

    public static int LastClickIndex { get; internal set; }

    private Window _win;
    /// <summary>
    /// Builds the window on first read but skips MakeFullScreen and the initial Show. Once it
    /// exists, InitWind's null check skips its own setup, so InitWind must run before any read of
    /// Wind for the window to be full-screen.
    /// </summary>
    public Window Wind
    {
        get
        {
            if (_win == null)
            {
                _win = new Window();
                // If the child is not a UINoticeTipComponent, the as-cast leaves the field null,
                // and the Show methods then display the window without filling it.
                _win.contentPane = FairyGUI.UIPackage.CreateObject(ComponentExts.VersionUpdate, "UINoticeTipWind").asCom;
                
                //获取_win上面的子节点
                m_NoticeTipComponent = _win.contentPane.GetChild("UINoticeTipComponent") as UINoticeTipComponent;
            }
            return _win;
        }
    }


    void Awake()
    {
    }
    public void InitWind()
    {
        if (_win == null)
        {
            _win = new Window();
            _win.contentPane = FairyGUI.UIPackage.CreateObject(ComponentExts.VersionUpdate, "UINoticeTipWind").asCom;
            //获取_win上面的子节点
            m_NoticeTipComponent = _win.contentPane.GetChild("UINoticeTipComponent") as UINoticeTipComponent;

            _win.MakeFullScreen();

            // Show adds the window to the stage and the next line hides it at once, so the window
            // starts out added but invisible.
            _win.Show();
            _win.visible = false;
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    private void onClickClose(EventContext context)
    {
        //关闭窗口
        Close();
    }

    public void Close()
    {
        Wind.visible = false;
    }
    /// <summary>
    /// 单按钮提示
    /// </summary>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="btnText"></param>
    /// <param name="callback"></param>
    public void ShowOneButtonTip(string title, string content, string btnText, EventCallback0 callback, EventCallback0 callClose = null)
    {
        // Marks the answer as pending, so isDone and WaitForResponse report false until
        // LastClickIndex is set again.
        LastClickIndex = -1;
        Wind.visible = true;
        Wind.Show();
        if (m_NoticeTipComponent != null)
        {

            Logger.Log($"ShowOneButtonTip use {System.DateTime.Now}ms");
            // Both branches close the window after the button handler runs. Without callClose, the
            // close path only logs the time before closing.
            if (callClose ==null)
            {
                
                m_NoticeTipComponent.ShowOneButtonTip(title, content, btnText, () => {
                    if (callback != null)
                        callback();
                    Close();
                }, () => {
                    Logger.Log($"m_NoticeTipComponent ShowOneButtonTip use {System.DateTime.Now}ms");
                    Close();
                });
            }
            else
            {
                m_NoticeTipComponent.ShowOneButtonTip(title, content, btnText, () => {
                    if (callback != null)
                        callback();
                    Close();
                }, () => {
                    callClose();
                    Close();
                });
            }
        }
    }

    /// <summary>
    /// 双按钮提示
    /// </summary>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="btnText1"></param>
    /// <param name="btnText2"></param>
    /// <param name="callback1"></param>
    /// <param name="callback2"></param>
    public void ShowTwoButtonTip(string title, string content, string btnText1, string btnText2, EventCallback0 callback1, EventCallback0 callback2, EventCallback0 callClose = null)
    {
        Wind.visible = true;
        Wind.Show();
        if(m_NoticeTipComponent != null)
        {
            if(callClose == null)
            {
                // Here callback1 and callback2 are passed unwrapped, so this class hides the
                // window only on the close path.
                m_NoticeTipComponent.ShowTwoButtonTip(title, content, btnText1, btnText2, callback1, callback2, Close);
            }
            else
            {
                m_NoticeTipComponent.ShowTwoButtonTip(title, content, btnText1, btnText2, callback1, callback2, () => {
                    callClose();
                    Close();
                });
            }

        }


    }

    public void ShowTwoButtonTip(string title, string content, string btnText1, string btnText2, EventCallback0 callback1, EventCallback0 callback2, bool autoClose)
    {
        Wind.visible = true;
        Wind.Show();
        if (m_NoticeTipComponent != null)
        {
            if(autoClose)
            {
                // Delegate combination runs the caller's handler first and then Close. A null
                // handler combined with Close becomes just Close.
                callback1 += Close;
                callback2 += Close;
            }
            m_NoticeTipComponent.ShowTwoButtonTip(title, content, btnText1, btnText2, callback1, callback2);
        }
            

    }

    public void HideTip()
    {
    }

    [BlackList]
    public IEnumerator WaitForResponse()
    {
        // Yields each frame until LastClickIndex leaves -1. As a static int it starts at 0, so
        // before any tip is shown the wait ends at once.
        yield return new WaitUntil(() => { return LastClickIndex != -1; });
    }

    public float progress { get { return 0; } }
    /// <summary>
    /// The setter discards assignments, so isDone follows LastClickIndex alone.
    /// </summary>
    public bool isDone { get { return LastClickIndex != -1; } set{} }

    public override void Dispose()
    {
        base.Dispose();
    }
}
