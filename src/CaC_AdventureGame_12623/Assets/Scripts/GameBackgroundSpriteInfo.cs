using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一套游戏背景的图片(在 SpriteManager 中设置)
/// </summary>
[Serializable]
public class GameBackgroundSpriteInfo
{
    public List<Sprite> bgList = new List<Sprite>();//背景图片
    public List<Sprite> bottomList = new List<Sprite>();//底部图片
    public List<Sprite> foList = new List<Sprite>();//浮动精灵
    public List<Sprite> ornamentList = new List<Sprite>();//底部装饰
}
