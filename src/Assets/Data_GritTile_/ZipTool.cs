/*
 * Extracts a zip archive held in memory into a directory, one entry at a time. Progress goes to an
 * optional info box and to an optional callback object. The callback can skip entries before
 * extraction, sees each entry after it is written, and is told the final result. Bad arguments
 * return false. Any exception during extraction reports failure to the callback and is rethrown to
 * the caller.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 压缩包工具
/// </summary>
public static class ZipTool
{
    /// <summary>
    /// 解压时显示进度的信息框
    /// </summary>
    public static UI_InfoBox unzipIB;

    /// <summary>
    /// 解压回调
    /// </summary>
    public abstract class UnzipCallback
    {
        /// <summary>
        /// 解压单个文件或文件夹前，返回false则跳过
        /// </summary>
        public virtual bool OnPreUnzip(ZipEntry _entry)
        {
            return true;
        }

        /// <summary>
        /// 解压单个文件或文件夹后
        /// </summary>
        public virtual void OnPostUnzip(ZipEntry _entry)
        {
        }

        /// <summary>
        /// 解压结束
        /// </summary>
        public virtual void OnFinished(bool _result)
        {
        }
    }

    /// <summary>
    /// 解压压缩包数据到目录
    /// </summary>
    public static bool UnzipFile(byte[] _fileBytes, string _outputPath, string _password = null, UnzipCallback _unzipCallback = null)
    {
        if (_fileBytes == null || _fileBytes.Length <= 0 || string.IsNullOrEmpty(_outputPath))
        {
            if (_unzipCallback != null)
                _unzipCallback.OnFinished(false);
            return false;
        }

        // Normalising to a full path with exactly one trailing separator makes the prefix check
        // below exact. With root "/data/out/", an entry resolving to "/data/out2/a" does not
        // match.
        string root = Path.GetFullPath(_outputPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(root);
        try
        {
            using (ZipInputStream zis = new ZipInputStream(new MemoryStream(_fileBytes)))
            {
                if (!string.IsNullOrEmpty(_password))
                    zis.Password = _password;

                ZipEntry entry;
                byte[] buffer = new byte[4096];
                while ((entry = zis.GetNextEntry()) != null)
                {
                    if (string.IsNullOrEmpty(entry.Name))
                        continue;
                    if (_unzipCallback != null && !_unzipCallback.OnPreUnzip(entry))
                        continue;

                    // An entry such as "../x" resolves outside root (here to "/data/x"). It fails
                    // the prefix check and aborts the whole extraction with an IOException.
                    string path = Path.GetFullPath(Path.Combine(root, entry.Name));
                    if (!path.StartsWith(root))
                        throw new IOException("压缩包中的路径无效：" + entry.Name);

                    if (unzipIB != null)
                        unzipIB.SetContent("解压文件中：" + entry.Name);

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(path);
                    }
                    else
                    {
                        // Files may appear without a preceding directory entry, so their parent
                        // folder is created first.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (FileStream fs = File.Create(path))
                        {
                            int count;
                            while ((count = zis.Read(buffer, 0, buffer.Length)) > 0)
                                fs.Write(buffer, 0, count);
                        }
                    }

                    if (_unzipCallback != null)
                        _unzipCallback.OnPostUnzip(entry);
                }
            }
        }
        catch
        {
            if (_unzipCallback != null)
                _unzipCallback.OnFinished(false);
            throw;
        }

        // The info box is cleared only after a successful run, so the next extraction needs it
        // assigned again.
        if (unzipIB != null)
        {
            unzipIB.SetContent("解压完成！");
            unzipIB.SetMinShowTime(0f);
            unzipIB = null;
        }
        if (_unzipCallback != null)
            _unzipCallback.OnFinished(true);
        return true;
    }
}
