/*
 * Holds shared runtime state reached through Define.GV: the jig relay object, the delegates that
 * packet parsing calls to show I2C speed, chip ID and monitor interval, and the monitoring-log
 * switch.
 */
using System;
using System.Windows.Forms;
using Class.Data;

namespace Class
{
    class GlobalVariables
    {
        public JigRelay Relay { get; set; } = new JigRelay();

        //delegate
        public delegate void DelDisplaySpeed(UInt16 speed);
        public DelDisplaySpeed delDisplaySpeed;

        public delegate void DelDisplayChipId(string chipId);
        public DelDisplayChipId delDisplayChipId;

        public delegate void DelDisplayMonInverval(UInt16 interval);
        public DelDisplayMonInverval delDisplayMonInterval;

        public bool gMonLogEnabled = false;
    }
}
