/*
 * Pairs a device, cast to a wireless AP client, with two scores that WLanAutoChannel computes for
 * it each run: a setting priority and a complexity taken from its scan table.
 */
using EDGDeviceBase;

namespace SelvoNix {

    namespace WLanAutoChannel {

        public class ApInfo {
            //-----------------------------------------------------------------
            //  Member Variables
            //-----------------------------------------------------------------

            public WirelessAPClientBase Ap { get; set; }
            public int SettingPriority { get; set; }
            public int Complexity { get; set; }

            //-----------------------------------------------------------------
            //  Constructor
            //-----------------------------------------------------------------
            public ApInfo(DeviceBase ap) {
                // The as cast leaves Ap null when the device is not a WirelessAPClientBase.
                Ap = ap as WirelessAPClientBase;
            }
        }
    }
}
