/*
 * Gathers monitoring data for all Define.MAX_CH_CNT channels: one ChannelData each, an enable
 * mask, and one MFM log writer per channel. Packet parsing calls SetPercent, SetTouch, SetChEnable
 * and SetMfmData. Percent packets carry a one-hot channel code; getChannel maps it to an index
 * and, using the mask from SetChEnable, redirects it to an enabled channel. The constructor also
 * appends channel columns to the shared touch and percent log headers in Define and names every
 * MFM log. Define.LoginId must therefore be set before construction, or the MFM column count won't
 * match GetMfmDataString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ADLib;

namespace UnitedUI
{
    class MonitorData
    {
        //채널 ON/OFF Status
        private bool[] m_baChEnable = new bool[Define.MAX_CH_CNT];
        public bool[] ChannelEnable { get { return m_baChEnable; } }

        //채널별 percent & touch data
        private List<ChannelData> m_listChannelData = new List<ChannelData>();

        //채널별 mfm data
        private MonitoringLog[] m_mfmLog = new MonitoringLog[Define.MAX_CH_CNT];

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorData()
        {
            //처음 한번 prefix 설정
            Define.TouchLog.Path = Application.StartupPath + "\\log\\";
            Define.TouchLog.PrefixFileName = "touch_output";
            Define.PercentLog.PrefixFileName = "percent";
            Define.PercentLog.Path = Application.StartupPath + "\\log\\";
            // Index DM_CH_CNT (8) is labelled CH_DM, and the other indexes are labelled one-based,
            // so index 0 becomes CH_1.
            for (int i = 0; i < Define.MAX_CH_CNT; i++)
            {
                m_listChannelData.Add(new ChannelData(i));
                m_baChEnable[i] = true;
                m_mfmLog[i] = new MonitoringLog();
                m_mfmLog[i].Path = Application.StartupPath + "\\log\\mfm\\";
                if (i == Define.DM_CH_CNT)
                {
                    Define.TouchLog.HeaderText += " CH_DM(%)";
                    Define.PercentLog.HeaderText += " CH_DM(%)";
                    m_mfmLog[i].PrefixFileName = "MFM_DATA_CH_DM";
                }
                else
                {
                    Define.TouchLog.HeaderText += string.Format(" CH_{0}", i + 1);
                    Define.PercentLog.HeaderText += string.Format(" CH_{0}", i + 1);
                    m_mfmLog[i].PrefixFileName = string.Format("MFM_DATA_CH_{0}", i + 1);
                }
                // Admin gets columns for all MAX_MFM_CNT MFMs; every other login gets only MFM0,
                // first for sense and then for reference.
                int max = Define.LoginId == Define.LoginIds.Admin ? (Define.MAX_MFM_CNT - 1): 0;
                for (int j = 0; j <= max; j++)
                {
                    m_mfmLog[i].HeaderText += string.Format(" SEN_MFM{0}", j);
                }

                for (int j = 0; j <= max; j++)
                {
                    m_mfmLog[i].HeaderText += string.Format(" REF_MFM{0}", j);
                }
            }
        }

        /// <summary>
        /// 전체 채널 데이터 초기화
        /// </summary>
        public void Clear()
        {
            // Only each channel's percent and touch are reset; MFM data and the enable mask stay,
            // except that the DM channel is re-enabled.
            for (int i = 0; i < Define.MAX_CH_CNT; i++) m_listChannelData[i].Clear();

            m_baChEnable[Define.DM_CH_CNT] = true; // set DM channel always true
        }

        public void ClearTouch()
        {
            for (int i = 0; i < Define.MAX_CH_CNT; i++) m_listChannelData[i].ClearTouch();
        }

        public void ClearPercent()
        {
            for (int i = 0; i < Define.MAX_CH_CNT; i++) m_listChannelData[i].ClearPercent();
        }

        /// <summary>
        /// An unknown channel code gives -1, and the packet is ignored.
        /// </summary>
        public void SetPercent(Packet rp)
        {
            int ch = getChannel(rp.Channel);
            if (ch == -1)
            {
                return;
            }
            m_listChannelData[ch].SetPercent(rp.Percent);
        }

        public void SetPercentOneChannel(Packet rp)
        {
            int ch = getChannel(rp.Channel);
            if (ch == -1)
            {
                return;
            }
            m_listChannelData[ch].SetPercentOneChannel(rp.Percent);
        }

        public ChannelData GetData(int channel)
        {
            return m_listChannelData[channel];
        }

        /// <summary>
        /// touchStr is a hex bit mask for the first DM_CH_CNT channels. If parsing fails, value
        /// stays all false, so every touch flag is cleared. The DM channel's touch flag is never
        /// written here.
        /// </summary>
        public void SetTouch(string touchStr)
        {
            bool[] value = new bool[Define.DM_CH_CNT];
            try
            {
                Function.IntToBinArr(Convert.ToInt16(touchStr, 16), value);
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(e.Message);
                SystemLog.ERROUT(e.StackTrace);
            }
            for (int i = 0; i < Define.DM_CH_CNT; i++)
            {
                m_listChannelData[i].Touch = value[i];
            }
        }


        /// <summary>
        /// On a parse failure the exception comes before IntToBinArr, so the mask keeps its
        /// previous contents.
        /// </summary>
        public void SetChEnable(string Val)
        {
            try
            {
                Function.IntToBinArr(Convert.ToInt16(Val, 16), m_baChEnable);
                m_baChEnable[Define.DM_CH_CNT] = true; // set DM channel always true
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(e.Message);
                SystemLog.ERROUT(e.StackTrace);
            }
        }

        /// <summary>
        /// Maps the one-hot channel code from percent packets to a channel index: for example
        /// "0400" maps to 0, "0001" to 6, and "0200" to 8, the DM channel.
        /// </summary>
        private static Dictionary<string, int> C_DIC_CHANNEL_IDX = new Dictionary<string, int>()
        {
            {"0100", 7 },
            {"0200", 8 },
            {"0400", 0 },
            {"0800", 1 },
            {"1000", 2 },
            {"2000", 3 },
            {"4000", 4 },
            {"8000", 5 },
            {"0001", 6 }
        };

        /// <summary>
        /// Find channel considering DM channel rule.
        /// In this case is 8 number as  a index value.
        /// </summary>
        private int getChannel(string chStr)
        {
            // If the mapped channel is disabled, the loop walks down to the nearest enabled index
            // and wraps from 0 to MAX_CH_CNT - 1. For example, "0800" maps to 1; with 1 disabled
            // and 0 enabled the result is 0, and with both off it wraps to 8. If no channel is
            // enabled, the walk stops back at the pivot and returns it.
            if (!C_DIC_CHANNEL_IDX.Keys.Contains<string>(chStr))
            {
                return -1;
            }

            int pivot = C_DIC_CHANNEL_IDX[chStr];
            int index = pivot;

            while (!m_baChEnable[index])
            {
                index--;
                if (index == -1)
                {
                    index = Define.MAX_CH_CNT - 1;
                }
                if (index == pivot)
                {
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Stores one MFM value. When that was the last MFM index and logging is on, it prints the
        /// channel's full row, so one row is written per complete MFM set.
        /// </summary>
        public void SetMfmData(int ch, int mfm, string Val)
        {
            m_listChannelData[ch].SetMfm(mfm, Val);
            if (Define.GV.gMonLogEnabled && mfm == (Define.MAX_MFM_CNT -1))
            {
                m_mfmLog[ch].Print(m_listChannelData[ch].GetMfmDataString());
            }
        }
        
    }
}
