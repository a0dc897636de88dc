/*
 * Static helpers for files, serial-port discovery, protobuf round-trips and checksums. ReadFile
 * and WriteFile create a missing parent directory first. ReadFile, WriteFile, DeleteFolder and
 * GetCOMs let failures escape as exceptions, while GetStringByFileName, GeFileCheckSum and
 * FileCopy catch them and return an empty string or false. GetCOMs queries WMI for CH340/WCH and
 * "Comm Port" devices and numbers them into COMInfo objects. ProtobufSerialize and
 * ProtobufDeserialize are inverse byte-array wrappers around protobuf-net. The class keeps no
 * state, so its methods can be called in any order.
 */
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace IXVOTRA.Common
{
    public class CommonMethod
    {
        /// <summary>
        /// Win32 binding that takes a native file handle and returns false on failure; SetLastError
        /// lets Marshal.GetLastWin32Error read the cause.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FlushFileBuffers(IntPtr handel);

        /// <summary>
        /// 读取配置文件内容
        /// </summary>
        /// <param name="path">绝对路径</param>
        /// <returns></returns>
        public static string ReadFile(string path)
        {
            string fileContent = string.Empty;
            string dir = Path.GetDirectoryName(path);
            // If the parent directory is missing, the file cannot exist, so only the directory is
            // created and an empty string is returned without creating the file.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                return fileContent;
            }
            else
            {
                // OpenOrCreate means a missing file in an existing directory is created empty and
                // "" is returned; ReadWrite access makes opening a read-only file throw.
                using (FileStream fs = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
         /// 写入配置文件内容
         /// </summary>
         /// <param name="path">绝对路径</param>
         /// <param name="msg">要写入的内容</param>
        public static void WriteFile(string path, string msg)
        {
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // FileMode.Create truncates an existing file, so msg replaces all of its content;
            // WriteThrough asks the OS to write past its cache, and FileShare.ReadWrite lets
            // others keep the file open.
            using (FileStream fs = File.Open(path, new FileStreamOptions() { Access = FileAccess.ReadWrite, Mode = FileMode.Create, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough }))
            {
            
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(msg);
                    // Pushes buffered text into the stream before disposal; an empty msg leaves a
                    // zero-length file.
                    sw.Flush();
                }
                
            }
        }

        /// <summary>
        /// 删除某个文件夹本文件，主要用于删除备份配置文件过程。
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static bool DeleteFolder(string dirPath)
        {
            try
            {
                // Works depth-first: each subdirectory is emptied and removed by recursion before
                // this directory's files are deleted, because DirectoryInfo.Delete without
                // recursion fails on a non-empty directory.
                if (Directory.Exists(dirPath))
                {
                    DirectoryInfo fileInfo = new DirectoryInfo(dirPath);
                    //获取文件夹下的所有的文件夹和文件列表
                    DirectoryInfo[] dirs = fileInfo.GetDirectories();
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        DeleteFolder(dirs[i].FullName);//删除子文件夹及文件
                    }
                    FileInfo[] files = fileInfo.GetFiles();
                    for (int i = 0; i < files.Length; i++)
                    {
                        files[i].Delete();//删除子文件夹及文件
                    }
                    fileInfo.Delete();//删除当前文件夹
                    return true;
                }

                // A missing path or a plain file path returns false and deletes nothing; IO errors
                // are rethrown, possibly after part of the tree is already gone.
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public static byte[] ProtobufSerialize<T>(T arg)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(ms, arg);
                // The buffer takes the full serialized length, and the stream is rewound so Read
                // copies from the first byte.
                byte[] newBuff = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(newBuff, 0, newBuff.Length);
                return newBuff;
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T ProtobufDeserialize<T>(byte[] bytes)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // The stream is rewound to 0 because Deserialize reads from the current position;
                // a null array throws before any deserialization.
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = 0;
                return ProtoBuf.Serializer.Deserialize<T>(ms);
            }
        }
        
        /// <summary>
        /// 获取COM口进行排序后的集合
        /// </summary>
        /// <returns></returns>
        public static List<COMInfo> GetCOMs()
        {
            var comInfos = new List<COMInfo>();

            try
            {
                var comInfoList = new List<COMInfo>();
                var comInfoWCHList = new List<COMInfo>();
                #region MPC的COM口捕手CH340或WCH
                // A Win32_PnPEntity device is kept only when its Name contains one of the three
                // markers; WCH USB-SERIAL devices go to one list, and CH340 or Comm Port devices
                // go to the other.
                using (ManagementObjectSearcher search = new ManagementObjectSearcher("select * from Win32_PnPEntity"))
                {
                    var coms = search.Get();
                    foreach (ManagementBaseObject com in coms)
                    {
                        if (com?.Properties["Name"].Value != null && (com.Properties["Name"].Value.ToString().Contains("WCH USB-SERIAL") || com.Properties["Name"].Value.ToString().Contains("USB-SERIAL CH340") || com.Properties["Name"].Value.ToString().Contains("Comm Port")))
                        {
                            var name = com.Properties["Name"].Value.ToString();

                            if (name.Contains("WCH USB-SERIAL"))
                            {
                                // The name is split at its last '(': "WCH USB-SERIAL (COM5)" gives
                                // Name "WCH USB-SERIAL " (trailing space kept) and PortName
                                // "COM5"; a matching name without '(' makes Remove throw.
                                comInfoWCHList.Add(new COMInfo() { Name = name.Remove(name.LastIndexOf('(')), PortName = name.Substring(name.LastIndexOf('(')).Replace("(", "").Replace(")", "") });
                            }
                            else
                            {
                                comInfoList.Add(new COMInfo() { Name = name.Remove(name.LastIndexOf('(')), PortName = name.Substring(name.LastIndexOf('(')).Replace("(", "").Replace(")", "") });
                            }
                        }
                        // WCH entries are ordered by Name and the rest by PortName using
                        // culture-aware string comparison, so "COM10" sorts before "COM2".
                        comInfoWCHList.Sort((x, y) => string.Compare(x.Name, y.Name));
                        comInfoList.Sort((x, y) => string.Compare(x.PortName, y.PortName));
                    }
                }
                #endregion
                // WCH devices come first in the result, followed by the other matches.
                comInfos.AddRange(comInfoWCHList);
                comInfos.AddRange(comInfoList);

                for (var i = 0; i < comInfos.Count; i++)
                {
                    // ChannelIndex is 1-based over the combined order: two WCH ports and one CH340
                    // port get 1, 2 and 3.
                    comInfos[i].ChannelIndex = i + 1;
                }

                return comInfos;
            }
            catch (Exception ex)
            {
                // Any failure, including WMI errors and malformed names, surfaces as one Exception
                // that carries the original as InnerException.
                throw new Exception("内部错误", ex);
            }
        }

        /// <summary>
        /// 根据文件名读取文件里的内容
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetStringByFileName(string fileName)
        {
            string result = string.Empty;
            try
            {
                // A missing file and any exception both give an empty string, so callers cannot
                // tell an empty file from an unreadable one.
                if (File.Exists(fileName))
                {
                    // FileShare.ReadWrite lets this read a file that another process holds open
                    // for writing.
                    using (FileStream fs = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            result = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch { }
            return result;
        }


        /// <summary>
        /// 确保文件是否存在
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CheckExistsFile(string path)
        {
            //判断路径是否为文件夹
            if (Directory.Exists(path))
            {
                //判断该文件夹是否为空文件夹，如果为空就返回；如果不为空就递归查询该文件夹是否有文件
                if (Directory.GetFiles(path).Length > 0)
                {
                    return true;
                }
                else
                {
                    // Subdirectories are searched in order and the search stops at the first hit:
                    // for a/ holding only a/b/c.txt, the call on a/b returns true, so the call on
                    // a does too.
                    string[] dic = Directory.GetDirectories(path);
                    if (dic.Length > 0)
                    {
                        foreach (var dirs in dic)
                        {
                            if (CheckExistsFile(dirs))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // A file path, a missing path, or a directory tree with no files at any depth gives
            // false.
            return false;
        }

        /// <summary>
        /// 获取文件校验和
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GeFileCheckSum(string path)
        {
            try
            {
                using (var sha1 = SHA1.Create())
                {
                    using (var stream = File.OpenRead(path))
                    {
                        //必须SHA1，否则Android或iOS获取校验和不一致
                        byte[] checkSum = sha1.ComputeHash(stream);
                        // Produces uppercase hex with no separators, 40 characters for the 20-byte
                        // SHA-1 digest.
                        return Convert.ToHexString(checkSum);
                    }
                }
            }
            catch (Exception)
            {
                // A missing, locked or unreadable file gives an empty string instead of an
                // exception.
                return string.Empty;
            }
            
        }

        /// <summary>
        /// 拷贝文件到一个目标目录。
        //文件如果存在，直接覆盖。
        /// </summary>
        /// <param name="sourcePath">源目录</param>
        /// <param name="desPath">目标目录</param>
        /// <returns></returns>
        public static bool FileCopy(string sourcePath, string desPath)
        {
            try
            {
                //目标目录指向的文件是否存在。
                //存在，先删除文件。再重新拷贝。
                if (File.Exists(desPath))
                {
                    // The destination is removed before the source is opened, so if the source
                    // then fails to open, false is returned and the old destination is already
                    // gone.
                    File.Delete(desPath);
                }
                // The source is opened for reading only and must already exist, so a missing
                // source fails and a read-only source can be copied.
                using (FileStream sourceStream = File.Open(sourcePath, new FileStreamOptions() { Access = FileAccess.Read, Mode = FileMode.Open, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough }))
                {
                    // FileMode.Create makes the destination file, whose parent directory must
                    // already exist, and CopyTo copies the source from start to end.
                    using (FileStream desStream = File.Open(desPath, new FileStreamOptions() { Access = FileAccess.ReadWrite, Mode = FileMode.Create, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough }))
                    {
                        sourceStream.CopyTo(desStream);
                    }
                }
                return true;
            }
            catch
            {


            }
            // Any exception from deleting, opening or copying ends here and is reported only as
            // false.
            return false;
        }

    }
}
