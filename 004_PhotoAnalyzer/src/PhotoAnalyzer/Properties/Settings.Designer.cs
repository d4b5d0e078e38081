namespace PhotoAnalyzer.Properties
{
    /// <summary>
    /// User-scoped settings that fMain restores on load and saves on close.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150")]
        public int OutputHeight
        {
            get { return ((int)(this["OutputHeight"])); }
            set { this["OutputHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int DeviceTcpPort
        {
            get { return ((int)(this["DeviceTcpPort"])); }
            set { this["DeviceTcpPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1500")]
        public int DeviceRequestTimeout
        {
            get { return ((int)(this["DeviceRequestTimeout"])); }
            set { this["DeviceRequestTimeout"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("585")]
        public int LeftPanelSplitterDistance
        {
            get { return ((int)(this["LeftPanelSplitterDistance"])); }
            set { this["LeftPanelSplitterDistance"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("260")]
        public int LeftPanelWidth
        {
            get { return ((int)(this["LeftPanelWidth"])); }
            set { this["LeftPanelWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OutputVisible
        {
            get { return ((bool)(this["OutputVisible"])); }
            set { this["OutputVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OutputAutoHide
        {
            get { return ((bool)(this["OutputAutoHide"])); }
            set { this["OutputAutoHide"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool GridVisible
        {
            get { return ((bool)(this["GridVisible"])); }
            set { this["GridVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SnapToGridEn
        {
            get { return ((bool)(this["SnapToGridEn"])); }
            set { this["SnapToGridEn"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Maximized
        {
            get { return ((bool)(this["Maximized"])); }
            set { this["Maximized"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Minimized
        {
            get { return ((bool)(this["Minimized"])); }
            set { this["Minimized"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SysLogEnabled
        {
            get { return ((bool)(this["SysLogEnabled"])); }
            set { this["SysLogEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDeviceIP
        {
            get { return ((string)(this["LastDeviceIP"])); }
            set { this["LastDeviceIP"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point Location
        {
            get { return ((global::System.Drawing.Point)(this["Location"])); }
            set { this["Location"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size Size
        {
            get { return ((global::System.Drawing.Size)(this["Size"])); }
            set { this["Size"] = value; }
        }
    }
}
