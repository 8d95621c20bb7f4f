/*
 * Carries one record from creation to rendering. InitState stamps it from CbasData, StartTask adds
 * the input, kind, path, extra pairs and user id, and ConvertToStatic copies it into the shared
 * CbasFields slots.
 */
using System.Collections.Generic;

namespace Privotec.Cbas
{
    public class CbasModel
    {
        public string Theme { get; set; } = "dark";
        public string UserId { get; set; } = "NULL";
        /// <summary>
        /// QSId
        /// </summary>
        public string QsId { get; set; } = "200";
        public string OsVersion { get; set; } = "uos";
        public string SoftWareVersion { get; set; } = "1.5.1.0";
        /// <summary>
        /// Privotec_Future: hevofuture
        /// Privotec_Stock: hevostock
        /// </summary>
        public string Mark { get; set; } = "hevofuture";

        public Dictionary<string, string> KeyValuePair { get; set; } = new Dictionary<string, string>();

        public int No { get; set; }
        public long OpTime { get; set; }

        public string Security_Code { get; set; }

        public string Security_Market { get; set; }

        public CbasKeyInput CbasKeyInput { get; set; } = CbasKeyInput.NoneKey;
        public CbasMouseInput CbasMouseInput { get; set; } = CbasMouseInput.NoneMouse;

        /// <summary>
        /// StartTask stores the caller's own list here, so the "hf" it inserts also changes that
        /// list.
        /// </summary>
        public List<string> Path { get; set; } = new List<string>();
        public CbasBurying CbasBurying { get; set; }

        /// <summary>
        /// Consumes a sequence number and invokes QsId, OpTime, ThemeType, Security_Code and
        /// Security_Market, so all of them must be set before this runs or it throws. isLazy is
        /// passed unchanged to OpTime.
        /// </summary>
        public static CbasModel InitState(bool isLazy) => 
            new CbasModel
            {
                No = CbasData.OpNumber,
                QsId = CbasData.QsId.Invoke(),
                OpTime = CbasData.OpTime.Invoke(isLazy),
                OsVersion = CbasData.OsVersion,
                SoftWareVersion = CbasData.SoftwareVersion,
                Mark = CbasData.Mark,
                Theme = CbasData.ThemeType.Invoke(),
                Security_Code = CbasData.Security_Code.Invoke(),
                Security_Market = CbasData.Security_Market.Invoke()
            };
    }
}
