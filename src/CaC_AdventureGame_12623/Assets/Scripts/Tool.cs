/*
 * Collects static helpers used across the game, plus a lazily created MonoBehaviour singleton. The
 * singleton hosts coroutines that poll WWW requests and call a stored callback when each one
 * finishes. The static helpers grow or shrink arrays by copying them and fit sizes between sprites
 * and orthographic cameras. They also convert between angles and direction vectors, snap positions
 * to the sizes in GridData and hand out IDs from the current GameData's counters. The rest split
 * and parse delimited strings, deep-copy objects by reflection and resolve type names.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Tool : MonoBehaviour {

    public delegate void D_WWWLoadEnd(WWW www);

    static Assembly assembly;

    private static Tool instance = null;

    /// <summary>
    /// The object is not marked to survive scene loads, and Unity's null check makes a new one if
    /// the old one was destroyed.
    /// </summary>
    public static Tool GetInstance() {
        if (instance == null) {
            instance = new GameObject("Tool").AddComponent<Tool>();
        }
        return instance;
    }

    /// <summary>
    /// 获取UI item相对于parent的坐标
    /// </summary>
    /// <param name="parentRect"></param>
    /// <param name="rect"></param>
    /// <returns></returns>
    public static Vector2 GetUILocalPos(RectTransform parentRect, RectTransform rect) {
        // Works in the root Canvas's camera space and returns zero when the root has no Canvas.
        // The item's world position goes to screen space and then into the parent's local space.
        var canvas = parentRect.root.GetComponent<Canvas>();

        if (canvas == null) {
            return Vector2.zero;
        }

        var camera = canvas.worldCamera;
        Vector2 localpos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, RectTransformUtility.WorldToScreenPoint(camera, rect.position), camera, out localpos);

        return localpos;

    }

    private Dictionary<WWW, D_WWWLoadEnd> wwwDic = new Dictionary<WWW, D_WWWLoadEnd>();

    /// <summary>
    /// Each WWW keeps one callback. Registering again replaces the callback and starts another
    /// poller, but the first poller to see the request done calls it and removes the entry, so the
    /// callback runs once.
    /// </summary>
    public void LoadWWW(WWW www, D_WWWLoadEnd callback) {
        if (wwwDic.ContainsKey(www)) {
            wwwDic[www] = callback;
        } else {
            wwwDic.Add(www, callback);
        }


        StartCoroutine(LoadWWW_I(www));
    }

    /// <summary>
    /// Polls once per frame until the request is done.
    /// </summary>
    IEnumerator LoadWWW_I(WWW www) {
        while (true) {
            if (www.isDone) {
                if (wwwDic.ContainsKey(www)) {
                    wwwDic[www](www);
                    wwwDic.Remove(www);
                }
                break;
            }
            yield return null;
        }
    }


    private static Dictionary<string, int> dj;

    /// <summary>
    /// A null array is treated as empty. The result is always a new array one longer, and the input
    /// is left unchanged.
    /// </summary>
    public static T[] ArrayAddObject<T>(T[] array, T obj) {
        if (array == null) {
            array = new T[0];
        }
        T[] newArray = new T[array.Length + 1];
        array.CopyTo(newArray, 0);
        newArray[newArray.Length - 1] = obj;

        return newArray;
    }

    /// <summary>
    /// A null or empty input returns null. Otherwise the result is one shorter and filled with the
    /// elements that are not Equal to obj.
    /// </summary>
    public static T[] ArrayDeleteObject<T>(T[] array, T obj) {
        if (array == null || array.Length <= 0) {//可以放在外部判断
            return null;
        }

        int j = 0;

        T[] newArray = new T[array.Length - 1];
        for (int i = 0; i < array.Length; i++) {
            if (array[i].Equals(obj) == false) {
                newArray[j] = array[i];
                j++;
            }
        }
        return newArray;
    }
    #region Sprite尺寸与摄像机正交尺寸

    /// <summary>
    /// 摄像机正交尺寸转换为精灵尺寸
    /// </summary>
    /// <param name="camera"></param>
    /// <returns></returns>
    public static Vector2 CameraOrthographicSizeToWorldSize(Camera camera) {
        // orthographicSize is half the view height, and width is that times aspect. For example,
        // size 5 at aspect 16/9 gives a full view of about 17.78 by 10.
        Vector2 v2 = new Vector2(camera.orthographicSize * camera.aspect, camera.orthographicSize);
        v2 *= 2;
        return v2;
    }


    /// <summary>
    /// Halves the size, turns the width into the height it needs at this aspect, and returns the
    /// larger value so both axes fit. For example, (20,10) at aspect 16/9 becomes (10,5), then
    /// 5.625 against 5, and returns 5.625.
    /// </summary>
    public static float WorldSizeToCameraOrthographicSize(float aspect, Vector2 size) {
        size *= 1 / 2f;

        size.x /= aspect;

        if (size.x > size.y) {
            return size.x;
        } else {
            return size.y;
        }
    }

    /// <summary>
    /// 精灵尺寸转换为摄像机正交尺寸
    /// </summary>
    /// <param name="camera"></param>
    /// <returns></returns>
    public static float WorldSizeToCameraOrthographicSize(Camera camera, Vector2 size) {
        return WorldSizeToCameraOrthographicSize(camera.aspect, size);
    }

    /// <summary>
    /// 精灵尺寸与摄像机平截投影尺寸缩放
    /// </summary>
    /// <returns></returns>
    public static Vector2 SizeScaleTo(Vector2 initSize, Vector2 targetSize, bool isContains = true) {
        // With isContains, the sprite's longer axis is set to the larger target dimension and the
        // other axis follows its ratio. A square sprite uses the smaller target dimension.
        // Otherwise the sprite is only ever enlarged until it covers the target on both axes.
        Vector2 spSize = initSize;
        Vector2 endV2 = spSize;


        float minCameraSize = 0;//最小的轴
        float maxCameraSize = 0;//最大的轴

        if (targetSize.x > targetSize.y) {//横轴偏大
            minCameraSize = targetSize.y;
            maxCameraSize = targetSize.x;
        } else {
            minCameraSize = targetSize.x;
            maxCameraSize = targetSize.y;
        }

        //缩放精灵
        if (isContains) {
            // For example, a (200,100) sprite with target (1920,1080) becomes (1920,960).
            if (spSize.x > spSize.y) {//横轴偏大
                endV2.x = maxCameraSize;
                endV2.y = endV2.x * (spSize.y / spSize.x);
            } else if (spSize.y > spSize.x) {//竖轴偏大
                endV2.y = maxCameraSize;
                endV2.x = endV2.y * (spSize.x / spSize.y);
            } else {
                endV2 = new Vector2(minCameraSize, minCameraSize);
            }
        } else {
            // For example, a (200,100) sprite with target (1920,1080) has x raised to 1920, giving
            // y 960, which is below 1080. The sprite is then rescaled from y to (2160,1080).
            if (endV2.x < targetSize.x) {//强制变大X轴
                endV2.x = targetSize.x;
            }
            float yP = endV2.x * (spSize.y / spSize.x);
            if (yP < targetSize.y) {//Y轴无法满足屏幕要求，缩放Y轴到屏幕尺寸，X轴等比例变换
                endV2.y = targetSize.y;
                endV2.x = endV2.y * (spSize.x / spSize.y);
            } else {
                if (spSize.x < targetSize.x) {//强制变大X轴
                    endV2.x = targetSize.x;
                    endV2.y = endV2.x * (spSize.y / spSize.x);
                }
            }
        }
        return endV2;
    }

    /// <summary>
    /// 获取应用图片全屏显示后的尺寸（返回size值）
    /// </summary>
    public static Vector2 GetSpriteSize(Sprite sp, Vector2 originalSize) {
        // The sprite's world bounds are multiplied by 100 before fitting.
        return Tool.SizeScaleTo(sp.bounds.size * 100, originalSize, true);
    }
    #endregion


    public static string GetKeyCodeName(KeyCode kc) {
        string str = kc.ToString();
        // Strips the digit-key prefix, so KeyCode.Alpha1 becomes "1".
        str = str.Replace("Alpha", string.Empty);
        return str;
    }

    public static Rect CreateRect(Vector2 startPos, Vector2 endPos) {

        // Accepts corners in any order. For example, start (5,2) and end (1,4) give size (4,2)
        // with the origin at (1,2).
        Vector2 size = new Vector2(Mathf.Abs(startPos.x - endPos.x), Mathf.Abs(startPos.y - endPos.y));

        if (startPos.x > endPos.x) {
            startPos.x = endPos.x;
        }
        if (startPos.y > endPos.y) {
            startPos.y = endPos.y;
        }


        return new Rect(startPos, size);
    }

    public static InfoAttribute GetInfoAttribute(object obj, string name) {
        return GetInfoAttribute(obj.GetType(), name);
    }

    public static InfoAttribute GetInfoAttribute(Type type, string name) {
        // Only a field found by name through GetField is checked, and only its own first
        // InfoAttribute is used. A missing field or attribute returns null.
        FieldInfo fieldInfo = type.GetField(name);

        if (fieldInfo == null) {
            return null;
        }

        InfoAttribute[] infos = (InfoAttribute[])fieldInfo.GetCustomAttributes(typeof(InfoAttribute), false);
        if (infos != null && infos.Length > 0) {
            return infos[0];
        }

        return null;
    }



    public static float VectorToAngle(Vector2 v1, Vector2 v2) {
        // The 90 degrees are subtracted so that straight up reads 0. For example, from (0,0), the
        // point (0,1) gives 0 and the point (1,0) gives -90.
        return Mathf.Atan2(v2.y - v1.y, v2.x - v1.x) * Mathf.Rad2Deg - 90;

    }


    public static Vector2 AngleToVector_New(float angle) {

        // Negating the angle makes this the inverse of VectorToAngle. For example, -90 maps to
        // AngleToVector(90), which is (1,0).
        return AngleToVector(-angle);
    }

    public static Vector2 AngleToVector(float angle) {
        if (angle == 0) {
            return Vector2.up;
        }
        // y is sin divided by tan, which is cos, so a positive angle turns clockwise from up. For
        // example, 90 gives about (1,0). Zero is returned early because tan(0) is 0.
        float x = Mathf.Sin(Mathf.Deg2Rad * angle);
        float y = x / Mathf.Tan(Mathf.Deg2Rad * angle);
        return new Vector2(x, y);
    }

    public static Vector2 ScreenPosToGridWorldPos_New(Vector2 pos) {
        // Uses Camera.main and drops the world z before snapping.
        pos = Camera.main.ScreenToWorldPoint(pos);
        return WorldPosToGridWorldPos_New(pos);
    }


    public static Vector2 ScreenPosToGridWorldPos(Vector2 pos) {
        pos = Camera.main.ScreenToWorldPoint(pos);
        return WorldPosToGridWorldPos(pos);
    }

    public static Vector2 WorldPosToGridWorldPos_New(Vector2 pos) {
        // Shifts by half the difference between the current and initial grid sizes, rounds to the
        // grid, then shifts back. For example, a grid of (2,2) with an initial size of (1,1) gives
        // an offset of 0.5, and (0.3,0.3) becomes (0.8,0.8), which rounds to 0 and ends at
        // (-0.5,-0.5).
        Vector2 v = new Vector2(GridData.GridSize.x - GridData.InitGridSize.x, GridData.GridSize.y - GridData.InitGridSize.y) * 0.5f;//offset
        pos += v;

        pos = new Vector2(Mathf.Round(pos.x / GridData.GridSize.x) * GridData.GridSize.x, Mathf.Round(pos.y / GridData.GridSize.y) * GridData.GridSize.y);

        pos -= v;//offset

        return pos;
    }


    public static Vector2 WorldPosToGridWorldPos(Vector2 pos) {
        // Rounds each axis to the nearest multiple of the grid size.
        pos = new Vector2(Mathf.Round(pos.x / GridData.GridSize.x) * GridData.GridSize.x, Mathf.Round(pos.y / GridData.GridSize.y) * GridData.GridSize.y);
        return pos;
    }

    public static Vector2 GridPosToWorldPos(Vector2 pos) {
        return new Vector2(pos.x * GridData.GridSize.x, pos.y * GridData.GridSize.y);
    }

    public static Vector3 GridPosToWorldPos(Vector3 pos) {
        return new Vector3(pos.x * GridData.GridSize.x, pos.y * GridData.GridSize.y, pos.z);
    }


    public static string GetGuid(string mode = null) {
        if (mode == null) {
            return System.Guid.NewGuid().ToString();
        } else {
            // mode is a standard Guid format string. For example, "N" gives 32 hex digits without
            // hyphens.
            return System.Guid.NewGuid().ToString(mode);
        }
    }

    public static string GetID(Type type = null) {
        // A type registered in IDData.typeNameDic gets its own counter and a "name_n" id. Any
        // other type uses the shared counter as a plain number, so a currentID of 7 yields "8".
        // Without IDData, a Guid is returned.
        if (GameData.GetInstance().idd != null) {
            long i = 0;
            if (type == null || IDData.typeNameDic.ContainsKey(type) == false) {
                IDData idd = GameData.GetInstance().idd;
                i = ++idd.currentID;
            } else {
                GameData.GetInstance().idd.idDic[IDData.typeNameDic[type]]++;
                i = GameData.GetInstance().idd.idDic[IDData.typeNameDic[type]];
                return IDData.typeNameDic[type] + "_" + i;
            }

            return i.ToString();
        } else {
            return System.Guid.NewGuid().ToString();
        }
    }

    public static string[] SplitString(string str, char symbol = '&') {
        return str.Split(symbol);
    }


    public static string StringArrayToString(string[] str) {
        string result = string.Empty;
        // Joins the array with commas, so ["a","b"] becomes "a,b" and an empty array gives an
        // empty string.
        for (int i = 0; i < str.Length; i++) {
            if (i == 0) {
                result = str[i];
            } else {
                result += "," + str[i];
            }
        }
        return result;
    }

    public static string[] StringToStringArray(string str) {
        return SplitString(str, ',');
    }

    /// <summary>
    /// 将一个字符串分解成多个整数
    /// 如果分解不能成功 返回的整数为 0
    /// </summary>
    /// <param name="str"></param>
    /// <param name="symbol"></param>
    /// <returns></returns>
    public static int[] SplitStringToInt(string str, char symbol = '&') {
        string[] temp = SplitString(str, symbol);
        int[] len = new int[temp.Length];
        for (int i = 0; i < temp.Length; i++) {
            try {
                len[i] = int.Parse(temp[i]);
            } catch {
                len[i] = 0;
            }
        }
        return len;
    }

    /// <summary>
    /// 将一个字符串分解成多个浮点数
    /// 如果分解不能成功 返回的浮点数为 0
    /// </summary>
    /// <param name="str"></param>
    /// <param name="symbol"></param>
    /// <returns></returns>
    public static float[] SplitStringToFloat(string str, char symbol = '&') {
        string[] temp = SplitString(str, symbol);
        float[] len = new float[temp.Length];
        for (int i = 0; i < temp.Length; i++) {
            try {
                len[i] = float.Parse(temp[i]);
            } catch {
                len[i] = 0;
            }
        }
        return len;
    }

    /// <summary>
    /// Value types, strings and Type objects are returned as they are. Arrays, lists and other
    /// objects are rebuilt recursively.
    /// </summary>
    public static object CopyOjbect(object obj) {
        if (obj == null) {
            return null;
        }

        ProfilerSample.BeginSample("CopyOjbect");

        object newObj;

        Type type = obj.GetType();

        if (type.IsValueType || type == typeof(string) || obj is Type) { //基本类型
            newObj = obj;
        } else if (obj is Array) {//数组
            Array array = (Array)obj;
            if (array.Length > 0) {
                // The new array's element type comes from the runtime type of the first element.
                Array newArray = Array.CreateInstance(array.GetValue(0).GetType(), array.Length);
                for (int i = 0; i < array.Length; i++) {
                    newArray.SetValue(CopyOjbect(array.GetValue(i)), i);
                }
                newObj = newArray;
            } else {
                newObj = array.Clone();
            }
        } else if (obj is System.Collections.IList) {//List
            System.Collections.IList sub = (System.Collections.IList)obj;
            // The list type needs a parameterless constructor, and each element is copied
            // recursively into the new list.
            System.Collections.IList newList = (System.Collections.IList)Activator.CreateInstance(type);

            for (int i = 0; i < sub.Count; i++) {
                newList.Add(CopyOjbect(sub[i]));
            }
            return newList;
        } else {//其他对象

            // The type needs a public parameterless constructor. GetMembers yields only public
            // members, so private state is not copied.
            newObj = Activator.CreateInstance(type);

            MemberInfo[] memberCollection = obj.GetType().GetMembers();

            foreach (MemberInfo member in memberCollection) {
                if (member.MemberType == MemberTypes.Field) {
                    FieldInfo field = (FieldInfo)member;
                    object fieldValue = field.GetValue(obj);
                    // Cloneable field values use their own Clone, while arrays go through the
                    // recursive copy. The property branch has no array exclusion, so array
                    // properties use Clone.
                    if (fieldValue is ICloneable && !(fieldValue is Array)) {
                        field.SetValue(newObj, (fieldValue as ICloneable).Clone());
                    } else {
                        field.SetValue(newObj, CopyOjbect(fieldValue));
                    }
                } else if (member.MemberType == MemberTypes.Property) {
                    PropertyInfo myProperty = (PropertyInfo)member;

                    MethodInfo info = myProperty.GetSetMethod(false);

                    var info2 = myProperty.GetGetMethod(false);

                    JsonIgnoreAttribute[] isIgnore = (JsonIgnoreAttribute[])member.GetCustomAttributes(typeof(JsonIgnoreAttribute), false);

                    // Only properties with a public getter and setter and no JsonIgnore are
                    // copied. An exception is logged and skips just that property.
                    if (info != null && info2 != null) {
                        if (isIgnore == null || isIgnore.Length <= 0) {
                            try {
                                object value = myProperty.GetValue(obj, null);
                                if (value is ICloneable) {
                                    myProperty.SetValue(newObj, (value as ICloneable).Clone(), null);
                                } else {
                                    myProperty.SetValue(newObj, CopyOjbect(value), null);
                                }
                            } catch (Exception e) {
                                Debug.LogError(obj + "_" + type + "_" + info + "深拷贝发生错误！" + e);
                            }
                        }
                    }
                }
            }
        }

        ProfilerSample.EndSample();

        return newObj;
    }

    public static Type GetTypeByString(string type) {
        if (type == null) {
            return typeof(MonoBehaviour);
        }

        // For a dotted name, the text before the last dot is loaded as an assembly and searched
        // case-insensitively. A "System" prefix skips this step. For example, "System.Int32"
        // reaches Type.GetType in the default case.
        int i = type.LastIndexOf(".");

        if (i >= 0) {
            string className = type.Substring(0, i);
            if (className != "System") {
                assembly = Assembly.Load(className);

                if (assembly != null) {
                    return assembly.GetType(type, true, true);
                }
            }
        }

        // C# aliases are matched case-insensitively, and both "date" and "datetime" map to
        // DateTime. Any other name goes to Type.GetType, which throws when the name is not found.
        switch (type.ToLower()) {
            case "bool":
                return typeof(bool);
            case "byte":
                return typeof(byte);
            case "sbyte":
                return typeof(sbyte);
            case "char":
                return typeof(char);
            case "decimal":
                return typeof(decimal);
            case "double":
                return typeof(double);
            case "float":
                return typeof(float);
            case "int":
                return typeof(int);
            case "uint":
                return typeof(uint);
            case "long":
                return typeof(long);
            case "ulong":
                return typeof(ulong);
            case "object":
                return typeof(object);
            case "short":
                return typeof(short);
            case "ushort":
                return typeof(ushort);
            case "string":
                return typeof(string);
            case "date":
            case "datetime":
                return typeof(DateTime);
            case "guid":
                return typeof(Guid);
            default:
                return Type.GetType(type, true, true);
        }
    }

    /// <summary>
    /// On PC, the path is opened in Explorer. On other platforms, an info box with file import
    /// instructions is shown instead.
    /// </summary>
    public static void OpenFolder(string path) {
        if (Data.GamePlatform == GamePlatform.PC) {
            path = path.Replace("/", "\\");//这个斜杠一定需要
            System.Diagnostics.Process.Start("Explorer.exe", path);
        } else {
            UI_InfoBox.Create("手机导入教程", "将需要导入的文件放入 Android -> data -> com.BelvanexGame.CAC -> files -> GameFile -> 我的游戏 -> 游戏ID(载入游戏的时候可以查看) -> Sprite或者Audio(Sprite放图片,Audio放音乐) 文件夹中 \n\n注意：\n音乐不支持<color=red>mp3</color>格式(请使用<color=blue>ogg</color>或者<color=blue>wav</color>)");
        }
    }
}
