/*
 * Holds one-byte register values keyed by address in sorted order, set from hex text. Writes and
 * the GetVals copy both lock the map, so they cannot interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnitedUI
{
    // The chip's registers as last read from the jig
    class RegisterController
    {
        private SortedDictionary<byte, byte> m_dicReg = new SortedDictionary<byte, byte>();

        public string OneByteAddr { get; set; }
        public string OneByteVal { get; set; }

        // data: cnt pairs of AAVV
        public void SetVals(int cnt, string data)
        {
            for (int i = 0; i < cnt; i++)
            {
                // Pair i starts at character i*4. For example, "1A05" sets register 0x1A to 0x05.
                // Data shorter than cnt*4 characters, or text that is not hex, throws.
                ForceSetVal(data.Substring(i * 4, 2), data.Substring(i * 4 + 2, 2));
            }
        }

        public void ForceSetVal(string addr, string val)
        {
            lock (m_dicReg) m_dicReg[Convert.ToByte(addr, 16)] = Convert.ToByte(val, 16);
        }

        public List<KeyValuePair<byte, byte>> GetVals()
        {
            lock (m_dicReg) return m_dicReg.ToList();
        }
    }
}
