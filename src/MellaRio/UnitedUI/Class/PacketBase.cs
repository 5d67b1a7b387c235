/*
 * Builds outgoing frames and parses incoming ones for the jig's serial protocol. MakeFrame writes
 * a kind as four uppercase hex digits between '$' and '#', with any data in between. RecvSet
 * checks a received frame, stores its kind and payload, and then dispatches on the code's high
 * byte to one of three abstract extractors. A subclass implements those extractors to fill the
 * protected fields that the read-only properties expose. IsPacket reports whether the last RecvSet
 * accepted its frame.
 */
using System;
using System.Globalization;

namespace UnitedUI
{
    // Frame: '$' + CODE (group byte, command byte in 4 hex digits) + DATA + '#'
    abstract class PacketBase
    {
        /// <summary>
        /// Each value is a 16-bit frame code. Its high byte is the group RecvSet dispatches on:
        /// 0x07 register, 0x08 hardware, 0x09 monitoring. Parsing four hex digits can never yield
        /// -1, so None only ever appears as the initial kind.
        /// </summary>
        public enum Kinds
        {
            None = -1,
            RegMonPercent = 0x0780,
            RegRead = 0x0781,
            RegReadBaseInfo = 0x0782,
            RegSingleRead = 0x0783,
            RegMonMfm = 0x0790,
            RegMonTouch = 0x0791,
            RegMonPercentOneCh = 0x0792,
            RegWrite = 0x07A1,
            RegSingleWrite = 0x07A2,
            HwReadRelayStatus = 0x0801,
            HwSetRelay = 0x0802,
            HwReadJigFwVer = 0x0803,
            HwReadJigLibVer = 0x0804,
            HwReadJigI2cSpeed = 0x0805,
            HwSetJigI2cSpeed = 0x0806,
            HwReadJigI2cAddr = 0x0807,
            HwSetJigI2cAddr = 0x0808,
            HwReadMonInterval = 0x0901,
            HwSetMonInterval = 0x0902,
        }

        protected Kinds m_PKKind = Kinds.None;
        protected string m_sData = "";
        protected bool m_bPKData = false;

        protected string m_sChStr = "";
        protected string m_sPercent = "";
        protected int m_iMfmNo = 0;

        protected int m_iRCnt = 0;
        protected string m_sRegData = "";
        protected string m_sSucc = "";
        /// <summary>
        /// Starts as three null entries until an extractor fills them.
        /// </summary>
        protected string[] VerifyResult = new string[3];

        protected string m_sFWVer = "";
        protected string m_sMakeDate = "";
        protected string m_sFWTargetIC = "";
        protected string m_jigLibVer = "";
        protected UInt16 m_jigI2cSpeed = 0;
        protected UInt16 m_monInterval = 0;

        public Kinds Kind { get { return m_PKKind; } }
        public bool IsPacket { get { return m_bPKData; } }
        public string Channel { get { return m_sChStr; } }
        public string Percent { get { return m_sPercent; } }
        public string FWVer { get { return m_sFWVer; } }
        public string MakeDate { get { return m_sMakeDate; } }
        public string FWTargetIC { get { return m_sFWTargetIC; } }
        public string JigLibVer { get { return m_jigLibVer; } }
        public string Succ { get { return m_sSucc; } }
        public string[] Verify { get { return VerifyResult; } }

        public abstract void ExtractPacket_Register();
        public abstract void ExtractPacket_Hardware();
        public abstract void ExtractPacket_Monitoring();

        /// <summary>
        /// For example, MakeFrame(Kinds.HwSetJigI2cSpeed, "0190") gives "$08060190#". The data is
        /// appended unchanged.
        /// </summary>
        public static string MakeFrame(Kinds kind, string data = "")
        {
            return "$" + ((int)kind).ToString("X4") + data + "#";
        }

        public void RecvSet(string recvdata)
        {
            int code;
            // Cleared first so a rejected frame reports IsPacket false. Kind and the payload still
            // keep the previous accepted frame's values.
            m_bPKData = false;
            // Six characters is '$', four code digits and '#', so an empty payload passes. The
            // code must parse as hex and must be one of the defined kinds.
            if (recvdata.Length < 6 || recvdata[0] != '$' || recvdata[recvdata.Length - 1] != '#'
                || !int.TryParse(recvdata.Substring(1, 4), NumberStyles.AllowHexSpecifier, null, out code)
                || !Enum.IsDefined(typeof(Kinds), code))
            {
                return;
            }
            m_PKKind = (Kinds)code;
            // Strips the five leading characters and the trailing '#'. For example, "$0803AB#" has
            // length 8, so Substring(5, 2) gives "AB".
            m_sData = recvdata.Substring(5, recvdata.Length - 6);
            m_bPKData = true;
            // Every defined kind other than None lies in groups 0x07 to 0x09, so each accepted
            // frame reaches exactly one extractor.
            switch (code >> 8)
            {
                case 0x07: ExtractPacket_Register(); break;
                case 0x08: ExtractPacket_Hardware(); break;
                case 0x09: ExtractPacket_Monitoring(); break;
            }
        }
    }
}
