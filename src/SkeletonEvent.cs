using WellFired;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
[USequencerEvent("Custom/SkeletonEvent")]
[USequencerFriendlyName("SkeletonEvent")]
public class SkeletonEvent : USEventBase
{
    public enum ParamaterType
    {
        eInt = 1,
        eFloat = 2,
        eString = 3,
        eBool = 4,
        eVec3 = 5,
        eAnimationCruve = 6
    }

    //匹配Lua里的值
    public enum CrossFadeAnimatorState
    {
        Else = 0,
        Spell = 1,
        Attack = 2,
        DownStart = 3,
        Down = 4,
        DownEnd = 5,
        Jump = 6,
        Walk = 7,
        Rush = 8,
        Dizzy = 9,       
        Hit = 10,
        Idle = 11,
        BattleIdle = 12,
    }

    public enum AnimatorFloatParamaters
    {
        Else = 0,
        HorizontalSpeed = 1,
        VerticalSpeed = 2,
        MoveDirection = 3,
        SpellId = 4,
        AttackId = 5,
    }

    public enum AnimatorParamaters
    {
        Else = 0,
        Attack = 1,
        Hit = 2,
        Down = 3,
        Jump = 4,
        Spell = 5,
        Dizzy = 6,
        Downing = 7,
        Rush = 8,
        InBattle = 9,
        AttackMove = 10,        
    }

    public enum ValueType
    {
        Trigger,
        Boolean
    }

    public enum WarpModelPart
    {
        Body = 1,
        Head = 2,
        Weapon = 3,
        Floor = 4,
        LeftHand = 5,
        RightHand = 6,
        LeftFoot = 7,
        RightFoot = 8,
        Vihicle = 9
    }

    public const int MAX_PARAMATER_COUNT = 5;

    public int id;

    public int[] IntList = new int[MAX_PARAMATER_COUNT];
    public float[] FloatList = new float[MAX_PARAMATER_COUNT];
    public string[] StringList = new string[MAX_PARAMATER_COUNT];
    public bool[] BoolList = new bool[MAX_PARAMATER_COUNT];
    public Vector3[] Vec3List = new Vector3[MAX_PARAMATER_COUNT];
    public AnimationCurve[] CruveList = new AnimationCurve[MAX_PARAMATER_COUNT];

    public ParamaterType[] paramterTypes = new ParamaterType[MAX_PARAMATER_COUNT];
    public int[] paramterIndexes = new int[MAX_PARAMATER_COUNT];

    public string scriptName;

    bool isFired;
    object luaReturnValue;

    private bool isProcessExsist = false;
    private bool isPauseExsist = false;

    public void ClearData()
    {
        IntList = new int[MAX_PARAMATER_COUNT];
        FloatList = new float[MAX_PARAMATER_COUNT];
        StringList = new string[MAX_PARAMATER_COUNT];
        BoolList = new bool[MAX_PARAMATER_COUNT];
        Vec3List = new Vector3[MAX_PARAMATER_COUNT];
        CruveList = new AnimationCurve[MAX_PARAMATER_COUNT];
    }

    void OnValidate()
    {
        if (Target && TargetName != Target.name)
            TargetName = Target.name;

        InitParamaters();
    }

    public object GetObject(int index)
    {
        if (index < 0 || index >= MAX_PARAMATER_COUNT)
            return null;

        ParamaterType ptype = paramterTypes[index];
        int pindex = paramterIndexes[index];

        object obj = null;
        switch (ptype)
        {
            case ParamaterType.eInt:
                obj = IntList[pindex];
                break;
            case ParamaterType.eFloat:
                obj = FloatList[pindex];
                break;
            case ParamaterType.eString:
                obj = StringList[pindex];
                break;
            case ParamaterType.eBool:
                obj = BoolList[pindex];
                break;
            case ParamaterType.eAnimationCruve:
                obj = CruveList[pindex];
                break;
            case ParamaterType.eVec3:
                obj = Vec3List[pindex];
                break;
        }

        return obj;
    }

    public int SetParamaters(int pindex, ParamaterType ptype, int paramterIndex)
    {
        if (pindex < 0 || pindex >= MAX_PARAMATER_COUNT)
            return -1;

        paramterTypes[pindex] = ptype;
        paramterIndexes[pindex] = paramterIndex;

        return paramterIndex;
    }

    object[] objParamaters = new object[MAX_PARAMATER_COUNT];

    public void InitParamaters()
    {
        for (int p = 0; p < objParamaters.Length; p++)
        {
            objParamaters[p] = GetObject(p);
        }
    }

    void Start()
    {        
        InitParamaters();

        if (Lua.luaState == null)
        {
            isProcessExsist = true;
            isPauseExsist = true;

            return;
        }

        isProcessExsist = Lua.luaState.GetFunction(scriptName + ".ProcessEvent", true) != null;
        isPauseExsist = Lua.luaState.GetFunction(scriptName + ".PauseEvent", true) != null;
    }

    void Update()
    {
        
    }

    public override void FireEvent()
    {
        if (!Application.isPlaying)
            return;

        var objs = Lua.DoFunction(scriptName, "FireEvent",
                    gameObject.GetComponent<USEventBase>(),
                    objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);

        if (objs != null && objs.Length >= 2)
        {
            isFired = (bool)objs[0];
            luaReturnValue = objs[1];
        }
    }

    public override void ProcessEvent(float runningTime)
    {
        if (!Application.isPlaying)
            return;

        if (!isProcessExsist)
            return;

        Lua.DoFunction(scriptName, "ProcessEvent",
                runningTime,
                isFired,
                luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }

    public override void PauseEvent()
    {
        if (!Application.isPlaying)
            return;

        if (!isPauseExsist)
            return;

        Lua.DoFunction(scriptName, "PauseEvent",
                isFired,
                luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }

    public override void ResumeEvent()
    {
        if (!Application.isPlaying)
            return;

        Lua.DoFunction(scriptName, "ResumeEvent",
                isFired,
                luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }

    public override void StopEvent()
    {
        if (!Application.isPlaying)
            return;

        Lua.DoFunction(scriptName, "StopEvent",
                        isFired,
                luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }

    public override void EndEvent()
    {
        if (!Application.isPlaying)
            return;

        Lua.DoFunction(scriptName, "EndEvent",
                        isFired,
                        luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }

    public override void UndoEvent()
    {
        if (!Application.isPlaying)
            return;

        Lua.DoFunction(scriptName, "UndoEvent",
                isFired,
                luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }

    public override void ManuallySetTime(float deltaTime)
    {
        if (!Application.isPlaying)
            return;

        Lua.DoFunction(scriptName, "ManuallySetTime",
                       deltaTime,
                isFired,
                luaReturnValue,
                       gameObject.GetComponent<USEventBase>(),
                       objParamaters[0],
                       objParamaters[1],
                       objParamaters[2],
                       objParamaters[3],
                       objParamaters[4]);
    }		
}
