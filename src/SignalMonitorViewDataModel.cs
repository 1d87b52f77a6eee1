/*
 * Plain data holders for the signal monitor view. They hold AP list rows as display strings,
 * per-AP monitor series with a display colour, on/off flag and RSSI samples, annotated points
 * keyed by time, and an export wrapper that pairs a start time string with the monitored series.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SelvoNix {
    namespace SignalMonitorViewDataModel {

        public class APListRowItem {
            //---------------------------------------------------------------------
            // Member Variables
            //---------------------------------------------------------------------
            public string BSSID { get; set; }
            public string Channel { get; set; }
            public string SignalLv { get; set; }
            public string SSID { get; set; }
        }

        public class RSSIKeep {
            public SByte RSSI { get; set; }
            public float Second { get; set; }
            public string Annotation { get; set; }
        }

        public class MonitorItem {
            public bool IsDisplay { get; set; }
            public string BSSID { get; set; }
            public string SSID { get; set; }
            public string Channel { get; set; }
            public Color DisplayColor { get; set; }
            public IList<SByte> RSSIs { get; set; } = new List<SByte>();
            /// <summary>
            /// Keyed by a float time value, so a second point at the same time must replace the
            /// first, because adding a duplicate key throws.
            /// </summary>
            public IDictionary<float, RSSIKeep> KeepList { get; set; } = new Dictionary<float, RSSIKeep>();
        }

        public class ExportData {
            public string StartTime { get; set; }
            public IList<MonitorItem> MonitorList { get; set; } = new List<MonitorItem>();
        }

        /// <summary>
        /// Holds two values of one type, such as the two ends of a range.
        /// </summary>
        public class ValuePair<T> {
            public T Value1 { get; set; }
            public T Value2 { get; set; }
        }

    }
}
