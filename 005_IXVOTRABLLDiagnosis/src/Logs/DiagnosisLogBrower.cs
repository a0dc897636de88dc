/*
 * Reads a diagnosis log file forward or backward, one line per call. The file is opened read-only
 * with ReadWrite sharing, so it can be read while a logger still writes to it. If the path does
 * not exist, the reader stays StreamReader.Null and FileName stays empty. The backward position is
 * kept in _OffsetFromEnd, which only moves toward the start of the file.
 */
using System;
using System.Text;
using System.IO;

using Xmas12.Log;

namespace IXVOTRA.BLL.Diagnosis.Logs
{
    public class DiagnosisLogBrower : IDisposable
    {
        private const int BUFFERSIZE = 4096;
        private StreamReader _Reader = StreamReader.Null;
        private byte[] _Buffer = new byte[BUFFERSIZE];
        private string _FileName = string.Empty;
        public string FileName { get { return _FileName; } }
        private int _CurrentLineNumber = 0;
        public int CurrentLineNumber { get { return _CurrentLineNumber; } set { _CurrentLineNumber = value; } }

        #region Dispose
        private bool disposed = false;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
                return;
            if (disposing)
            {
                // The Null sentinel means no file is open, so a browser built for a missing path,
                // or one disposed twice, skips closing.
                if (this._Reader != StreamReader.Null)
                {
                    this._Reader.Close();
                    this._Reader.Dispose();
                    this._Reader = StreamReader.Null;
                }
                this._FileName = string.Empty;
            }
            this.disposed = true;
        }

        ~DiagnosisLogBrower()
        {
            Dispose(false);
        }
        #endregion


        private DiagnosisLogBrower() { }

        internal DiagnosisLogBrower(string fileName)
        {
            if (File.Exists(fileName))
            {
                this._FileName = fileName;
                FileStream stream = new FileStream(fileName, FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
                this._Reader = new StreamReader(stream);
            }
        }

        /// <summary>
        /// Accepts a line that splits on non-breaking spaces into at least four columns, where the
        /// first column parses as an invariant date and the second as an integer. The parsed values
        /// serve only as a check, and logItem is left null. The integer is cast unchecked to
        /// ushort, so 70000 becomes 4464.
        /// </summary>
        public bool TryParse(string line, out DiagnosisLogItem logItem)
        {
            logItem = null;
            if (string.IsNullOrEmpty(line)) return false;
            else
            {
                var columns = line.Split('\u00A0');
                if (columns != null && columns.Length >= 4)
                {
                    try
                    {
                        DateTime dt = DateTime.Parse(columns[0], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        ushort code = (ushort)int.Parse(columns[1]);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                    return false;
            }
        }

        public string ReadLine()
        {
           return  _Reader.ReadLine();            
        }

        private int _OffsetFromEnd = 0;
        /// <summary>
        /// Walks bytes backward until it finds a newline after at least one counted byte, then
        /// reads the counted bytes that follow that newline as UTF-8. For the file "ab\ncd\n", the
        /// first call returns "cd" and leaves the offset at -4, the second reaches the start and
        /// returns "ab", and the third returns null.
        /// </summary>
        public string ReverseReadLine()
        {
            if (-_OffsetFromEnd >= _Reader.BaseStream.Length) return null;

            int charLen = 0;
            _Reader.BaseStream.Seek(_OffsetFromEnd, SeekOrigin.End);
            int ichar = 0;
            if (_OffsetFromEnd == 0)
            {
                _OffsetFromEnd--;
                this._Reader.BaseStream.Seek(_OffsetFromEnd, SeekOrigin.End);
            }

            while ((ichar = _Reader.BaseStream.ReadByte()) != '\n' || charLen == 0)
            {
                // Carriage returns are not counted. Empty lines are skipped, because a newline
                // ends the scan only once charLen is above zero.
                if (ichar != '\r' && ichar != '\n')
                    charLen++;

                _OffsetFromEnd--;
                if(-_OffsetFromEnd>_Reader.BaseStream.Length)
                {
                    _Reader.BaseStream.Seek(0, SeekOrigin.Begin);
                    break;
                }
                _Reader.BaseStream.Seek(_OffsetFromEnd, SeekOrigin.End);
            }
            byte[] buff = new byte[charLen];
            _Reader.BaseStream.Read(buff, 0, buff.Length);

            return Encoding.UTF8.GetString(buff, 0, charLen);
        }
    }
}
