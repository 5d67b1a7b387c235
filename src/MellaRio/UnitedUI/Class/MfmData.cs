/*
 * Decodes a reading of four hex-encoded bytes into a sense count and a signed reference. When
 * DMFlag is clear, it also stores the reference scaled to a float.
 */
using System;
using ADLib;

namespace UnitedUI
{
    class MfmData
    {
        public const float C_REFPER_UNIT = 0.025f;

        private bool m_bDMFlag;
        private int m_iSense;
        private int m_iReference;
        private float m_fReference;

        public bool DMFlag { get { return m_bDMFlag; } set { m_bDMFlag = value; } }
        public int Sense { get { return m_iSense; } }
        public int Reference { get { return m_iReference; } }
        public float fReference { get { return m_fReference; } }

        public MfmData()
        {
            Clear();
        }

        public MfmData(MfmData md)
        {
            Set(md);
        }

        public void Clear()
        {
            m_bDMFlag = false;
            m_iSense = 0;
            m_iReference = 0;
            m_fReference = 0;
        }

        public void Set(MfmData md)
        {
            m_bDMFlag = md.m_bDMFlag;
            m_iSense = md.m_iSense;
            m_iReference = md.m_iReference;
            m_fReference = md.m_fReference;
        }

        public void Set(string data)
        {
            int[] temp = new int[4];
            try
            {
                // Needs at least eight characters; on a parse failure, bytes read before the error
                // are kept and the rest stay 0.
                for (int n = 0; n < 4; ++n) temp[n] = Convert.ToInt16(data.Substring(n * 2, 2), 16);
            }
            catch(Exception e)
            {
                SystemLog.ERROUT(e.Message);
                SystemLog.ERROUT(e.StackTrace);
            }

            // Sense is 14 bits: the low 6 bits of byte 1 above byte 2, e.g. "01C00203" gives (0xC0
            // & 0x3F) << 8 + 2 = 2.
            m_iSense = ((temp[1] & 0x3f) << 8) + temp[2];
            // Same example: 3 << 10 + 1 << 2 + (0xC0 >> 6) = 3072 + 4 + 3 = 3079.
            m_iReference = (temp[3]<<10) + (temp[0]<<2) + (temp[1]>>6);
            // Folds 16-bit values to signed, e.g. 40000 becomes -25536.
            if (m_iReference >= 32768) m_iReference -= 65536;

            // 3079 gives about 76.975; when DMFlag is set, fReference keeps its earlier value.
            if (!m_bDMFlag)m_fReference = m_iReference * C_REFPER_UNIT;
        }
    }
}
