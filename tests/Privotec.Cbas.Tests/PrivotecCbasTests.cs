/*
 * Checks the tab-separated lines that PrivotecCbas raises through CbasData.OnPushCbas and
 * OnPushHardwareCbas. The constructor fixes every provider to known values and records each raised
 * line with its flag. The tests call send methods and compare columns. Dispose writes back the
 * captured settings and empties the cache and Extra_01 so nothing carries into the next test.
 * Column 0 keeps counting across calls, so tests compare numbers relative to the first one they
 * read.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Privotec.Cbas.Tests
{
    /// <summary>
    /// The library's state is static, so every test stays in this one class and none run in
    /// parallel. Each test starts from the same CbasData settings and gets them back in Dispose.
    /// </summary>
    public class PrivotecCbasTests : IDisposable
    {
        #region 测试环境
        /// <summary>
        /// xUnit builds a new instance for each test, so these lists only hold lines raised during
        /// the current test.
        /// </summary>
        private readonly List<(string Line, bool Flag)> lines = new List<(string Line, bool Flag)>();
        private readonly List<(string Line, bool Flag)> hardwareLines = new List<(string Line, bool Flag)>();
        private readonly PrivotecCbas cbas = PrivotecCbas.Current;

        /// <summary>
        /// Field initializers run before the constructor body, so these capture the settings as
        /// they were before the overrides below; Dispose writes them back.
        /// </summary>
        private readonly Func<string> userId = CbasData.UserId;
        private readonly Func<bool, long> opTime = CbasData.OpTime;
        private readonly Func<string> themeType = CbasData.ThemeType;
        private readonly Func<string> qsId = CbasData.QsId;
        private readonly Func<string> securityCode = CbasData.Security_Code;
        private readonly Func<string> securityMarket = CbasData.Security_Market;
        private readonly string softwareVersion = CbasData.SoftwareVersion;
        private readonly string osVersion = CbasData.OsVersion;
        private readonly string mark = CbasData.Mark;
        private readonly bool isSendRightNow = CbasData.IsSendRightNow;
        private readonly bool isCbasEnabled = CbasData.IsCbasEnabled;

        public PrivotecCbasTests()
        {
            CbasData.UserId = () => "u1";
            // Lazy and immediate calls get different times, 111 and 222, so column 1 shows which
            // one a record used; even replayed cached records are expected to carry 222.
            CbasData.OpTime = isLazy => isLazy ? 111 : 222;
            CbasData.ThemeType = () => "light";
            CbasData.QsId = () => "300";
            CbasData.Security_Code = () => "600000";
            CbasData.Security_Market = () => "SH";
            CbasData.SoftwareVersion = "2.0";
            CbasData.OsVersion = "linux";
            CbasData.OnPushCbas += OnPushCbas;
            CbasData.OnPushHardwareCbas += OnPushHardwareCbas;
        }

        public void Dispose()
        {
            CbasData.OnPushCbas -= OnPushCbas;
            CbasData.OnPushHardwareCbas -= OnPushHardwareCbas;
            CbasData.UserId = userId;
            CbasData.OpTime = opTime;
            CbasData.ThemeType = themeType;
            CbasData.QsId = qsId;
            CbasData.Security_Code = securityCode;
            CbasData.Security_Market = securityMarket;
            CbasData.SoftwareVersion = softwareVersion;
            CbasData.OsVersion = osVersion;
            CbasData.Mark = mark;
            CbasData.IsSendRightNow = isSendRightNow;
            CbasData.IsCbasEnabled = isCbasEnabled;
            // The cache and Extra_01 have no saved value to restore, so they are emptied instead.
            CbasData.CachedData.Clear();
            CbasFields.Extra_01.Value = string.Empty;
        }

        private void OnPushCbas(string line, bool flag) => lines.Add((line, flag));

        private void OnPushHardwareCbas(string line, bool flag) => hardwareLines.Add((line, flag));

        /// <summary>
        /// Every record line must split into exactly 19 columns, or the calling test fails here.
        /// </summary>
        private static string[] Columns(string line)
        {
            var columns = line.Split('\t');
            Assert.Equal(19, columns.Length);
            return columns;
        }

        private static int Number(string line) => int.Parse(Columns(line)[0]);

        private static List<string> Path(params string[] segments) => new List<string>(segments);
        #endregion

        #region 功能
        [Fact]
        public void SendAction_PushesOneFullLineWithKeysMouseAndExtras()
        {
            var ctrlA = new CbasKeyInput { Ctrl_press = true, Key_value = 65 };
            var extras = new Dictionary<string, string> { { "k1", "v1" }, { "k2", "v2" } };

            cbas.SendAction(ctrlA, CbasMouseInput.LeftButtonDown, extras, false, true, Path("main", "buy"));

            var (line, flag) = Assert.Single(lines);
            Assert.True(flag);
            // Columns in order: number, time, hf_-prefixed name joined with a dot, keys with Ctrl
            // as 1 and key 65 last, mouse with left button down as 1, theme, an empty column,
            // user, QsId, OS, mark joined to version, type act, security code and market, three
            // empty columns, extras as key:value joined by commas, and the mark again.
            Assert.Equal(
                $"{Number(line)}\t222\thf_main.buy\t[1,0,0,65]\t[1,0,0]\tlight\t\tu1\t300\tlinux\thevofuture2.0\tact\t600000\tSH\t\t\t\tk1:v1,k2:v2\thevofuture",
                line);
        }

        [Fact]
        public void SendShowDisplayStatus_PushDefaultInputsAndTheirOwnType()
        {
            cbas.SendShow(true, Path("main", "quote"));
            cbas.SendDisplay(false, Path("main", "chart"));
            cbas.SendStatus(false, Path("main", "login"));

            // For SendShow the bool becomes the flag, while the lazy test shows SendStatus(true)
            // being cached, so the same bool means different things per method.
            Assert.Equal(new[] { true, false, false }, lines.ConvertAll(it => it.Flag));
            // Show, display and status names join segments with an underscore, unlike the dot in
            // action names.
            var expected = new[] { ("hf_main_quote", "show"), ("hf_main_chart", "dis"), ("hf_main_login", "sta") };
            var first = Number(lines[0].Line);
            for (int i = 0; i < expected.Length; i++)
            {
                var columns = Columns(lines[i].Line);
                Assert.Equal(first + i, int.Parse(columns[0]));
                Assert.Equal(expected[i].Item1, columns[2]);
                Assert.Equal("[0,0,0,0]", columns[3]);
                Assert.Equal("[0,0,0]", columns[4]);
                Assert.Equal(expected[i].Item2, columns[11]);
                Assert.Equal(string.Empty, columns[17]);
            }
        }

        [Fact]
        public void LazyRecords_AreCachedThenReplayedAsFreshStatus()
        {
            cbas.SendShow(false, Path("main"));
            var before = Number(lines[0].Line);

            cbas.SendStatus(true, Path("main", "login"));
            cbas.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, null, true, true, Path("main", "sell"));
            Assert.Single(lines);
            Assert.Equal(2, CbasData.CachedData.Count);

            cbas.PushCacheData();

            Assert.Empty(CbasData.CachedData);
            Assert.Equal(3, lines.Count);
            var login = Columns(lines[1].Line);
            var sell = Columns(lines[2].Line);
            // With before = 5, no raised line carries 6 or 7, and the replayed records get 8 and
            // 9, time 222, type sta and underscore names, even the one sent as an action.
            Assert.Equal((before + 3, "222", "hf_main_login", "sta"), (int.Parse(login[0]), login[1], login[2], login[11]));
            Assert.Equal((before + 4, "222", "hf_main_sell", "sta"), (int.Parse(sell[0]), sell[1], sell[2], sell[11]));
        }

        [Fact]
        public void SendHardwareInfo_JoinsValuesAndAddsTheLastMark()
        {
            CbasData.Mark = "hevostock";
            // A record is sent after Mark changes, and the hardware line is expected to end with
            // that mark; IsSendRightNow being true makes the hardware flag true.
            cbas.SendShow(false, Path("main"));
            CbasData.IsSendRightNow = true;

            cbas.SendHardwareInfo("a", "b");

            Assert.Equal(("a\tb\thevostock", true), Assert.Single(hardwareLines));
        }

        [Fact]
        public void PushAll_RaisesBothEventsWithAnEmptyLineAndTrue()
        {
            cbas.PushAll();

            Assert.Equal((string.Empty, true), Assert.Single(lines));
            Assert.Equal((string.Empty, true), Assert.Single(hardwareLines));
        }

        [Fact]
        public void Disabled_RaisesNoEvent()
        {
            // With IsCbasEnabled off, neither event is raised, not even by PushAll.
            CbasData.IsCbasEnabled = false;

            cbas.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, null, false, true, Path("main", "buy"));
            cbas.SendShow(true, Path("main"));
            cbas.SendHardwareInfo("a");
            cbas.PushAll();

            Assert.Empty(lines);
            Assert.Empty(hardwareLines);
        }
        #endregion

        #region 规则
        [Fact]
        public void ActionName_DotOnlyForTwoSegmentsAndHfOnlyForHevofuture()
        {
            // Under a mark other than hevofuture there is no hf_ prefix: one segment gives the
            // bare name, two give a dot, and an empty path throws.
            CbasData.Mark = "hevostock";
            cbas.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, null, false, false, Path("main"));
            cbas.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, null, false, false, Path("main", "buy"));

            Assert.Equal("main", Columns(lines[0].Line)[2]);
            Assert.Equal("main.buy", Columns(lines[1].Line)[2]);
            Assert.Throws<ArgumentOutOfRangeException>(() => cbas.SendShow(false, Path()));
        }

        [Fact]
        public void MouseColumn_MapsLeftWheelAndRight()
        {
            var doubleDown = new CbasMouseInput { Left_value = CbasUserInput.d_click, Roll_value = CbasUserInput.down_roll };
            var upRight = new CbasMouseInput { Roll_value = CbasUserInput.up_roll, Right_value = CbasUserInput.click };

            cbas.SendAction(CbasKeyInput.NoneKey, doubleDown, null, false, false, Path("main"));
            cbas.SendAction(CbasKeyInput.NoneKey, upRight, null, false, false, Path("main"));

            // Mouse column order is [left, wheel, right]: a double click is 2, wheel down -1,
            // wheel up 1 and a right click 1.
            Assert.Equal("[2,-1,0]", Columns(lines[0].Line)[4]);
            Assert.Equal("[0,1,1]", Columns(lines[1].Line)[4]);
        }

        [Fact]
        public void PerRecordColumns_AreClearedAfterEachSend()
        {
            // Extra_01 lands in column 14 and the extras in column 17; the second send shows both
            // empty, so they apply to one record only.
            CbasFields.Extra_01.Value = "x";
            cbas.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, new Dictionary<string, string> { { "k", "v" } }, false, false, Path("main"));
            cbas.SendShow(false, Path("main"));

            var first = Columns(lines[0].Line);
            var second = Columns(lines[1].Line);
            Assert.Equal(("x", "k:v"), (first[14], first[17]));
            Assert.Equal((string.Empty, string.Empty), (second[14], second[17]));
        }

        [Fact]
        public void IsSendRightNow_ForcesTheFlagForEveryRecord()
        {
            // With IsSendRightNow on, records sent with false still carry a true flag.
            CbasData.IsSendRightNow = true;

            cbas.SendStatus(false, Path("main"));
            cbas.SendDisplay(false, Path("main"));

            Assert.All(lines, it => Assert.True(it.Flag));
        }
        #endregion
    }
}
