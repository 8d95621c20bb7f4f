/*
 * Sets the CbasData providers once, attaches console writers to both events, then drives
 * PrivotecCbas.Current through each kind of send, a cached batch and a final flush, so each raised
 * event shows up as one console line.
 */
using System;
using System.Collections.Generic;

namespace Privotec.Cbas.Example
{
    /// <summary>
    /// Does a calling application's part: sets CbasData, subscribes to both events and writes one
    /// line per raised event with the event's name, the send-now flag and the line as raised.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            CbasData.UserId = () => "user01";
            // The lazy flag is ignored here, so cached and immediate records alike get the current
            // Unix time in milliseconds.
            CbasData.OpTime = isLazy => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            CbasData.ThemeType = () => "dark";
            CbasData.QsId = () => "200";
            CbasData.Security_Code = () => "600000";
            CbasData.Security_Market = () => "SH";
            CbasData.SoftwareVersion = "1.5.1.0";
            CbasData.OsVersion = "uos";

            CbasData.OnPushCbas += (line, isSendRightNow) => Console.WriteLine($"OnPushCbas\t{isSendRightNow}\t{line}");
            CbasData.OnPushHardwareCbas += (line, isSendRightNow) => Console.WriteLine($"OnPushHardwareCbas\t{isSendRightNow}\t{line}");

            var cbas = PrivotecCbas.Current;
            cbas.SendHardwareInfo("cpu", "8GB");
            var ctrlA = new CbasKeyInput { Ctrl_press = true, Key_value = 65 };
            var extras = new Dictionary<string, string> { { "price", "10.5" }, { "volume", "100" } };
            cbas.SendAction(ctrlA, CbasMouseInput.LeftButtonDown, extras, false, true, new List<string> { "main", "buy" });
            cbas.SendShow(false, new List<string> { "main", "quote" });
            cbas.SendDisplay(false, new List<string> { "main", "chart" });
            // With true here, this status and the following action (its fourth argument true) are
            // held in CbasData.CachedData instead of being raised; PushCacheData below raises
            // them.
            cbas.SendStatus(true, new List<string> { "main", "login" });
            cbas.SendAction(ctrlA, CbasMouseInput.LeftButtonDown, null, true, false, new List<string> { "main", "sell" });
            cbas.PushCacheData();
            cbas.SendHardwareInfo("cpu", "8GB");
            // The tests expect PushAll to raise each event once, with an empty line and true.
            cbas.PushAll();
        }
    }
}
