#if !UNITY_NEW_UI
using SystemInfo = UnityEngine.SystemInfoEx;
#endif

using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 快捷设置
/// 装备好模型等
/// </summary>
[ExecuteInEditMode]
public class SeqModelSetter : MonoBehaviour
{                
    public int npcId;

    public System.Object m;

    public GameObject tempBody;

    public void Start()
    {
        ReloadBody();
    }

    public void OnDestroy()
    {
        foreach (var item in SeqTestSceneMain.modelList)
        {
            if (item.npcId == npcId)
            {
                SeqTestSceneMain.modelList.Remove(item);
                break;
            }
        }        
    }

    public void OnApplicationQuit()
    {       
        if (!tempBody)
            return;

        tempBody.SetActive(true);
    }

    /// <summary>
    /// 重新设置Body的显示
    /// </summary>
    public void ReloadBody()
    {     
        if (tempBody)
            return;
    }
}
