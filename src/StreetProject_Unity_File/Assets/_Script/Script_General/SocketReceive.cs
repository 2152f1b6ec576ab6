/*
 * Frames byte messages for socket traffic and reassembles them per socket. Each frame is the UTF-8
 * bytes of "[L]", a 4-byte length from BitConverter, then the payload; GetSendBytes builds frames
 * and SocketReceiveInfo.AddBytes parses them. Add looks up or creates a SocketReceiveInfo for a
 * socket and feeds it raw chunks, which may hold part of a frame or several frames. Each complete
 * frame raises the info's update and end events, which SocketReceive re-raises on its own events
 * so one subscriber sees all sockets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;

/// <summary>
/// Socket接收
/// </summary>
public class SocketReceive {

    /// <summary>
    /// Socket接收信息
    /// </summary>
    public class SocketReceiveInfo {
        public Socket sk;//当前正在接收的Socket
        public int bl;//字节数据长度

        /// <summary>
        /// Bytes received so far for the current frame; IsReceiveEnd and GetSchedule compare it
        /// with bl.
        /// </summary>
        private int cbl;//当前字节数据长度
        /// <summary>
        /// byteList holds the payload of the most recent complete frame, while byteList_All
        /// accumulates raw bytes not yet parsed.
        /// </summary>
        private List<byte> byteList = new List<byte>(1000);
        private List<byte> byteList_All = new List<byte>(1000);
        /// <summary>
        /// Start offsets of each marker found by SplitBytes.
        /// </summary>
        private List<int> byteSplitIndexList = new List<int>();

        /// <summary>
        /// 是否接收完成
        /// </summary>
        public bool IsReceiveEnd {
            get {
                // Also true before any data arrives, since bl and cbl both start at 0.
                return cbl >= bl;
            }
        }

        public SocketReceiveInfo() { }

        /// <summary>
        /// 获取进度
        /// </summary>
        public float GetSchedule() {
            // Guards the division; e.g. cbl 50 and bl 200 give 0.25.
            if (bl <= 0)
                return 0;
            return (float)cbl / (float)bl;
        }

        /// <summary>
        /// 获取内容
        /// </summary>
        public string GetContont() {
            // Decodes only the latest complete payload, which the next complete frame replaces.
            return System.Text.Encoding.UTF8.GetString(byteList.ToArray());
        }

        public event D_Callback E_OnReceiveEnd;
        public event D_Callback E_OnReceiveUpdate;
        /// <summary>
        /// 添加字节
        /// </summary>
        public void AddBytes(byte[] bytes,bool split = true) {
            try {
                if (bytes == null || bytes.Length <= 0)
                    return;
                byteList_All.AddRange(bytes);
                int count = 0;
                // Each pass needs the marker at the very start of the buffer and at least 7 bytes,
                // so several frames in one chunk are consumed one after another.
                while (LengthSymbolDetection(byteList_All)) {
                    count++;
                    byte[] lengthByte = new byte[LengthSize];//4
                    int index = lengthSymbolBytes.Length;//头文件3
                    for (int i = 0; i < lengthByte.Length; i++) {
                        lengthByte[i] = byteList_All[index + i];
                    }
                    // Read in machine byte order, the same order BitConverter.GetBytes uses in
                    // GetSendBytes, so both ends must share endianness.
                    bl = System.BitConverter.ToInt32(lengthByte, 0);
                    if (bl < 0) {
                        // A negative length drops everything buffered, since the frame boundary
                        // can no longer be found.
                        Debug.LogError("添加字节数组发生错误 - 数据长度无效");
                        bl = 0;
                        cbl = 0;
                        byteList_All.Clear();
                        break;
                    }
                    index += LengthSize;
                    // Example: marker 3 plus length 4 gives index 7; with bl 10 the frame is
                    // complete once the buffer holds 17 bytes.
                    if (byteList_All.Count - index >= bl) {
                        byteList.Clear();
                        byteList_All.RemoveRange(0, index);
                        // Exactly bl bytes left means the buffer is just this payload; otherwise
                        // the first bl bytes are copied out and the rest stays for the next pass.
                        if (byteList_All.Count <= bl) {
                            byteList.AddRange(byteList_All);
                            byteList_All.Clear();
                        } else {
                            byte[] temp2 = new byte[bl];
                            byteList_All.CopyTo(0, temp2, 0, temp2.Length);
                            byteList.AddRange(temp2);
                            byteList_All.RemoveRange(0, bl);
                        }
                        cbl = byteList.Count;
                        // Update then end fire once per complete frame, so a handler must read
                        // GetContont during the callback before a later frame replaces it.
                        if (E_OnReceiveUpdate != null)
                            E_OnReceiveUpdate(this);
                        if (E_OnReceiveEnd != null)
                            E_OnReceiveEnd(this);
                    } else {
                        // Incomplete frame: nothing has been removed yet, so this count includes
                        // the 7 header bytes.
                        cbl = byteList_All.Count;
                        if (E_OnReceiveUpdate != null)
                            E_OnReceiveUpdate(this);
                        break;
                    }
                }
                // count also counts a pass that stopped on a partial frame, so this clears only a
                // buffer longer than 7 bytes that doesn't begin with the marker.
                if (count <= 0 && byteList_All.Count > lengthSymbolBytes.Length + LengthSize) {
                    Debug.LogError("添加字节数组发生错误 - 头文件不匹配");
                    byteList_All.Clear();
                }
                if (count >= 3)
                    Debug.Log("BSILC - " + count);
            } catch (System.Exception e) {
                // Exceptions are logged and swallowed, leaving the buffers as they were at the
                // throw.
                Debug.LogError("AddBytesError - " + e);
            }
        }

        /// <summary>
        /// Finds every offset where the marker bytes start; if there is more than one, each span
        /// from one marker to the next (the last to the end) is fed to AddBytes in order.
        /// </summary>
        private bool SplitBytes(byte[] bytes) {
            int lbLength = lengthSymbolBytes.Length;
            byteSplitIndexList.Clear();
            for (int i = 0; i <= bytes.Length - lbLength; i++) {
                for (int j = 0; j < lbLength; j++) {
                    if (bytes[i + j] != lengthSymbolBytes[j])
                        break;
                    if (j == lbLength - 1) {
                        byteSplitIndexList.Add(i);
                    }
                }
            }
            if (byteSplitIndexList.Count > 1) {
                Debug.Log("BSILC - " + byteSplitIndexList.Count);
                for (int i = 0; i < byteSplitIndexList.Count; i++) {
                    byte[] bytes2;
                    if (i + 1 < byteSplitIndexList.Count) {
                        bytes2 = new byte[byteSplitIndexList[i + 1] - byteSplitIndexList[i]];
                    } else {
                        bytes2 = new byte[bytes.Length - byteSplitIndexList[i]];
                    }
                    System.Buffer.BlockCopy(bytes, byteSplitIndexList[i], bytes2, 0, bytes2.Length);
                    AddBytes(bytes2, false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public void Clear() {
            // Resets only the expected length and last payload; byteList_All and cbl keep their
            // values.
            bl = 0;
            byteList.Clear();
        }
    }

    private static string lengthSymbol = "[L]";
    /// <summary>
    /// The marker is three ASCII characters, so it is 3 bytes in UTF-8.
    /// </summary>
    private static byte[] lengthSymbolBytes = System.Text.Encoding.UTF8.GetBytes(lengthSymbol);
    private static int LengthSize {
        get {
            return 4;
        }
    }

    private static bool LengthSymbolDetection(byte[] b) {
        if (b == null)
            return false;
        // Shorter than marker plus length field means the header can't be read yet.
        if (b.Length < lengthSymbolBytes.Length + LengthSize)//文件头标识 + 数据
            return false;
        for (int i = 0; i < lengthSymbolBytes.Length; i++) {
            if (lengthSymbolBytes[i] != b[i])
                return false;
        }
        return true;
    }

    private static bool LengthSymbolDetection(List<byte> byteList) {
        if (byteList == null)
            return false;
        if (byteList.Count < lengthSymbolBytes.Length + LengthSize)//文件头标识 + 数据
            return false;
        for (int i = 0; i < lengthSymbolBytes.Length; i++) {
            if (lengthSymbolBytes[i] != byteList[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// True only when both arrays are non-null, equal in length and equal byte by byte.
    /// </summary>
    private static bool PasswordEquals(byte[] b1,byte[] b2) {
        if (b1 == null || b2 == null)
            return false;
        if (b1.Length != b2.Length)
            return false;
        for (int i = 0; i < b1.Length; i++) {
            if (b1[i] != b2[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// 获取发送字节集
    /// </summary>
    public static byte[] GetSendBytes(string content) {
        return GetSendBytes(System.Text.Encoding.UTF8.GetBytes(content));
    }

    /// <summary>
    /// 获取发送字节集
    /// </summary>
    public static byte[] GetSendBytes(byte[] cb) {
        // Example: a 5-byte payload yields 3 + 4 + 5 = 12 bytes.
        byte[] lengthByteArray = System.BitConverter.GetBytes(cb.Length);
        byte[] finalByteArray = new byte[lengthSymbolBytes.Length + lengthByteArray.Length + cb.Length];
        lengthSymbolBytes.CopyTo(finalByteArray, 0);
        lengthByteArray.CopyTo(finalByteArray, lengthSymbolBytes.Length);
        cb.CopyTo(finalByteArray, lengthSymbolBytes.Length + lengthByteArray.Length);
        return finalByteArray;
    }

    /// <summary>
    /// One receive state per socket, so byte streams from different sockets never mix.
    /// </summary>
    private Dictionary<Socket, SocketReceiveInfo> dic = new Dictionary<Socket, SocketReceiveInfo>();

    public SocketReceive() { }

    public event D_Callback E_OnReceiveEnd;
    public event D_Callback E_OnReceiveUpdate;

    /// <summary>
    /// 清除
    /// </summary>
    public void Clear() {
        dic.Clear();
    }

    /// <summary>
    /// 删除SocketReceiveInfo
    /// </summary>
    public void DeleteSocketReceiveInfo(Socket sk) {
        if (dic.ContainsKey(sk)) {
            dic.Remove(sk);
            sk = null;
        }
    }

    /// <summary>
    /// 获取SocketReceiveInfo
    /// </summary>
    public SocketReceiveInfo GetSocketReceiveInfo(Socket sk) {
        if (sk == null)
            return null;
        if (dic.ContainsKey(sk)) {
            return dic[sk];
        }
        return null;
    }

    /// <summary>
    /// 添加SocketReceiveInfo_设置接收状态
    /// </summary>
    public SocketReceiveInfo AddSocketReceiveInfo(Socket sk) {
        if (sk == null)
            return null;
        // An existing entry is returned as is, so event handlers are attached only once per
        // socket.
        if (dic.ContainsKey(sk)) {
            return dic[sk];
        }
        SocketReceiveInfo sri = new SocketReceiveInfo();
        // Forwarding keeps the SocketReceiveInfo as the argument, so subscribers can read its sk.
        sri.E_OnReceiveEnd += OnReceiveEnd;
        sri.E_OnReceiveUpdate += OnReceiveUpdate;
        dic.Add(sk, sri);
        return sri;
    }

    private void OnReceiveEnd(SocketReceiveInfo sri) {
        if (E_OnReceiveEnd != null)
            E_OnReceiveEnd(sri);
    }

    private void OnReceiveUpdate(SocketReceiveInfo sri) {
        if (E_OnReceiveUpdate != null)
            E_OnReceiveUpdate(sri);
    }

    public delegate void D_Callback(SocketReceiveInfo sri);

    public void SetByteLength(Socket sk, int length) {
        SocketReceiveInfo sri = GetSocketReceiveInfo(sk);
        if (sri == null)
            return;
        // AddBytes overwrites bl again from the next frame header it parses.
        sri.bl = length;
    }

    /// <summary>
    /// 添加字节
    /// </summary>
    public void Add(Socket sk, byte[] byteArray) {
        if (sk == null || byteArray == null)
            return;
        SocketReceiveInfo sri = GetSocketReceiveInfo(sk);
        if (sri == null) {
            // The receive state is created on first data from a socket.
            sri = AddSocketReceiveInfo(sk);
        }
        sri.sk = sk;
        sri.AddBytes(byteArray);
    }
}
