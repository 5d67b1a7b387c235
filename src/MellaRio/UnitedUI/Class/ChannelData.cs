/*
 * Keeps one channel's monitoring state: a running percent average built from 24-bit
 * two's-complement hex samples, a touch flag, and one MfmData entry per MFM. MonitorData owns one
 * of these per channel, routes parsed packets into SetPercent, SetPercentOneChannel and SetMfm,
 * and reads Percent, Touch and GetMfmDataString back for display and logging. Samples accumulate
 * until Define.AvgCnt is reached; then the average is published and the accumulator restarts. The
 * channel whose number equals Define.DM_CH_CNT is the DM channel, and its MfmData entries carry
 * DMFlag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ADLib;

namespace UnitedUI
{
    class ChannelData
    {
        /// <summary>
        /// Final scale factor: the averaged raw count, after division by SenseLoop, is multiplied
        /// by this to give the published value.
        /// </summary>
        public const double C_BIT_UNIT_VAL = 0.1;

        private int m_iChannel = 0;

        private int m_iDCnt = 0;
        private double m_dSumPercent = 0;
        private double m_dAvgPercent = 0;
        private bool m_bTouch = false;

        private List<MfmData> m_MfmData = new List<MfmData>();
        
        public double DAvgPercent { get { return m_dAvgPercent; } }
        public string Percent { get { return m_dAvgPercent.ToString("F3"); } }
        public bool Touch { get { return m_bTouch; } set { m_bTouch = value; } }

        public List<MfmData> MFMData { get { return m_MfmData; } }

        public ChannelData(int ch)
        {
            m_iChannel = ch;
            Clear();
            // ClearMfm sets DMFlag again after clearing each entry, so the DM marking survives a
            // reset.
            for (int i = 0; i < Define.MAX_MFM_CNT; i++)
            {
                m_MfmData.Add(new MfmData());
                if (m_iChannel == Define.DM_CH_CNT)
                {
                    m_MfmData[i].DMFlag = true;
                }
            }
        }

        public void Clear()
        {
            ClearPercent();
            ClearTouch();
        }
        
        // touch 만 clear
        public void ClearTouch()
        {
            m_bTouch = false;
        }


        // percent 만 clear
        public void ClearPercent()
        {
            // Resetting the count and sum as well discards any partly collected batch, so the next
            // average starts fresh.
            m_iDCnt = 0;
            m_dSumPercent = 0;
            m_dAvgPercent = 0;
        }

        //mfm만  clear
        public void ClearMfm()
        {
            m_iDCnt = 0;
            m_dSumPercent = 0;
            m_dAvgPercent = 0;
            for (int i = 0; i < Define.MAX_MFM_CNT; i++)
            {
                m_MfmData[i].Clear();
                if (m_iChannel == Define.DM_CH_CNT)
                {
                    m_MfmData[i].DMFlag = true;
                }
            }
        }

        /// <summary>
        /// Val is six hex digits holding a 24-bit two's-complement count, and values above 2^23 are
        /// made negative: "FFFFFE" = 16777214 becomes -(16777216 - 16777214) = -2. A string that
        /// fails to parse is logged and still counted as a 0 sample.
        /// </summary>
        public void SetPercent(string Val)
        {
            double dPercent = 0;
            if (CheckByteFF(Val))
            {
                SystemLog.DBGOUT("[CH:" + m_iChannel.ToString("D2") + "][DATA DEL][" + Val + "]");
                return;
            }

            try
            {
                dPercent = Convert.ToInt32(Val, 16);
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(e.Message);
                SystemLog.ERROUT(e.StackTrace);
            }

            if (dPercent > Math.Pow(2, 23))
            {
                dPercent = -(Math.Pow(2.0, 24.0) - dPercent);
            }

            m_dSumPercent += dPercent;
            m_iDCnt++;

            // With AvgCnt 4 and SenseLoop 2, samples summing to 80 publish 80 / 4 / 2 * 0.1 = 1.0.
            // AverageOver runs only when the count already exceeds AvgCnt, for example after
            // AvgCnt was lowered mid-batch, and it divides by the real count.
            if (m_iDCnt == Define.AvgCnt)
            {
                Average();
            }
            else if (m_iDCnt > Define.AvgCnt)
            {
                AverageOver();
            }    
        }
        
        /// <summary>
        /// Single-channel mode skips averaging: each sample is sign-extended, divided by SenseLoop
        /// and scaled straight into the published value.
        /// </summary>
        public void SetPercentOneChannel(string Val)
        {
            double dPercent = Convert.ToInt32(Val, 16);

            if (CheckByteFF(Val))
            {
                SystemLog.DBGOUT("[CH:" + m_iChannel.ToString("D2") + "][DATA DEL][" + Val + "]");
                return;
            }

            if (dPercent > Math.Pow(2, 23))
            {
                dPercent = -(Math.Pow(2.0, 24.0) - dPercent);
            }

            dPercent /= Define.SenseLoop;
            m_dAvgPercent = dPercent * C_BIT_UNIT_VAL;
        }

        private void Average()
        {
            double dPercent = m_dSumPercent;
            dPercent /= Define.AvgCnt;
            dPercent /= Define.SenseLoop;
            dPercent *= C_BIT_UNIT_VAL;

            m_dAvgPercent = dPercent;
            m_iDCnt = 0;
            m_dSumPercent = 0;
        }

        private void AverageOver()
        {
            double dPercent = m_dSumPercent;
            dPercent /= m_iDCnt;
            dPercent /= Define.SenseLoop;
            dPercent *= C_BIT_UNIT_VAL;

            m_dAvgPercent = dPercent;
            m_iDCnt = 0;
            m_dSumPercent = 0;
        }

        /// <summary>
        /// Returns true (drop the sample) only when Define.PercentFilter is on and one of the three
        /// byte pairs is "FF". "0000FF" and values starting FFFFF or FFFFE, which are -1 to -32
        /// after sign extension, are kept. For example, "12FF34" is dropped and "FFFFF3" is kept.
        /// </summary>
        private bool CheckByteFF(string Val)
        {
            if (!Define.PercentFilter)
            {
                return false;
            }
            if (Val == "0000FF")
            {
                return false;
            }
            else if (Val.Substring(0, 5) == "FFFFF" || Val.Substring(0, 5) == "FFFFE")
            {
                return false;
            }
            else
            {
                for (int i = 0; i < 6; i += 2)
                {
                    if (Val.Substring(i, 2) == "FF")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetMfm(int mfm, string val)
        {
            m_MfmData[mfm].Set(val);
        }

        /// <summary>
        /// Builds one MFM log row: Sense values, then Reference values, for MFM 0 only, or for all
        /// MAX_MFM_CNT entries under the Admin login. This matches the column headers MonitorData
        /// writes. The DM channel prints Reference as is, while other channels print fReference
        /// with three decimals.
        /// </summary>
        public string GetMfmDataString()
        {
            string result = "";
            int max = Define.LoginId == Define.LoginIds.Admin ? (Define.MAX_MFM_CNT - 1) : 0;
            for (int i = 0; i <= max; i++)
            {
                result += string.Format(" {0}", m_MfmData[i].Sense);
            }

            for (int i = 0; i <= max; i++)
            {
                if (m_iChannel == Define.DM_CH_CNT)
                {
                    result += string.Format(" {0}", m_MfmData[i].Reference);
                }
                else
                {
                    result += string.Format(" {0:F3}", m_MfmData[i].fReference);
                }
            }
            return result;
        }
        
    }
}
