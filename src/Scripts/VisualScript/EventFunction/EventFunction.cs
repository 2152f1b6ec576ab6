/*
 * Registers script triggers on game events and offers key names as an enumeration. KeyArray lists
 * every KeyCode name, with A selected. Each EventFunctionManager method wires a TriggerData's Run
 * to one source: an EventManager event, the first player's input, or a Timer. The trigger then
 * runs whenever that source fires. Each call adds another subscription, so registering the same
 * trigger twice makes it run twice.
 */
using UnityEngine;
using Newtonsoft.Json;

public class EventFunction
{

}

public class KeyArray : EnumValue {
    public KeyArray() {
        valueArray = System.Enum.GetNames(typeof(KeyCode));
        value = KeyCode.A.ToString();
    }
}

public class EventFunctionManager
{
    [FunctionInfo(Name = "测试事件",Type = "E")]
    public static event Data.D_Void TestEvent;

    [FunctionInfo(Name = "游戏开始")]
    public static void GameStart(TriggerData td)
    {
        EventManager.GetInstance().E_OnGameStart += td.Run;
    }

    [FunctionInfo(Name = "玩家按下按键",Text = "当玩家XXX按下状态为·的·键",Explain = "0代表按下时，1代表持续按下中(每帧响应)，2代表弹起时。按键详细资料请百度(Unity keyCode)")]
    public static void Player_KeyDown(TriggerData td,int state,KeyCode k = KeyCode.A)
    {
        // Only the player at index 0 gets the listener, and the key is passed by name.
        PlayerManager.GetInstance().list[0].GetPlayerInput().AddKeyListeners(state,k.ToString(),new Data.D_Void(td.Run));
    }

    [FunctionInfo(Name = "指定单位事件",Text = "··",Explain = "用触发单位来获取目标")]
    public static void UnitEvent(TriggerData td, Unit unit,UnitEvent ue)
    {

    }

    [FunctionInfo(Name = "任意单位事件",Text = "任意单位·" ,Explain = "用触发单位来获取目标")]
    public static void AnyUnitEvent(TriggerData td, UnitEvent ue)
    {
        // Only Revive, Death and CollisionStart subscribe, and any other value registers nothing.
        // CollisionStart hooks the same event as AnyUnitCollisionEnter.
        switch (ue)
        {
            case global::UnitEvent.Revive:
                EventManager.GetInstance().E_OnUnitRevive += td.Run ;
                break;
            case global::UnitEvent.Death:
                EventManager.GetInstance().E_OnUnitDeath += td.Run;
                break;
            case global::UnitEvent.CollisionStart:
                EventManager.GetInstance().E_OnUnitCollisionEnter += td.Run;
                break;
            default:
                break;
        }
    }

    [FunctionInfo(Name = "任意单位移动结束",Explain = "响应函数[移动单位]，用触发单位来获取目标")]
    public static void AnyUnitMoveEnd(TriggerData td)
    {
        EventManager.GetInstance().E_OnUnitMoveEnd += td.Run;
    }

    [FunctionInfo(Name = "任意单位碰撞开始", Explain = "用触发单位来获取目标")]
    public static void AnyUnitCollisionEnter(TriggerData td)
    {
        EventManager.GetInstance().E_OnUnitCollisionEnter += td.Run;
    }

    [FunctionInfo(Name = "任意单位碰撞结束", Explain = "用触发单位来获取目标")]
    public static void AnyUnitCollisionEnd(TriggerData td)
    {
        EventManager.GetInstance().E_OnUnitCollisionExit += td.Run;
    }

    [FunctionInfo(Name = "更新_帧数",Explain = "将在游戏的每一帧运行")]
    public static void Update(TriggerData td)
    {
        EventManager.GetInstance().E_OnUpdate += td.Run;
    }

    [FunctionInfo(Name = "更新_固定时间",Explain = "每0.02秒运行一次")]
    public static void FixedUpdate(TriggerData td)
    {
        EventManager.GetInstance().E_OnFixedUpdate += td.Run;
    }

    [FunctionInfo(Name = "时间消逝")]
    public static void TimeElapsed(TriggerData td,float second = 0)
    {
        // Hands the trigger to a timer that fires after the given number of seconds;
        // TimeElapsed_Loop differs only in setting isLoop.
        Timer.Create(td.Run, second);
    }

    [FunctionInfo(Name = "时间消逝_循环")]
    public static void TimeElapsed_Loop(TriggerData td, float second = 2)
    {
        Timer t = Timer.Create(td.Run, second);
        t.isLoop = true;
    }
}
