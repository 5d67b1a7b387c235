/*
 * Parses one received frame through the base RecvSet and dispatches it by kind. The register,
 * hardware and monitoring extractors slice the hex payload m_sData at fixed offsets. They push the
 * results into shared state in Define (MonData, RegControl, GV.Relay, I2cAddr), or into forms
 * through the GV delegates. Any exception while slicing or converting is logged and marks the
 * packet invalid by clearing m_bPKData, instead of being passed on. Monitoring frames drive the
 * per-channel percent, touch and MFM updates, and touch frames also write the touch and percent
 * log rows.
 */
using System;
using System.Windows.Forms;
using ADLib;

namespace UnitedUI
{
    class Packet : PacketBase
    {
        /// <summary>
        /// Scratch storage for the per-channel 8-character MFM fields of the latest MFM frame.
        /// </summary>
        private string[] m_asMfmData = new string[Define.MAX_CH_CNT];

        public Packet(string recvdata) { RecvSet(recvdata); }

        public override void ExtractPacket_Register()
        {
            try
            {
                switch (m_PKKind)
                {
                    case Kinds.RegMonTouch:
                        {
                            Define.MonData.SetTouch(m_sData);
                            // Logging runs after the touch update, so each row pairs the new touch
                            // flags with the percent averages currently held.
                            if (Define.GV.gMonLogEnabled)
                            {
                                DoLog();
                            }
                        }
                        break;

                    case Kinds.RegMonPercent:        //07 80 00 00 FF
                        {
                            // Payload layout: 4 hex characters of one-hot channel code, then 6 of
                            // signed 24-bit percent, for example "0800" followed by "FFFFFE".
                            m_sChStr = m_sData.Substring(0, 4);
                            m_sPercent = m_sData.Substring(4, 6);

                            Define.MonData.SetPercent(this);
                        }
                        break;

                    case Kinds.RegMonPercentOneCh:
                        {
                            m_sChStr = m_sData.Substring(0, 4);
                            m_sPercent = m_sData.Substring(4, 6);

                            Define.MonData.SetPercentOneChannel(this);
                        }
                        break;

                    case Kinds.RegMonMfm:            //07 90
                        //0F 10 00 0E XX 08 00 6F 83 OF EB 01 80 4E 98 00 69 9C C0 38 79 4E 68 AD C8 8E 
                        {
                            // The first byte is the one-based MFM number, turned here into a
                            // zero-based index. The rest holds MAX_CH_CNT fields of 8 hex
                            // characters starting at offset 2, so a full frame needs 2 + 9 * 8 =
                            // 74 characters. A shorter frame makes Substring throw, and the packet
                            // is marked invalid.
                            m_iMfmNo = Convert.ToInt16(m_sData.Substring(0, 2), 16) - 1;

                            for (int i = 0; i < Define.MAX_CH_CNT; i++)
                            {
                                m_asMfmData[i] = m_sData.Substring(2 + i * 8, 8);
                                Define.MonData.SetMfmData(i, m_iMfmNo, m_asMfmData[i]);
                            }
                        }
                        break;

                    case Kinds.RegReadBaseInfo:
                    case Kinds.RegRead:
                        {	//07 81 00 00 
                            // The first byte is the returned register count. "FF" or zero means
                            // failure, reported as -1 with success flag "F". A positive count
                            // means success, and the remainder of the payload is register data.
                            // SetVals is called in both cases.
                            m_iRCnt = Convert.ToInt16(m_sData.Substring(0, 2), 16);
                            if (m_sData.Substring(0, 2) == "FF" || m_iRCnt == 0)
                            {
                                m_iRCnt = -1;
                                //Err
                                m_sSucc = "F";
                            }
                            if (m_iRCnt > 0)
                            {
                                m_sSucc = "S";
                                m_sRegData = m_sData.Substring(2);
                            }
                            Define.RegControl.SetVals(m_iRCnt, m_sRegData);
                        }
                        break;

                    case Kinds.RegSingleRead:
                        {
                            // Two characters of address and two of value, forced straight into the
                            // register controller.
                            Define.RegControl.OneByteAddr = m_sData.Substring(0, 2);
                            Define.RegControl.OneByteVal = m_sData.Substring(2, 2);
                            Define.RegControl.ForceSetVal(Define.RegControl.OneByteAddr, Define.RegControl.OneByteVal);
                        }
                        break;

                    case Kinds.RegWrite:             //07 a1
                        {
                            // One success character, followed by three 2-character verify bytes.
                            m_sSucc = m_sData.Substring(0, 1);
                            VerifyResult[0] = m_sData.Substring(1, 2);
                            VerifyResult[1] = m_sData.Substring(3, 2);
                            VerifyResult[2] = m_sData.Substring(5, 2);
                        }
                        break;

                    case Kinds.RegSingleWrite:
                        {
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(string.Format("[Packet][_set_pk() : {0}]", m_sData));
                SystemLog.ExceptionLog(e);

                m_bPKData = false;
            }
        }

        public override void ExtractPacket_Hardware()
        {
            try
            {
                switch (m_PKKind)
                {
                    case Kinds.HwReadRelayStatus:
                        {
                            Define.GV.Relay.Set(m_sData);
                        }
                        break;

                    case Kinds.HwReadJigFwVer:
                        {
                            // Firmware info layout: 5 characters of version, 8 of build date, then
                            // the target IC name to the end of the payload.
                            m_sFWVer = m_sData.Substring(0, 5);
                            m_sMakeDate = m_sData.Substring(5, 8);
                            m_sFWTargetIC = m_sData.Substring(13);
                        }
                        break;

                    case Kinds.HwReadJigLibVer:
                        {
                            m_jigLibVer = m_sData;
                        }
                        break;

                    case Kinds.HwReadJigI2cSpeed:
                    case Kinds.HwSetJigI2cSpeed:
                        {
                            // Read and set replies both report the current speed. The display
                            // delegate is invoked through the speed form only when that form
                            // reference is set.
                            m_jigI2cSpeed = Convert.ToUInt16(m_sData, 16);
                            if (Define.FrmChangeI2cSpeed != null)
                            {
                                Define.FrmChangeI2cSpeed.Invoke(Define.GV.delDisplaySpeed, m_jigI2cSpeed);
                            }
                        }
                        break;

                    case Kinds.HwReadJigI2cAddr:
                    case Kinds.HwSetJigI2cAddr:
                        {
                            // The payload is one hex byte. A value above FF makes Convert.ToByte
                            // throw, and the packet is marked invalid.
                            Define.I2cAddr = Convert.ToByte(m_sData, 16);
                        }
                        break;

                }
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(string.Format("[Packet][_set_pk() : {0}]", m_sData));
                SystemLog.ERROUT(e.ToString());
                m_bPKData = false;
            }
        }

        public override void ExtractPacket_Monitoring()
        {
            try
            {
                switch (m_PKKind)
                {
                    case Kinds.HwReadMonInterval:
                    case Kinds.HwSetMonInterval:
                        {
                            // Read and set replies both update the interval, and the interval form
                            // is refreshed only when its reference is set.
                            m_monInterval = Convert.ToUInt16(m_sData, 16);
                            if (Define.FrmChangeMonInterval != null)
                            {
                                Define.FrmChangeMonInterval.Invoke(Define.GV.delDisplayMonInterval, m_monInterval);
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                SystemLog.ERROUT(string.Format("[Packet][_set_pk() : {0}]", m_sData));
                SystemLog.ERROUT(e.ToString());
                m_bPKData = false;
            }
        }

        /// <summary>
        /// Writes one row per active log. In ALL mode it writes a touch row (1 or 0 per channel)
        /// and a percent row of three-decimal averages; in Touch mode only the touch row; in None
        /// mode nothing. Every channel is included, with the DM channel last.
        /// </summary>
        private void DoLog()
        {
            string percent = "";
            string touch = "";

            for (int i = 0; i < Define.MAX_CH_CNT; i++)
            {
                ChannelData channelData = Define.MonData.GetData(i);
                if (Define.MonDataDisplay == Define.EMonDataDisplay.ALL)
                {
                    if (Define.GV.gMonLogEnabled)
                    {
                        touch += (channelData.Touch == true) ? " 1" : " 0";
                        percent += " " + channelData.Percent;
                    }
                }
                else if (Define.MonDataDisplay == Define.EMonDataDisplay.Touch)
                {
                    touch += (channelData.Touch == true) ? " 1" : " 0";
                }
            }
            if (Define.MonDataDisplay == Define.EMonDataDisplay.ALL)
            {
                Define.TouchLog.Print(touch);
                Define.PercentLog.Print(percent);
            }
            else if (Define.MonDataDisplay == Define.EMonDataDisplay.Touch)
            {
                Define.TouchLog.Print(touch);
            }
        }
    }
}
