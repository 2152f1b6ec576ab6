/*
 * Wraps the Windows common open-file dialog from comdlg32, and returns false without calling it on
 * other systems.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// 调用系统的打开文件对话框
/// </summary>
public class DllTest
{
    /// <summary>
    /// ExactSpelling with the W entry point binds the Unicode variant, which matches OpenFileName's
    /// Unicode strings.
    /// </summary>
    [DllImport("Comdlg32.dll", EntryPoint = "GetOpenFileNameW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool GetOpenFileName_([In, Out] OpenFileName ofn);

    /// <summary>
    /// 打开文件对话框，选择成功时 ofn.file 为选择的文件路径；没有系统对话框(非Windows)时返回false
    /// </summary>
    public static bool GetOpenFileName([In, Out] OpenFileName ofn)
    {
        if (!OperatingSystem.IsWindows())
            return false;
        return GetOpenFileName_(ofn);
    }
}
