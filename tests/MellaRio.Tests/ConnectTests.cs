/*
 * Feeds raw jig text through Jig.Receive, then checks what the receiver queues and what FormMain
 * shows after ProcessPackets.
 */
using UnitedUI;
using Xunit;

namespace MellaRio.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void JigInfoReceivedInPiecesIsShownOnFormMain()
        {
            FormMain form = new FormMain();
            // The version frame spans both chunks and has stray text before its "$", and the IC
            // name joins across the split: "MT" plus "S-A8".
            Jig.Receive("xx$0803V1.0520240315MT", "S-A8#$0804ADLib 2.3.1#");
            form.ProcessPackets();

            Assert.Equal("FW: V1.05", form.m_lblFwVer.Text);
            Assert.Equal("Date: 20240315", form.m_lblMakeDate.Text);
            Assert.Equal("IC: MTS-A8", form.m_lblTargetIC.Text);
            Assert.Equal("Lib: ADLib 2.3.1", form.m_lblLibVer.Text);
        }

        [Fact]
        public void RelayStatusFromJigSetsRelayAndBoxes()
        {
            FormMain form = new FormMain();
            // Relay byte 0x85 has bits 0, 2 and 7 set and turns on exactly the three flags
            // asserted below. The set-relay frame built back from them carries 05, without the
            // bit-7 flag.
            Jig.Receive("$080185#");
            form.ProcessPackets();

            Assert.True(Define.GV.Relay.HW12V && Define.GV.Relay.HWI2C && Define.GV.Relay.NewJig);
            Assert.False(Define.GV.Relay.HW5V || Define.GV.Relay.HWReset);
            Assert.True(form.m_chk12V.Checked && form.m_chkI2C.Checked);
            Assert.False(form.m_chk5V.Checked || form.m_chkReset.Checked);
            Assert.Equal("$080205#", PacketBase.MakeFrame(PacketBase.Kinds.HwSetRelay, Define.GV.Relay.GetHWStr()));
        }

        [Fact]
        public void MalformedOrUnknownFramesAreNotQueued()
        {
            // Only the last frame is queued; the others carry an unknown kind, non-hex data, a
            // too-short version answer or no kind at all.
            Jig.Receive("$0999#", "$0781ZZ#", "$0803V1#", "$08#", "$080401#");

            Assert.Single(Define.RpkQue);
            Assert.Equal(PacketBase.Kinds.HwReadJigLibVer, Define.RpkQue.Peek().Kind);
        }
    }
}
