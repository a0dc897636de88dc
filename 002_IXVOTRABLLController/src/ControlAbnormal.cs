/*
 * Keeps a list of active abnormal conditions, one entry per error code, and tells whether control
 * is allowed. Add, Remove, Clear, Count and GetLastResult all lock the list's SyncRoot, so they
 * may be called from different threads. The newest entry is the one reported as the last result.
 */
using System.Collections;
using IXVOTRA.Common;
namespace IXVOTRA.BLL.Controller {
    public class ControlAbnormal {
        record Abnormal(int ErrorCode, string Message);
        readonly List<Abnormal> _AbnormalList = new();


        public int Count { get { lock(((ICollection)_AbnormalList).SyncRoot) { return _AbnormalList.Count;} } }
        /// <summary>
        /// Control is allowed only while the list holds no entry.
        /// </summary>
        public bool IsControlAble => Count == 0;

        public ControlAbnormal() {
        }

        public void Clear() {
            lock (((ICollection)_AbnormalList).SyncRoot) {
                _AbnormalList.Clear();
            }
        }
        /// <summary>
        /// Takes no lock itself, so callers must already hold the SyncRoot lock. Returns -1 when
        /// the code is absent.
        /// </summary>
        int FindIndex(int errCode) {
            for (int i = _AbnormalList.Count, j = 0; j < i; j++) {
                if (_AbnormalList[j].ErrorCode == errCode) return j;
            }

            return -1;
        }
        /// <summary>
        /// Adding a code again replaces its entry and moves it to the end. For example, Add(5, a),
        /// Add(7, b), Add(5, c) leaves 7 and then 5 with message c, so GetLastResult reports 5 and
        /// c.
        /// </summary>
        public void Add(int errCode, string msg) {
            lock (((ICollection)_AbnormalList).SyncRoot) {
                int idx = FindIndex(errCode);
                if (idx != -1) _AbnormalList.RemoveAt(idx);
                _AbnormalList.Add(new Abnormal(errCode, msg));
            }
        }
        public void Add((int, string) errRecord) {
            Add(errRecord.Item1, errRecord.Item2);
        }


        public void Remove(int errCode) {
            lock (((ICollection)_AbnormalList).SyncRoot) {
                int idx = FindIndex(errCode);
                if (idx != -1) _AbnormalList.RemoveAt(idx);
            }
        }
        /// <summary>
        /// Returns null when the list is empty; otherwise an XResult built from the most recently
        /// added entry.
        /// </summary>
        public XResult? GetLastResult() {
            lock (((ICollection)_AbnormalList).SyncRoot) {
                int count = _AbnormalList.Count;
                if (count > 0) {
                    Abnormal record = _AbnormalList[count - 1];
                    return new XResult(record.ErrorCode, record.Message);
                }

                return null;
            }
        }
    }
}
