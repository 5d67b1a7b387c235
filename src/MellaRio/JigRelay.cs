/*
 * Holds a jig's relay states as six flags and converts them to and from a hex bit-mask string.
 * Set(string) decodes the mask bit by bit, and GetHWStr encodes four of the flags back into two
 * hex digits. The copy constructor and Set(JigRelay) copy all six flags, so a copy can be changed
 * without changing its source.
 */
using System;
using System.Windows.Forms;
using ADLib;

namespace Class.Data
{
    class JigRelay
    {
        private const int ALL_RELAY_OFF = 0x00;
        private const int C_12V_VAL    = 0x01;
        private const int C_5V_VAL     = 0x02;
        private const int C_I2C_VAL    = 0x04;
        private const int C_RST_VAL    = 0x08;
        /// <summary>
        /// Bit 0x80 is read only by Set(string); GetHWStr never writes it back.
        /// </summary>
        private const int C_IS_NEW_JIG = 0x80;

        private bool m_b12V = false;
        private bool m_b5V = false;
        private bool m_bI2C = false;
        private bool m_bReset = false;
        private bool m_bRelay = false;
        private bool m_bNewJig = false;

        public bool HW12V { get { return m_b12V; } set { m_b12V = value; } }
        public bool HW5V { get { return m_b5V; } set { m_b5V = value; } }
        public bool HWI2C { get { return m_bI2C; } set { m_bI2C = value; } }
        public bool HWReset { get { return m_bReset; } set { m_bReset = value; } }
        public bool IsRelay { get { return m_bRelay; } set { m_bRelay = value; } }
        public bool NewJig { get { return m_bNewJig; } set { m_bNewJig = value; } }

       
        public JigRelay()
        {
            Clear();
        }

        /// <summary>
        /// Set overwrites every field, so Clear is not needed first; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public JigRelay(JigRelay hwinfo)
        {
            Set(hwinfo);
        }

        public void Clear()
        {
            m_b12V = false;
            m_b5V = false;
            m_bI2C = false;
            m_bReset = false;
            m_bRelay = false;
            m_bNewJig = false;
        }

        public void Set(JigRelay hwinfo)
        {
            m_b12V = hwinfo.m_b12V;
            m_b5V = hwinfo.m_b5V;
            m_bI2C = hwinfo.m_bI2C;
            m_bReset = hwinfo.m_bReset;
            m_bRelay = hwinfo.m_bRelay;
            m_bNewJig = hwinfo.m_bNewJig;
        }

        public void Set(string data)
        {
            int num = 0;
            try
            {
                // If the text is not valid hex, the exception is logged and num stays 0, so every
                // decoded flag below becomes false.
                num = Convert.ToInt16(data, 16);
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(e.Message);
                SystemLog.ERROUT(e.StackTrace);
            }
            // Example: "8D" is 1000 1101, giving 12V, I2C, Reset and NewJig true and 5V false.
            m_b12V  = ((num & C_12V_VAL) == C_12V_VAL);
            m_b5V   = ((num & C_5V_VAL)  == C_5V_VAL);
            m_bI2C  = ((num & C_I2C_VAL) == C_I2C_VAL);
            m_bReset= ((num & C_RST_VAL) == C_RST_VAL);
            
            // m_bRelay is not touched here and keeps its previous value.
            m_bNewJig = ((num & C_IS_NEW_JIG) == C_IS_NEW_JIG);
        }

        public string GetHWStr()
        {
            int num = 0;

            num |= (m_b12V)  ? C_12V_VAL : ALL_RELAY_OFF;
            num |= (m_b5V)   ? C_5V_VAL  : ALL_RELAY_OFF;
            num |= (m_bI2C)  ? C_I2C_VAL : ALL_RELAY_OFF;
            num |= (m_bReset)? C_RST_VAL : ALL_RELAY_OFF;

            // Example: with 12V and I2C set, 0x01 | 0x04 = 0x05 gives "05"; NewJig and IsRelay do
            // not affect the result.
            return num.ToString("X2");
        }
    }
}
