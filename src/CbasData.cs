/*
 * Holds the process-wide state shared by the tracking classes. CbasModel.InitState reads the
 * delegates and strings here to stamp each record. PrivotecCbas keeps lazy records in CachedData
 * and delivers finished tab-separated lines through the two events, with a flag saying whether to
 * send now.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Privotec.Cbas
{
    public class GlobalStatus
    {
        public Func<string> Func { get; set; } = () => string.Empty;
        public List<string> StatusNameList { get; set; } = new List<string>();
    }

    public static class CbasData
    {
        #region 静态数据的监听事件
        public static event Action<string, bool> OnPushCbas;
        public static event Action<string, bool> OnPushHardwareCbas;
        #endregion

        #region 静态数据，埋点数据的状态和处理
        public static string Mark { get; set; } = "hevofuture";
        public static string SoftwareVersion { get; set; }
        public static string OsVersion { get; set; }

        public static Func<string> UserId { get; set; }
        public static List<GlobalStatus> StatusFuncRules { get; set; } = new List<GlobalStatus>();
        public static List<CbasModel> CachedData = new List<CbasModel>();

        public static Func<bool, long> OpTime { get; set; }
        public static Func<string> ThemeType { get; set; }
        public static Func<string> QsId { get; set; }

        public static Func<string> Security_Code { get; set; }
        public static Func<string> Security_Market { get; set; }

        public static bool IsSendRightNow { get; set; } = false;
        public static bool IsCbasEnabled { get; set; } = true;
        #endregion

        /// <summary>
        /// Raising an event that has no subscribers does nothing, so a line pushed before anyone
        /// subscribes is dropped.
        /// </summary>
        internal static void PushCbas(string data, bool isSendRightNow)
        {
            OnPushCbas?.Invoke(data, isSendRightNow);
        }

        internal static void PushHardwareCbas(string data, bool isSendRightNow)
        {
            OnPushHardwareCbas?.Invoke(data, isSendRightNow);
        }

        /// <summary>
        /// Each read takes a new number under Interlocked. When the increment reaches 1000000, the
        /// counter is reset to 0 and the old value is returned, so numbers run 1 to 1000000 and
        /// then restart at 1.
        /// </summary>
        internal static int OpNumber
        {
            get
            {
                int new_data = Interlocked.Increment(ref m_action_rank);
                return new_data >= 1000000 ? Interlocked.Exchange(ref m_action_rank, 0) : new_data;
            }
        }

        private static int m_action_rank = 0;
    }

}
