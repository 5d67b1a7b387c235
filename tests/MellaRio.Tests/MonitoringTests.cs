/*
 * Checks how monitoring frames become touch flags, percent values and MFM strings in
 * Define.MonData, and what reaches the touch, percent and MFM logs and the MFM window. xUnit
 * creates a new instance for each test, so the constructor resets the shared settings before every
 * test: one sample, one sense loop, no filter and no logging.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UnitedUI;
using Xunit;

namespace MellaRio.Tests
{
    public class MonitoringTests
    {
        public MonitoringTests()
        {
            Define.LoginId = Define.LoginIds.Engineer;
            Define.MonData = new MonitorData();
            Define.AvgCnt = 1;
            Define.SenseLoop = 1;
            Define.PercentFilter = false;
            Define.GV.gMonLogEnabled = false;
        }

        private static string Percent(int ch) { return Define.MonData.GetData(ch).Percent; }

        [Fact]
        public void TouchBitsSetChannelsAndWriteTouchAndPercentLogs()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Define.TouchLog.Path = Define.PercentLog.Path = dir;
            Define.GV.gMonLogEnabled = true;
            Define.MonDataDisplay = Define.EMonDataDisplay.ALL;
            // Touch byte 05 sets CH1 and CH3. Slot 04 value 0x0A = 10 becomes 1.000 on CH1 (10 ×
            // 0.1). Each log line carries nine values, with the DM last.
            Jig.Receive("$0780040000000A#", "$079105#");

            Assert.Equal(new[] { true, false, true, false, false, false, false, false }, Enumerable.Range(0, 8).Select(i => Define.MonData.GetData(i).Touch));
            string[] touch = File.ReadAllLines(Directory.GetFiles(dir, "touch_output_*")[0]);
            string[] percent = File.ReadAllLines(Directory.GetFiles(dir, "percent_*")[0]);
            Assert.StartsWith("TIME CH_1 CH_2", touch[0]);
            Assert.EndsWith(" 1 0 1 0 0 0 0 0 0", touch[1]);
            Assert.EndsWith(" 1.000 0.000 0.000 0.000 0.000 0.000 0.000 0.000 0.000", percent[1]);
        }

        [Fact]
        public void PercentIsAveragedOverAvgCntAndDividedBySenseLoop()
        {
            Define.AvgCnt = 2;
            Define.SenseLoop = 2;
            Jig.Receive("$0780040000012C#");
            // With AvgCnt 2, a single sample still reads 0.000.
            Assert.Equal("0.000", Percent(0));
            Jig.Receive("$07800400FFFF9C#");
            Assert.Equal("5.000", Percent(0)); // (300 - 100) / 2 / 2 * 0.1
        }

        [Fact]
        public void SlotsMapToDmAndADisabledChannelsValueGoesToTheChannelBefore()
        {
            Define.MonData.SetChEnable("1FB");
            // Slot 02 lands on the DM entry, index 8: 100 × 0.1 = 10.000. Slot 10 belongs to the
            // channel at bit 2, which the mask 0x1FB leaves clear, so its 50 (5.000) goes to index
            // 1 instead.
            Jig.Receive("$07800200000064#", "$07801000000032#");

            Assert.Equal("10.000", Percent(8));
            Assert.Equal("5.000", Percent(1));
            Assert.Equal("0.000", Percent(2));
        }

        [Fact]
        public void FfFilterDropsValuesWithAnFfByteButKeepsSmallNegatives()
        {
            Define.PercentFilter = true;
            // 0x0012FF34 holds an FF byte and is dropped, while 0xFFFFFFF6 is −10 and gives
            // −1.000.
            Jig.Receive("$0780040012FF34#", "$07800800FFFFF6#");

            Assert.Equal("0.000", Percent(0));
            Assert.Equal("-1.000", Percent(1));
        }

        [Fact]
        public void OneChannelPercentIsDividedBySenseLoopWithoutAveraging()
        {
            Define.AvgCnt = 4;
            Define.SenseLoop = 3;
            // 0x12C = 300, divided by SenseLoop 3 and multiplied by 0.1, gives 10.000; AvgCnt 4
            // plays no part for this frame kind.
            Jig.Receive("$0792040000012C#");

            Assert.Equal("10.000", Percent(0));
        }

        [Fact]
        public void MfmFramesDecodeSenseAndReferenceWithTheDmChannelUnscaled()
        {
            // All nine entries get the same group, and CH1's reference −23.975 is the DM's −959
            // times 0.025.
            Jig.Receive("$079001" + string.Concat(Enumerable.Repeat("1045203F", 9)) + "#");

            Assert.Equal(" 1312 -23.975", Define.MonData.GetData(0).GetMfmDataString());
            Assert.Equal(" 1312 -959", Define.MonData.GetData(8).GetMfmDataString());
        }

        [Fact]
        public void MfmWindowRefreshKeepsItsScroll()
        {
            Define.LoginId = Define.LoginIds.Admin;
            // FormMfm's Load sends through Define.FrmMain, and the Admin login makes the window
            // 900 wide. Shrinking it to 300×100 makes the label overflow, so the panel can scroll.
            Define.FrmMain = new FormMain();
            FormMfm form = new FormMfm();
            form.Show();
            form.ClientSize = new Size(300, 100);
            // the user scrolls the narrow window, then a refresh shows new values
            foreach (string mfm in new[] { "1045203F", "2045203F" })
            {
                form.m_pnlMfm.AutoScrollPosition = new Point(200, 10);
                Jig.Receive("$079001" + string.Concat(Enumerable.Repeat(mfm, 9)) + "#");
                // About 300 ms of pumping lets the 200 ms refresh timer tick at least once.
                for (int i = 0; i < 30; i++) { System.Threading.Thread.Sleep(10); Application.DoEvents(); }
            }

            Assert.Contains(" -22.375 ", form.m_lblMfm.Text);
            // AutoScrollPosition reads back negated, so (-200, -10) means the position set before
            // the last refresh survived it.
            Assert.Equal(new Point(-200, -10), form.m_pnlMfm.AutoScrollPosition);
            form.Close();
        }

        [Theory]
        [InlineData((int)Define.LoginIds.Engineer, 1)]
        [InlineData((int)Define.LoginIds.Admin, 13)]
        public void MfmLogHeaderHoldsTheRolesMfmCount(int role, int count)
        {
            string dir = Path.Combine(Application.StartupPath, "log", "mfm");
            // Deleting the folder ensures that only this run's log file is found.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Define.LoginId = (Define.LoginIds)role;
            Define.MonData = new MonitorData();
            Define.GV.gMonLogEnabled = true;
            Jig.Receive("$07900D" + string.Concat(Enumerable.Repeat("1045203F", 9)) + "#");

            string[] lines = File.ReadAllLines(Directory.GetFiles(dir, "MFM_DATA_CH_DM_*")[0]);
            Assert.Equal(count, lines[0].Split(' ').Count(s => s.StartsWith("SEN_MFM")));
            Assert.Equal(count, lines[0].Split(' ').Count(s => s.StartsWith("REF_MFM")));
            // Each data line holds the time plus one sense value and one reference value per MFM.
            Assert.Equal(2 * count + 1, lines[1].Split(' ').Length);
        }
    }
}
