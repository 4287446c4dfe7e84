/*
 * Gathers messages into separate error, warning and log lists on one static instance and hands
 * them to the caller. Init must run before any static method, because each one forwards to that
 * instance. Calling Init again discards entries that were not yet extracted. The list is chosen by
 * the method called, not by the HELResult passed, so OutPut with an error code still lands in the
 * log list.
 */
using System.Collections.Generic;
using ZalvaTia.Common;

namespace ZalvaTia.Debug
{
    /// <summary>
    /// ログを格納するためのクラス
    /// </summary>
    public class Log
    {
        private static Log instance;

        private List<HELStatus> m_ErrorList = new List<HELStatus>();
        private List<HELStatus> m_WarnList = new List<HELStatus>();
        private List<HELStatus> m_LogList = new List<HELStatus>();

        public static void Init()
        {
            instance = new Log();
        }

        /// <summary>
        /// Appends every stored entry to the caller's lists, which must be non-null, and then
        /// clears them. Each entry is handed out once, so a second call with no new output adds
        /// nothing.
        /// </summary>
        public static void ExtractLog(ref List<HELStatus> ErrorList, ref List<HELStatus> WarnList, ref List<HELStatus> LogList)
        {
            instance.DoExtract(ref ErrorList, ref WarnList, ref LogList);
        }

        private void Clear()
        {
            m_ErrorList.Clear();
            m_WarnList.Clear();
            m_LogList.Clear();
        }
        public void DoExtract(ref List<HELStatus> ErrorList, ref List<HELStatus> WarnList, ref List<HELStatus> LogList)
        {
            // Entries keep the order in which they were recorded.
            foreach (HELStatus item in this.m_ErrorList)
            {
                ErrorList.Add(item);
            }
            foreach (HELStatus item in this.m_WarnList)
            {
                WarnList.Add(item);
            }
            foreach (HELStatus item in this.m_LogList)
            {
                LogList.Add(item);
            }
            // The caller's lists keep the same HELStatus objects; clearing only empties this
            // instance's lists.
            Clear();
        }
        public static void OutPut(string Message)
        {
            instance.DoOutPut(Message);
        }
        public static void OutPut(HELResult result, string name, string param, string message)
        {
            instance.DoOutPut(result, name, param, message);
        }
        /// <summary>
        /// The message-only overloads use a default result for each list: HEL_DEBUG here,
        /// HEL_WARNING_UNKNOWN for warnings and HEL_ERROR_UNKNOWN for errors, with empty name and
        /// param.
        /// </summary>
        public void DoOutPut(string Message)
        {
            this.m_LogList.Add(new HELStatus(HELResult.HEL_DEBUG, "", "", Message));
        }
        public void DoOutPut(HELResult result, string name, string param, string message)
        {
            this.m_LogList.Add(new HELStatus(result, name, param, message));
        }
        public static void OutPutWarn(string Message)
        {
            instance.DoOutPutWarn(Message);
        }
        public static void OutPutWarn(HELResult result, string name, string param, string message)
        {
            instance.DoOutPutWarn(result, name , param , message);
        }
        public void DoOutPutWarn(string Message)
        {
            this.m_WarnList.Add(new HELStatus(HELResult.HEL_WARNING_UNKNOWN, "", "", Message));
        }

        public void DoOutPutWarn(HELResult result, string name, string param, string message)
        {
            this.m_WarnList.Add(new HELStatus(result, name, param, message));
        }

        public static void OutPutError(string Message)
        {
            instance.DoOutPutError(Message);
        }

        public static void OutPutError(HELResult result, string name, string param, string message)
        {
            instance.DoOutPutError(result ,name ,param ,message);
        }

        public void DoOutPutError(string Message)
        {
            this.m_ErrorList.Add(new HELStatus(HELResult.HEL_ERROR_UNKNOWN, "", "", Message));
        }

        public void DoOutPutError(HELResult result, string name, string param, string message)
        {
            this.m_ErrorList.Add(new HELStatus(result, name, param, message));
        }
    }
}
