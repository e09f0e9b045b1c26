#if !UNITY_NEW_UI
using SystemInfo = UnityEngine.SystemInfoEx;
#endif

using UnityEngine;
using System.Collections.Generic;
using System;


public class SeqTestSceneMain : MonoBehaviour
{
    private bool CalledLuaInit = false;    

    private bool ModelLoadCalled;    

    private bool LuaManagerLoad;

    private bool ModelLoadCompelete;

    public WellFired.USSequencer seq;

    public Camera Main;

    public Camera Sub1;

    public Camera Sub2;

    public static List<SeqModelSetter> modelList = new List<SeqModelSetter>();

    void Start()
    {
        Lua.luaMainScriptName = "SeqTestLua";

        CGResource.Initialize();                

        IOC.AddCamera(Main);
        IOC.AddCamera(Sub1);
        IOC.AddCamera(Sub2);
    }

    // Update is called once per frame
    void Update()
    {
        if (!CGResource.initialized)
        {
            CGResource.Initialize();
            return;
        }

        if (!LuaManagerLoad)
        {
            LoadLua();                   
            
            LuaManagerLoad = true;

            return;
        }

        if (Lua.luaState == null || !Lua.initialized)        
            return;

        if (!CalledLuaInit)
        {
            Lua.DoFunction("SeqTestLua", "Initialize");

            CalledLuaInit = true;
            return;
        }

        Lua.DoFunction("SeqTestLua", "Update");        

        if (!ModelLoadCalled)
        {
            var stateResult = Lua.DoFunction("SeqTestLua", "GetState");
            if ((Boolean)stateResult[0])
            {
                Debug.Log("Load Models");

                LoadModel();
                ModelLoadCalled = true;
                return;
            }

            return;
        }

        if (!ModelLoadCompelete)
        {
            var loadResult = Lua.DoFunction("SeqModelSetterLua", "IsLoadCompleteS");
            if (loadResult.Length > 0 && (Boolean)loadResult[0] == true)
                ModelLoadCompelete = true;

            if (!ModelLoadCompelete)
                return;
            
            Debug.Log("SeqModel Load Compelte");

            if (seq)
                seq.Play();

           return;
        }
    }

    void LoadModel()
    {
        modelList = new List<SeqModelSetter>();
        modelList.AddRange(FindObjectsOfType<SeqModelSetter>());

        foreach (var item in modelList)
        {
            Debug.Log("LoadModel " + item.gameObject.name);
            if (item.tempBody != null)
                item.tempBody.SetActive(false);

            var ret = Lua.DoFunction("SeqModelSetterLua", "NPCIDNew", item.gameObject, item.npcId);
            if (ret.Length > 0)
                item.m = ret[0];
        }
    }

    void LoadLua()
    {
        if (Lua.luaState == null || !Lua.initialized)
        {
            Debug.Log("Init Lua");

            Lua.Initialize();
        }
    }
}
