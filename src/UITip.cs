/*
 * Drives a uGUI tip panel supplied through UIGameObject, filling a title, a message and one or two
 * buttons, and reports which button was pressed. Setting UIGameObject looks up the child objects
 * by fixed paths and resets the view. Each Show method then calls ResetView(true), fills the texts
 * and binds click listeners through BindCallback. A click hides the panel, runs the caller's
 * action and stores the button's index in the static LastClickIndex, which WaitForResponse and
 * isDone poll; -1 means an answer is still pending.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
[LuaCallCSharp(GenFlag.No)]
public class UITip : MonoSingleton<UITip>
{
    private GameObject go;
    private TMPro.TextMeshProUGUI titleText;
    private TMPro.TextMeshProUGUI noticeText;
    private TMPro.TextMeshProUGUI buttonOneText;
    private TMPro.TextMeshProUGUI buttonTwoText;
    private Button buttonOne;
    private Button buttonTwo;
    private Button buttonCreate;
    private GameObject buttonOneGo;
    private GameObject buttonTwoGo;
    private GameObject buttonCreateGo;

    private GameObject noticeCmp;
    private GameObject createCmp;
    private GameObject awardCmp;
    private GameObject obtainCmp;

    public static int LastClickIndex { get; protected set; }

    public bool IsShowing { get; protected set; }

    public GameObject UIGameObject
    {
        get
        {
            return go;
        }
        set
        {
            // Assigning the same object again is ignored, so the lookups rerun only when the panel
            // object changes. Assigning null stores null and leaves the cached children as they
            // were.
            if (value != go)
            {
                go = value;
                InitGo(go);
            }
        }
    }

    private void InitGo(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Every path must exist under go. Transform.Find returns null for a missing child, the
        // following member access then throws, and the later fields stay unset.
        noticeCmp = go.transform.Find("ContentRoot/CenterRoot/notice_cmp").gameObject;

        createCmp = go.transform.Find("ContentRoot/CenterRoot/create_cmp").gameObject;
        awardCmp = go.transform.Find("ContentRoot/CenterRoot/award_cmp").gameObject;
        obtainCmp = go.transform.Find("ContentRoot/CenterRoot/obtain_cmp").gameObject;

        titleText = go.transform.Find("ContentRoot/CenterRoot/title_text").GetComponent<TMPro.TextMeshProUGUI>();
        noticeText = go.transform.Find("ContentRoot/CenterRoot/notice_cmp/notice_title_text").GetComponent<TMPro.TextMeshProUGUI>();
        buttonOneText = go.transform.Find("ContentRoot/CenterRoot/one_btn/one_text").GetComponent<TMPro.TextMeshProUGUI>();
        buttonTwoText = go.transform.Find("ContentRoot/CenterRoot/two_btn/two_text").GetComponent<TMPro.TextMeshProUGUI>();
        buttonOneGo = go.transform.Find("ContentRoot/CenterRoot/one_btn").gameObject;
        buttonTwoGo = go.transform.Find("ContentRoot/CenterRoot/two_btn").gameObject;
        buttonOne = go.transform.Find("ContentRoot/CenterRoot/one_btn").GetComponent<Button>();
        buttonTwo = go.transform.Find("ContentRoot/CenterRoot/two_btn").GetComponent<Button>();

        buttonCreateGo = go.transform.Find("ContentRoot/CenterRoot/create_btn").gameObject;

        // Applies the current IsShowing to a newly assigned object. A panel swapped in while a tip
        // is open comes up active, with its texts unfilled, its buttons hidden and unbound, and
        // LastClickIndex reset to -1.
        ResetView(IsShowing);
    }

    private void ResetView(bool isShow)
    {
        IsShowing = isShow;
        if (isShow)
        {
            // Only opening clears the answer. Closing keeps it, so BindCallback can record the
            // clicked index after ResetView(false).
            LastClickIndex = -1;
        }

        if (go != null)
        {
            go.SetActive(isShow);

            // Each call returns the panel to a base state, with every button off and without
            // listeners. The Show methods then turn on only what they use, and no handler from an
            // earlier tip survives.
            noticeCmp.SetActive(true);
            buttonOneGo.SetActive(false);
            buttonTwoGo.SetActive(false);
            buttonCreateGo.SetActive(false);

            buttonOne.onClick.RemoveAllListeners();
            buttonTwo.onClick.RemoveAllListeners();

        }
    }

    private void BindCallback(int index, Button button, Action callback)
    {
        // The tip is hidden before the callback and LastClickIndex set after it, so WaitForResponse
        // resumes only once it returns; a new tip the callback shows stays open and waits for its
        // own answer. ResetView(false) removes this listener, so later clicks do nothing.
        button.onClick.AddListener(() =>
        {
            ResetView(false); 
            if (callback != null)
            {
                callback();
            }
            if (!IsShowing)
            {
                LastClickIndex = index;
            }
        });
    }

    /// <summary>
    /// 单按钮提示
    /// </summary>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="btnText"></param>
    /// <param name="callback"></param>
    public void ShowOneButtonTip(string title, string content, string btnText, Action callback)
    {
        if (go == null)
        {
            Logger.LogError("You should set UIGameObject first!");
            return;
        }

        ResetView(true);

        buttonTwoGo.SetActive(true);
        // The single button reuses buttonTwo, centred at x 0, and ShowTwoButtonTip moves it to x
        // 150. Index 0 here means this button, while in the two-button layout 0 means buttonOne.
        buttonTwoGo.transform.localPosition = new Vector3(0, -280, 0);
        titleText.text = title;
        noticeText.text = content;
        buttonTwoText.text = btnText;
        BindCallback(0, buttonTwo, callback);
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
    public void ShowTwoButtonTip(string title, string content, string btnText1, string btnText2, Action callback1, Action callback2)
    {
        if (go == null)
        {
            Logger.LogError("You should set UIGameObject first!");
            return;
        }
        ResetView(true);

        buttonOneGo.SetActive(true);
        buttonTwoGo.SetActive(true);

        titleText.text = title;
        noticeText.text = content;
        buttonOneText.text = btnText1;
        buttonTwoText.text = btnText2;
        buttonTwoGo.transform.localPosition = new Vector3(150, -280, 0);


        // buttonOne keeps the position set in the panel object, since only buttonTwo is
        // repositioned.
        BindCallback(0, buttonOne, callback1);
        BindCallback(1, buttonTwo, callback2);
    }

    public void HideTip()
    {
        // Deactivates the object without touching IsShowing or LastClickIndex, so a pending
        // WaitForResponse keeps waiting.
        if (go != null)
        {
            go.SetActive(false);
        }
    }

    [BlackList]
    public IEnumerator WaitForResponse()
    {
        yield return new WaitUntil(() => { return LastClickIndex != -1; });
    }

    public float progress { get { return 0; } }
    /// <summary>
    /// Unlike WaitForResponse, this reports false while no panel object is set, even when
    /// LastClickIndex is not -1.
    /// </summary>
    public bool isDone { get { return go != null && LastClickIndex != -1; } }

    public override void Dispose()
    {
        // Destroys the assigned panel object before the base singleton teardown.
        if (go != null)
        {
            GameObject.Destroy(go);
        }
        base.Dispose();
    }
}
