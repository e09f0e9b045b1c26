/*
 * Each frame, shows startup progress based on Artifact.state: a version-check message with the
 * slider hidden, or Lua loading progress with slider and formatted text; other states leave the UI
 * as it was.
 */
using UnityEngine;
using UnityEngine.UI;


using GameUtils;

public class UIWait : MonoBehaviour
{
    public Slider slider_Progress;
    public Text text_Progress;

    void Update()
    {
        switch (Artifact.state)
        {
            case Artifact.EState.RMSInitializing:
                slider_Progress.gameObject.SetActive(false);
                text_Progress.text = ConstString.Inst.CheckingVersion;
                break;
            case Artifact.EState.LuaInitializing:
                // The slider stays hidden while Lua progress is exactly zero.
                slider_Progress.gameObject.SetActive(CGResource.luaProgress != 0f);
                slider_Progress.value = CGResource.luaProgress;
                text_Progress.text = string.Format(ConstString.Inst.GameLoading, CGResource.luaProgress);
                break;
        }
    }
}
