/*
 * Wraps SharpZipLib to pack files and folders into zip archives and to extract them, optionally
 * with a password and progress reporting. Each packing method opens a ZipOutputStream on a file
 * made by File.Create, adds one ZipEntry per file and writes its bytes; the folder methods recurse
 * and add entries only for files, so empty folders are left out. Entry names are cut from paths at
 * the last backslash. Both extract methods read entries in order from a ZipInputStream, skip
 * entries that resolve outside the target folder, and copy data in 2048-byte chunks.
 * UnZipWithPercent first walks the archive once to total entry lengths for its progress callback.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace IXVOTRA.ConfigCenter;

public class ZipHelper
{
    /// <summary>
    /// zip压缩文件
    /// </summary>
    /// <param name="fileToZip">需要压缩的文件</param>
    /// <param name="zipedFile">压缩后的文件</param>
    /// <param name="compressionLevel">压缩等级1-9 （1最差～9最好）</param>
    /// <param name="blockSize">每次读取的大小 尽量大一些以提高压缩效率</param>
    public static void ZipFile(string fileToZip, string zipedFile, int compressionLevel, int blockSize)
    {
        //如果文件没有找到，则报错
        if (!File.Exists(fileToZip))
        {
            // Checked before File.Create, so a missing source leaves no archive file behind.
            throw new FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
        }

        using (FileStream streamToZip = File.Create(zipedFile))
        {
            using (ZipOutputStream zipedStream = new ZipOutputStream(streamToZip))
            {
                using (FileStream fileToZipStream = new FileStream(fileToZip, FileMode.Open, FileAccess.Read))
                {
                    // Entry name is the text after the last backslash: "C:\\data\\a.cfg" gives
                    // "a.cfg". A path without backslashes is used whole, since LastIndexOf returns
                    // -1.
                    string fileName = fileToZip.Substring(fileToZip.LastIndexOf("\\") + 1);
                    ZipEntry zipEntry = new ZipEntry(fileName);
                    zipedStream.PutNextEntry(zipEntry);
                    zipedStream.SetLevel(compressionLevel);
                    // blockSize sets the chunk size. With 0, the first Read returns 0 and the
                    // entry is written empty.
                    byte[] buffer = new byte[blockSize];
                    int sizeRead = 0;
                    try
                    {
                        // The last pass reads 0 bytes, writes nothing and ends the loop.
                        do
                        {
                            sizeRead = fileToZipStream.Read(buffer, 0, buffer.Length);
                            zipedStream.Write(buffer, 0, sizeRead);
                        }
                        while (sizeRead > 0);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    fileToZipStream.Close();
                }
                // Finish writes the zip central directory; the archive cannot be read without it.
                zipedStream.Finish();
                zipedStream.Close();
            }
            streamToZip.Close();
        }
    }

    /// <summary>
    /// 文件压缩
    /// </summary>
    /// <param name="fileToZip"></param>
    /// <param name="zipedFile"></param>
    public static void ZipFile(string fileToZip, string zipedFile)
    {
        if (!File.Exists(fileToZip))
        {
            throw new FileNotFoundException("指定要压缩的文件: " + fileToZip + " 不存在!");
        }
        // Unlike the overload above, this reads the whole source into memory with one Read call
        // and always uses compression level 5.
        using (FileStream fileStreamIn = File.OpenRead(fileToZip))
        {
            byte[] fileBytes = new byte[fileStreamIn.Length];
            fileStreamIn.Read(fileBytes, 0, fileBytes.Length);
            fileStreamIn.Close();
            using (FileStream fileStreamOut = File.Create(zipedFile))
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(fileStreamOut))
                {
                    string fileName = fileToZip.Substring(fileToZip.LastIndexOf("\\") + 1);
                    ZipEntry entry = new ZipEntry(fileName);
                    zipStream.PutNextEntry(entry);
                    zipStream.SetLevel(5);
                    zipStream.Write(fileBytes, 0, fileBytes.Length);
                    zipStream.Finish();
                    zipStream.Close();
                }
            }
        }
    }

    /// <summary>
    /// 文件夹压缩
    /// </summary>
    /// <param name="strDirectory"></param>
    /// <param name="zipedFile"></param>
    public static void ZipFileDirectory(string strDirectory, string zipedFile)
    {

        // File.Create replaces any existing archive at zipedFile.
        using (FileStream fileStreamIn = File.Create(zipedFile))
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(fileStreamIn))
            {
                // Starts with an empty parent path, so files directly inside strDirectory get bare
                // names.
                ZipSetp(strDirectory, zipStream, "");
            }
        }

    }


    /// <summary>
    /// 递归文件夹压缩
    /// </summary>
    /// <param name="strDirectory"></param>
    /// <param name="zipStream"></param>
    /// <param name="parentPath"></param>
    private static void ZipSetp(string strDirectory, ZipOutputStream zipStream, string parentPath)
    {
        // Adds a trailing separator. An empty strDirectory makes the index -1 and throws
        // IndexOutOfRangeException.
        if (strDirectory[strDirectory.Length - 1] != Path.DirectorySeparatorChar)
        {
            strDirectory += Path.DirectorySeparatorChar;
        }

        // One Crc32 object is reused for every file at this level and reset before each file.
        Crc32 crc = new Crc32();

        // Returns only this folder's direct files and subfolders; deeper levels are reached by
        // recursion.
        string[] filenames = Directory.GetFileSystemEntries(strDirectory);

        foreach (string file in filenames)// 遍历所有的文件和目录
        {

            if (Directory.Exists(file))// 先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
            {

                string pPath = parentPath;

                // Builds the subfolder's entry prefix. For root "D:\\cfg", folder "D:\\cfg\\sub"
                // gives "sub\\", so its file x.json becomes "sub\\x.json".
                pPath += file.Substring(file.LastIndexOf("\\") + 1);

                pPath += "\\";

                ZipSetp(file, zipStream, pPath);
            }
            else // 否则直接压缩文件
            {
                using (FileStream fileStream = File.OpenRead(file))
                {
                    // The whole file is held in memory so its CRC and size can be set on the entry
                    // before it is written.
                    byte[] buffer = new byte[fileStream.Length];

                    fileStream.Read(buffer, 0, buffer.Length);

                    string tempfile = parentPath + file.Substring(file.LastIndexOf("\\") + 1);

                    ZipEntry entry = new ZipEntry(tempfile);

                    // Stamps the entry with the current time, not the file's own modified time.
                    entry.DateTime = DateTime.Now;

                    entry.Size = fileStream.Length;

                    fileStream.Close();

                    crc.Reset();

                    crc.Update(buffer);

                    entry.Crc = crc.Value;

                    // Putting a new entry closes the previous one in the stream.
                    zipStream.PutNextEntry(entry);

                    zipStream.Write(buffer, 0, buffer.Length);

                }
            }
        }
    }

    /// <summary>   
    /// 功能：解压缩      
    /// </summary>   
    /// <param name="zipedFile">压缩文件</param>   
    /// <param name="password">解压密</param>   
    /// <param name="strDirectory">解压文件夹</param>   
    /// <param name="overWrite">是否覆盖已存在文件</param>   
    public static void UnZip(string zipedFile, string strDirectory, string password, bool overWrite)
    {

        // An empty target means extracting into the current working directory.
        if (strDirectory == "")
            strDirectory = Directory.GetCurrentDirectory();

        // A trailing backslash is needed because paths below are built by plain concatenation.
        if (!strDirectory.EndsWith("\\"))
            strDirectory = strDirectory + "\\";

        using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile)))
        {

            // Set before the first GetNextEntry so encrypted entries can be read.
            s.Password = password;
            ZipEntry theEntry;

            while ((theEntry = s.GetNextEntry()) != null)
            {

                string directoryName = "";
                string pathToZip = "";
                pathToZip = theEntry.Name;
                // Skips entries that resolve outside the target folder. With target "C:\\out\\",
                // entry "..\\x.txt" resolves to "C:\\x.txt", which does not start with
                // "C:\\out\\", so nothing is written for it.
                if (!Path.GetFullPath(strDirectory + pathToZip).StartsWith(Path.GetFullPath(strDirectory), StringComparison.OrdinalIgnoreCase))
                    continue;

                if (pathToZip != "")
                    directoryName = Path.GetDirectoryName(pathToZip) + "\\";

                string fileName = Path.GetFileName(pathToZip);

                // Runs for every entry, so folder-only entries still create their folders.
                Directory.CreateDirectory(strDirectory + directoryName);

                // Folder entries have an empty file name, and nothing more is done for them.
                if (fileName != "")
                {
                    // Writes when the file does not exist yet or overWrite is true; otherwise the
                    // existing file is kept and the entry's data is not read.
                    if ((File.Exists(strDirectory + directoryName + fileName) && overWrite) || (!(File.Exists(strDirectory + directoryName + fileName))))
                    {
                        using (FileStream streamWriter = File.Create(strDirectory + directoryName + fileName))
                        {

                            int size = 2048;
                            byte[] data = new byte[2048];
                            // Copies the entry in 2048-byte chunks until Read returns 0 at the
                            // entry's end.
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                    streamWriter.Write(data, 0, size);

                                else
                                    break;
                            }

                            streamWriter.Close();

                        }
                    }
                }
            }
            s.Close();
        }
    }

    /// <summary>   
    /// 功能：解压缩      
    /// </summary>   
    /// <param name="zipedFile">压缩文件</param>   
    /// <param name="password">解压密</param>   
    /// <param name="strDirectory">解压文件夹</param>   
    /// <param name="overWrite">是否覆盖已存在文件</param>   
    public static bool UnZipWithPercent(string zipedFile, string strDirectory, string password, bool overWrite, Func<double, double, double> func, CancellationTokenSource cancellationToken = null)
    {
        if (strDirectory == "")
            strDirectory = Directory.GetCurrentDirectory();

        if (!strDirectory.EndsWith("\\"))
            strDirectory = strDirectory + "\\";
        // Running totals passed to func: the sum of entry lengths from the first pass, and the
        // bytes written so far.
        double fileLengthSum = 0;
        double readFileLength = 0;
        //先遍历zip文件， 获取壮大长度
        using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile)))
        {
            ZipEntry theEntry;
            // First pass, only to total the lengths; no password is set and nothing is written.
            while ((theEntry = s.GetNextEntry()) != null)
            {
                if (cancellationToken != null && cancellationToken.Token.IsCancellationRequested)
                {
                    return false;
                }
                // Adds the stream's reported length for the current entry to the total.
                fileLengthSum += s.Length;
            }
            s.Close();
        }

        // Second pass over a freshly opened stream, since the first one has already reached its
        // end.
        using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile)))
        {

            s.Password = password;
            ZipEntry theEntry;

            while ((theEntry = s.GetNextEntry()) != null)
            {
                // Cancellation is checked between entries and again before each chunk. Files
                // written before that point stay on disk and the method returns false.
                if (cancellationToken != null && cancellationToken.Token.IsCancellationRequested)
                {
                    return false;
                }
                string directoryName = "";
                string pathToZip = "";
                pathToZip = theEntry.Name;
                // The same outside-folder check as UnZip; bytes of skipped entries are never
                // counted in readFileLength.
                if (!Path.GetFullPath(strDirectory + pathToZip).StartsWith(Path.GetFullPath(strDirectory), StringComparison.OrdinalIgnoreCase))
                    continue;

                if (pathToZip != "")
                    directoryName = Path.GetDirectoryName(pathToZip) + "\\";

                string fileName = Path.GetFileName(pathToZip);

                Directory.CreateDirectory(strDirectory + directoryName);

                if (fileName != "")
                {
                    // Entries kept because the file exists and overWrite is false are not read, so
                    // their bytes are not added to readFileLength either.
                    if ((File.Exists(strDirectory + directoryName + fileName) && overWrite) || (!(File.Exists(strDirectory + directoryName + fileName))))
                    {
                        using (FileStream streamWriter = File.Create(strDirectory + directoryName + fileName))
                        {

                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                if (cancellationToken != null && cancellationToken.Token.IsCancellationRequested)
                                {
                                    return false;
                                }
                                size = s.Read(data, 0, data.Length);
                                readFileLength += size;

                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                    // Called after each written chunk. With a total of 10000, the
                                    // first 2048-byte chunk calls func(10000, 2048). The return
                                    // value is not used.
                                    func.Invoke(fileLengthSum, readFileLength);
                                }

                                else
                                    break;
                            }

                            streamWriter.Close();

                        }
                    }
                }
            }
            s.Close();

        }
        // Reached only when every entry has been handled without cancellation.
        return true;
    }
    /// <summary>
    /// 压缩文件加密
    /// </summary>
    /// <param name="strFile">为需要压缩的文件夹的绝对路径</param>
    /// <param name="strZip">为生成的压缩文件名字和路径</param>
    /// <param name="password">为压缩包添加的密码</param>
    public static void ZipFilePwd(string[] strFile, string strZip, string password)
    {
        // File.Create replaces any existing archive. Level 9 and the password apply to every entry
        // added below.
        ZipOutputStream s = new ZipOutputStream(File.Create(strZip));
        s.SetLevel(9);
        s.Password = password;
        for (int i = 0, s_Length = strFile.Length; i < s_Length; i++)
        {
            string s1 = strFile[i];
            //判断是目录还是具体文件
            if (Directory.Exists(s1))
            {
                // The folder path is passed both as the folder to walk and as the root used for
                // entry names.
                ZipDirectory(s1, s, s1);
            }
            // Checked on its own, not as an else. Paths that are neither a folder nor a file are
            // skipped without error.
            if (File.Exists(s1))
            {
                ZipFile(s1, s);
            }
        }
        // Finish completes the archive after all entries from every path have been added.
        s.Finish();
        s.Close();
    }

    /// <summary>
    /// 单个文件压缩加密
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="ZipStream"></param>
    public static void ZipFile(string filepath, ZipOutputStream ZipStream)
    {
        //如果文件没有找到，则报错
        if (!File.Exists(filepath))
        {
            throw new FileNotFoundException("指定要压缩的文件: " + filepath + " 不存在!");
        }

        Crc32 crc32 = new Crc32();

        FileStream s = File.OpenRead(filepath);

        byte[] buffer = new byte[s.Length];
        s.Read(buffer, 0, buffer.Length);

        // Keeps only the file name after the last backslash, so files with the same name from
        // different folders get the same entry name.
        string tmpEntry = filepath.Substring(filepath.LastIndexOf("\\") + 1);

        ZipEntry entry = new ZipEntry(tmpEntry);
        entry.DateTime = System.DateTime.Now;
        // Size and CRC come from the whole-file buffer and are set before PutNextEntry.
        entry.Size = s.Length;

        s.Close();

        crc32.Reset();
        crc32.Update(buffer);

        entry.Crc = crc32.Value;
        ZipStream.PutNextEntry(entry);
        ZipStream.Write(buffer, 0, buffer.Length);
    }


    //目录压缩
    private static void ZipDirectory(string strFile, ZipOutputStream s, string staticFile)
    {
        Crc32 crc32 = new Crc32();
        string[] filenames = Directory.GetFileSystemEntries(strFile);
        foreach (string file in filenames)
        {
            //检查是文件还是目录
            if (Directory.Exists(file))
            {
                // Recurses with the same root, so every entry name is cut relative to the first
                // folder's parent.
                ZipDirectory(file, s, staticFile);
            }

            else
            {
                //打开压缩文件
                FileStream fs = File.OpenRead(file);
                //读缓冲
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);

                //建立压缩实体，将文件名去掉目录名称部分传进去
                string tmpFile = file.Substring(staticFile.LastIndexOf("\\") + 1);
                // Entry names keep the root folder's own name. For root "D:\\logs", file
                // "D:\\logs\\2\\a.txt" becomes "logs\\2\\a.txt".
                ZipEntry entry = new ZipEntry(tmpFile);

                entry.DateTime = System.DateTime.Now;
                entry.Size = fs.Length;
                fs.Close();

                crc32.Reset();
                crc32.Update(buffer);
                entry.Crc = crc32.Value;
                s.PutNextEntry(entry);
                s.Write(buffer, 0, buffer.Length);
                // Prints each packed file's full path to the console.
                Console.WriteLine(file);
            }
        }
    }

    public static string zipPassword = "<ZIP_PASSWORD>";
}
