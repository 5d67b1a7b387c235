/*
 * Feeds register, I2C-address, speed and interval answers through Jig, then checks the stored
 * values and the labels and lists of the forms that receive them.
 */
using System.Linq;
using UnitedUI;
using Xunit;

namespace MellaRio.Tests
{
    public class RegisterTests
    {
        /// <summary>
        /// This runs for every test instance, so each test gets a new FormMain that is also
        /// Define.FrmMain.
        /// </summary>
        private FormMain m_form = Define.FrmMain = new FormMain();

        [Fact]
        public void ReadAnswerIsStoredAndListedAndAFailedReadShowsF()
        {
            Define.RegControl = new RegisterController();
            // The payload is count 02, then the address-value pairs 05/AB and 06/CD.
            Jig.Receive("$07810205AB06CD#");
            m_form.ProcessPackets();
            Assert.Equal("Read: S", m_form.m_lblRegResult.Text);
            Assert.Equal(new[] { "0x05 : 0xAB", "0x06 : 0xCD" }, m_form.m_lbReg.Items.Cast<string>());

            // FF marks a failed read, and the two registers already listed stay.
            Jig.Receive("$0781FF#");
            m_form.ProcessPackets();
            Assert.Equal("Read: F", m_form.m_lblRegResult.Text);
            Assert.Equal(2, m_form.m_lbReg.Items.Count);
        }

        [Fact]
        public void SingleReadSetsOneRegister()
        {
            Define.RegControl = new RegisterController();
            Jig.Receive("$078310EE#");
            m_form.ProcessPackets();

            Assert.Equal("10", Define.RegControl.OneByteAddr);
            Assert.Equal("0x10 : 0xEE", Assert.Single(m_form.m_lbReg.Items));
        }

        [Fact]
        public void WriteAnswerShowsResultAndVerifyBytes()
        {
            // Payload F05AB00 gives result F, then the verify bytes 05, AB and 00.
            Jig.Receive("$07A1F05AB00#");
            m_form.ProcessPackets();

            Assert.Equal("Write: F 05 AB 00", m_form.m_lblRegResult.Text);
        }

        [Fact]
        public void I2cSpeedAndIntervalAnswersReachTheirOpenForms()
        {
            FormChangeI2cSpeed speed = new FormChangeI2cSpeed();
            FormChangeMonInterval interval = new FormChangeMonInterval();
            speed.Show();
            interval.Show();
            // 0x0064 = 100 kHz and 0x01F4 = 500 ms. No ProcessPackets call is needed, because the
            // forms update while Jig pumps messages.
            Jig.Receive("$08060064#", "$090201F4#");

            Assert.Equal("Current: 100 kHz", speed.m_lblValue.Text);
            Assert.Equal("Current: 500 ms", interval.m_lblValue.Text);
            speed.Close();
            interval.Close();
            // Closing each form clears its Define reference.
            Assert.Null(Define.FrmChangeI2cSpeed);
            Assert.Null(Define.FrmChangeMonInterval);
        }

        [Fact]
        public void I2cAddressAnswerIsStoredAndShown()
        {
            Jig.Receive("$08083A#");
            m_form.ProcessPackets();

            // The answer byte 3A is stored as a number and shown again in hex.
            Assert.Equal(0x3A, Define.I2cAddr);
            Assert.Equal("I2C Addr: 3A", m_form.m_lblI2cAddr.Text);
        }
    }
}
