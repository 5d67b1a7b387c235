/*
 * Static holder for the application's shared constants and singletons: channel and MFM counts,
 * login and port settings, packet queues, log writers, form references, and the tuning values
 * SenseLoop and AvgCnt that ChannelData divides by when averaging.
 */
using System;
using System.Collections.Generic;
using ADLib;
using Class;

namespace UnitedUI
{
    class Define
    {
        /// <summary>
        /// Eight regular channels at indexes 0 to 7, plus the DM channel at index DM_CH_CNT (8).
        /// </summary>
        public const int MAX_CH_CNT = 9;
        public const int DM_CH_CNT  = 8;
        public const int MAX_MFM_CNT = 13;

        public static LoginIds LoginId { get; set; }
        public static string ComPort { get; set; }
        public static string Version { get; } = "V1.01";

        public static GlobalVariables GV { get; } = new GlobalVariables();
        public static RegisterController RegControl { get; set; } = new RegisterController();



        public static Queue<string> RecvDataQue { get; set; } = new Queue<string>();
        public static Queue<Packet> RpkQue { get; set; } = new Queue<Packet>();

        public static MonitoringLog TouchLog { get; set; } = new MonitoringLog();
        public static MonitoringLog PercentLog { get; set; } = new MonitoringLog();

        public static double[] Threshold { get; set; } = new double[MAX_CH_CNT];

        public static FormLogin FrmLogin { get; set; }
        public static FormMain FrmMain { get; set; }
        public static FormMfm FrmMfm { get; set; }

        public static FormChangeMonInterval FrmChangeMonInterval { get; set; }
        public static bool PercentFilter { get; set; } = false;
        public static bool MonMfm { get; set; } = false;

        /// <summary>
        /// Set before any packet is parsed, because Packet calls into it for every monitoring
        /// frame; its constructor also reads LoginId.
        /// </summary>
        public static MonitorData MonData { get; set; }
        public static EMonDataDisplay MonDataDisplay { get; set; } =  EMonDataDisplay.None;

        public static FormChangeI2cSpeed FrmChangeI2cSpeed { get; set; }
        public static byte I2cAddr { get; set; }

        public static int SenseLoop { get; set; } = 0;
        /// <summary>
        /// Number of samples ChannelData averages before publishing a value; at 1, every sample is
        /// published directly.
        /// </summary>
        public static int AvgCnt { get; set; } = 1;
        
        /// <summary>
        /// Admin widens MFM logging from MFM0 alone to all MAX_MFM_CNT entries.
        /// </summary>
        public enum LoginIds
        {
            None = -1,
            Engineer,
            Test,
            Work,
            Admin,
        }

        public enum EMonDataDisplay
        {
            None = -1,
            Touch,
            ALL,
        }
    }
}
