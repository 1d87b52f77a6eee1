/*
 * Declares the signal-monitor value sets: band, channels per band, monitor mode, tab, UI status
 * and grid column orders. Both channel enums reserve 0 as Unknown, which is also their default
 * value.
 */
namespace SelvoNix.SignalMonitorViewDataModel
{
    public enum Band : ushort
    {
        Band_2G, Band_5G
    };

    /// <summary>
    /// Because Unknown takes 0, CH_1 to CH_14 get 1 to 14, and each value equals its channel
    /// number.
    /// </summary>
    public enum Channel_2G : int
    {
        Unknown = 0,
        CH_1, CH_2, CH_3, CH_4, CH_5, CH_6, CH_7, CH_8, CH_9, CH_10, CH_11, CH_12, CH_13, CH_14
    }

    public enum Channel_5G : int
    {
        Unknown = 0,
        CH_36 = 36,
        CH_40 = 40, CH_44 = 44, CH_48 = 48, CH_52 = 52, CH_56 = 56, CH_60 = 60, CH_64 = 64,
        CH_100 = 100,
        CH_104 = 104, CH_108 = 108, CH_112 = 112, CH_116 = 116, CH_120 = 120, CH_124 = 124, CH_128 = 128, CH_132 = 132, CH_136 = 136, CH_140 = 140, CH_144 = 144,
        CH_149 = 149, CH_153 = 153, CH_157 = 157, CH_161 = 161, CH_165 = 165
    }

    public enum MonitorMode : ushort
    {
        REALTIME, BATCH
    };

	public enum TabControlIndex : int
	{
		AP_LIST, RSSI_POINT_LIST, MESSAGE
	}

	public enum SignalMonitorStatus : ushort
    {
        WAITING,        //等待掃描
        SCANNING,       //正在掃描
        READY,          //可以Monitoring
        MONITORING,     //Monitoring中
        STOP,           //Monitoring停止
        DISCONNECT      //封包已經停止接收
    }

    /// <summary>
    /// Members take 0 to 4 in listed order, BSSID first; RssiKeepListColumn below runs 0 to 5 the
    /// same way.
    /// </summary>
    public enum ApListColumn
    {
        BSSID,
        CHANNEL,
        SIGNAL_LEVEL,
        SSID,
        ADD_TO_MONITOR
    }

	public enum ColumnInfo
	{
		SELECT = 0,
		MODEL, DEVICE,
		IPADDR1, IPADDR2,
		BSSID_2G, BSSID_5G
	};

	public enum RssiKeepListColumn
	{
		RSSI,
		TIME,
		BSSID,
		SSID,
		ANNOTATION,
		DELETE
	}
}
