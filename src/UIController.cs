/*
 * Holds inspector-assigned references to a panel's widgets, found by object name, and drives the
 * panel's open, close and hide lifecycle. Initialize replaces marked texts, runs the script's
 * Initialize, and then starts the panel hidden. Open, Close and Hide update visible and call their
 * delegate, then either set the Show flag on openAnimator or toggle the GameObject at once. With
 * an animator, deactivation waits until UIAnimatorEvent reports a state exit through
 * OnAnimationEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LuaInterface;

// UI组件界面数据脚本，作用是在Editor控制界面UI组件的各种引用从而避免通过代码搜索等方式以及方便于处理界面生命周期事件回调等行为，当前采用the direct inspector的方式构建界面
// PS：一个界面功能中不应该有多个场景，否则界面都很难做管理，所以每个界面中的GameObject不应该有Transform上引用的同一个Parent对象
public class UIController : LuaBehaviour
{
    private const char TextToken = '@';

    public bool usePreviousStack = false;
    public Animator openAnimator;

    public GameObject[] gameObjects;
    public Canvas[] canvases;
    public Image[] images;
    public Text[] texts;
    public RawImage[] rowImages;
    public InputField[] inputFields;
    public UIDropdown[] dropdowns;
    public Slider[] sliders;
    public UIScrollContent[] scrollContents;
    public UIEvent[] events;
    public Toggle[] toggles;

    private Canvas _Canvas;
    /// <summary>
    /// Fetched lazily on first read and then cached.
    /// </summary>
    public Canvas canvas
    {
        get
        {
            if(_Canvas == null)
            {
                _Canvas = GetComponent<Canvas>();
            }

            return _Canvas;
        }
    }

    public GameObject gameObjct
    {
        get
        {
            return gameObject;
        }
    }

    public new Transform transform
    {
        get
        {
            return base.transform;
        }
    }

    /// <summary>
    /// A linear search in which the first exact, case-sensitive name match wins. Destroyed or empty
    /// slots are skipped, and a null array or no match gives null. Every other Find method follows
    /// the same rule on its own array.
    /// </summary>
    public GameObject FindGameObject(string name)
    {
        if(gameObjects != null)
        {
            for(int i = 0; i < gameObjects.Length; i++)
            {
                if(gameObjects[i] && gameObjects[i].name.Equals(name))
                {
                    return gameObjects[i];
                }
            }
        }

        return null;
    }

    public Canvas FindCanvase(string name)
    {
        if(canvases != null)
        {
            for(int i = 0; i < canvases.Length; i++)
            {
                if(canvases[i] && canvases[i].name.Equals(name))
                {
                    return canvases[i];
                }
            }
        }

        return null;
    }

    public Image FindImage(string name)
    {
        if(images != null)
        {
            for(int i = 0; i < images.Length; i++)
            {
                if(images[i] && images[i].name.Equals(name))
                {
                    return images[i];
                }
            }
        }

        return null;
    }

    public Text FindText(string name)
    {
        if(texts != null)
        {
            for(int i = 0; i < texts.Length; i++)
            {
                if(texts[i] && texts[i].name.Equals(name))
                {
                    return texts[i];
                }
            }
        }

        return null;
    }

    public RawImage FindRawImage(string name)
    {
        if(rowImages != null)
        {
            for(int i = 0; i < rowImages.Length; i++)
            {
                if(rowImages[i] && rowImages[i].name.Equals(name))
                {
                    return rowImages[i];
                }
            }
        }

        return null;
    }

    public InputField FindInputField(string name)
    {
        if(inputFields != null)
        {
            for(int i = 0; i < inputFields.Length; i++)
            {
                if(inputFields[i] && inputFields[i].name.Equals(name))
                {
                    return inputFields[i];
                }
            }
        }

        return null;
    }

    public UIDropdown FindDropdown(string name)
    {
        if(dropdowns != null)
        {
            for(int i = 0; i < dropdowns.Length; i++)
            {
                if(dropdowns[i] && dropdowns[i].name.Equals(name))
                {
                    return dropdowns[i];
                }
            }
        }

        return null;
    }

    public Slider FindSlider(string name)
    {
        if(sliders != null)
        {
            for(int i = 0; i < sliders.Length; i++)
            {
                if(sliders[i] && sliders[i].name.Equals(name))
                {
                    return sliders[i];
                }
            }
        }

        return null;
    }

    public UIScrollContent FindScrollContent(string name)
    {
        if(scrollContents != null)
        {
            for(int i = 0; i < scrollContents.Length; i++)
            {
                if(scrollContents[i] && scrollContents[i].name.Equals(name))
                {
                    return scrollContents[i];
                }
            }
        }

        return null;
    }

    public UIEvent FindEvent(string name)
    {
        if(events != null)
        {
            for(int i = 0; i < events.Length; i++)
            {
                if(events[i] && events[i].name.Equals(name))
                {
                    return events[i];
                }
            }
        }

        return null;
    }

    public Toggle FindToggle(string name)
    {
        if(toggles != null)
        {
            for(int i = 0; i < toggles.Length; i++)
            {
                if(toggles[i] && toggles[i].name.Equals(name))
                {
                    return toggles[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returning false from onClose cancels the close and leaves the panel visible.
    /// </summary>
    public delegate bool OnClose(params object[] args);
    public OnClose onClose;

    public delegate void OnHide(bool visible);
    /// <summary>
    /// onHide gets the new visible value on every Hide call. onVisible gets it on every
    /// UpdateActive, just before the object is activated or deactivated.
    /// </summary>
    public OnHide onHide;
    public OnHide onVisible;

    /// <summary>
    /// Returning false from onOpen still marks the panel visible and active but skips the Show
    /// animation, and Open then returns false.
    /// </summary>
    public delegate bool OnOpen(params object[] args);
    public OnOpen onOpen;

    public bool visible { get; private set; }

    /// <summary>
    /// Hashes of the animator's Show and Hide parameters; only Show is set in this class.
    /// </summary>
    public static int AnimatorNameHash_Show = Animator.StringToHash("Show");
    public static int AnimatorNameHash_Hide = Animator.StringToHash("Hide");

    object uiBehaviour = null;

    /// <summary>
    /// Text replacement runs first, so the script's Initialize sees the final strings. An exception
    /// in the script is logged, and the panel still ends up hidden and inactive.
    /// </summary>
    public void Initialize(string scriptName)
    {
        ReplaceUIText();

        try
        {
            DoFunction("Initialize", gameObjct);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }

        visible = false;
        UpdateActive();
    }

    /// <summary>
    /// Opening a panel that is already visible, or whose object is gone, does nothing and reports
    /// success.
    /// </summary>
    public bool Open(params object[] args)
    {
        if(gameObject == null)
        {
            return true;
        }

        if(visible)
        {
            return true;
        }

        bool shouldActive = true;

        try
        {
            if(onOpen != null)
            {
                shouldActive = onOpen(args);
            }
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }

        // Visibility and activation happen even if onOpen refused or threw. A thrown exception
        // leaves shouldActive true, so the animation still plays.
        visible = true;
        UpdateActive();

        if(shouldActive == false)
        {
            return false;
        }

        // The object is activated before the Show flag is set, because an Animator on an inactive
        // object doesn't play.
        if(openAnimator)
        {
            openAnimator.SetBool(AnimatorNameHash_Show, visible);
        }

        return true;
    }

    public void Close(params object[] args)
    {
        if(gameObject == null)
        {
            return;
        }

        if(!visible)
        {
            return;
        }

        // visible is cleared before onClose runs, so the delegate already sees the panel as
        // closing; a refusal restores it.
        visible = false;
        bool shouldActive = true;

        try
        {
            if(onClose != null)
            {
                shouldActive = onClose(args);
            }
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }

        // An exception in onClose leaves shouldActive true, so the close goes ahead.
        if(!shouldActive)
        {
            visible = true;
            return;
        }

        // With an animator, the object stays active until the transition ends and OnAnimationEnd
        // deactivates it. Without one, it is deactivated now.
        if(openAnimator)
        {
            openAnimator.SetBool(AnimatorNameHash_Show, visible);
        }
        else
        {
            UpdateActive();
        }
    }

    /// <summary>
    /// Unlike Open and Close, Hide doesn't check the current state, and its delegate can't veto.
    /// True hides the panel and false shows it.
    /// </summary>
    public void Hide(bool value)
    {
        if(value)
        {
            visible = false;

            if(onHide != null)
            {
                onHide(visible);
            }

            if(openAnimator)
            {
                openAnimator.SetBool(AnimatorNameHash_Show, visible);
            }
            else
            {
                UpdateActive();
            }
        }
        else
        {
            visible = true;

            if(onHide != null)
            {
                onHide(visible);
            }

            // When showing, the object is activated before the animator flag is set, as in Open.
            UpdateActive();

            if(openAnimator)
            {
                openAnimator.SetBool(AnimatorNameHash_Show, visible);
            }
        }
    }

    /// <summary>
    /// Any state exit on the animator lands here and only syncs activation with visible, so exits
    /// during a Show transition leave the panel active.
    /// </summary>
    public void OnAnimationEnd(AnimatorStateInfo stateInfo)
    {
        UpdateActive();
    }

    void UpdateActive()
    {
        if(onVisible != null)
        {
            onVisible(visible);
        }
        gameObject.SetActive(visible);
    }

    void ReplaceUIText()
    {
        Text[] uiTexts = GetComponentsInChildren<Text>(true);

        if(uiTexts != null)
        {
            for(int i = 0; i < uiTexts.Length; i++)
            {
                // 因为@ ID @的形式最小占用的字符数为3个，所以跳过文本长度小于3的检测
                if(uiTexts[i].text.Length < 3)
                {
                    continue;
                }

                // 检测是不是静态文本替换类型的标记方式
                if(uiTexts[i].text[0] != TextToken)
                {
                    continue;
                }

                // 检测是不是静态文本替换类型的标记方式
                if(uiTexts[i].text[uiTexts[i].text.Length - 1] != TextToken)
                {
                    continue;
                }

                uint textId = 0;

                if(!uint.TryParse(uiTexts[i].text.Substring(1, uiTexts[i].text.Length - 2), out textId))
                {
                    continue;
                }

                // A result that isn't a string becomes null through the as cast.
                uiTexts[i].text = Lua.DoFunction("Text", "Get", textId)[0] as string;
            }
        }
    }
}
