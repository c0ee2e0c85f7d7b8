using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ServiceProcess;

namespace GPS_Switch
{
    public partial class GPSSWITCH : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            this.Visible = false; // Hide form window.
            this.ShowInTaskbar = false; // Remove from taskbar.

            base.OnLoad(e);
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // turn off GPS on suspend and resume
            if (m.Msg == WM_POWERBROADCAST)
            {
                // check if enter resume mode
                if ((int)m.WParam == PBT_APMRESUMESUSPEND)
                {
                    // Resume and suspend only disable; the stored setting and the switch window
                    // are not updated.
                    GPS_Ctrl("disable", false);
                }
                // check if enter suspend mode
                if ((int)m.WParam == PBT_APMSUSPEND)
                {
                    GPS_Ctrl("disable", false);
                }
            }

            if (m.Msg == WM_GPS_SYNC)
            {
                // A request has lParam 2 and wParam 0; replies are posted with wParam 1, so they
                // never trigger this branch.
                if ((int)m.LParam == 0x00000002)
                {
                    if ((int)m.WParam == 0)
                    {
                        GPS_Ctrl("status", true);
                    }
                }
            }

            if (m.Msg == WM_GPS_SWITCH)
            {
                // Only lParam 1 enables; any other value disables. The choice is stored before
                // devcon runs.
                if(m.LParam.ToInt32() == 1)
                {
                    RegKey.SetValue("EnableGPS", "1", RegistryValueKind.String);
                    GPS_Ctrl("enable", true);
                    // Polls every 5 s until devcon reports the device running, then reboots it
                    // once.
                    rebootTimer.Start();
                }
                else
                {
                    RegKey.SetValue("EnableGPS", "0", RegistryValueKind.String);
                    GPS_Ctrl("disable", true);
                }
            }

            // Process the message here...
            base.WndProc(ref m);
        }
        /// <summary>
        /// Exits at once unless started through the MSI foundation service, before any window or
        /// registry work.
        /// </summary>
        public GPSSWITCH()
        {
            try {
                MSIFoundationLibrary.InvokeApplication.InvokeApplication.ApplicationInvokedByMSIFoundationService();
            }
            catch(Exception) {
                Application.ExitThread();
                System.Environment.Exit(0);
            }
            InitializeComponent();
            // Allow these messages through UIPI so lower-integrity processes can still post them
            // to this window.
            ChangeWindowMessageFilter(WM_GPS_SWITCH, ChangeWindowMessageFilterFlags.Add);
            ChangeWindowMessageFilter(WM_GPS_SYNC, ChangeWindowMessageFilterFlags.Add);
            ChangeWindowMessageFilter(WM_DEVICECHANGE, ChangeWindowMessageFilterFlags.Add);
            ChangeWindowMessageFilter(WM_POWERBROADCAST, ChangeWindowMessageFilterFlags.Add);
            RegKey = Registry.LocalMachine;
            try
            {
                // open the settings key
                if (IntPtr.Size == 8)
                {
                    // 64-bit
                    RegKey = RegKey.CreateSubKey(@"SOFTWARE\Wow6432Node\O-Easy");
                }
                else
                {
                    // 32-bit
                    RegKey = RegKey.CreateSubKey(@"SOFTWARE\O-Easy");
                }
                // Startup always leaves the device disabled; a stored "1" is reset to "0", so
                // enabling never survives a restart.
                if(RegKey.GetValue("EnableGPS") == null)
                {
                    RegKey.SetValue("EnableGPS", "0", RegistryValueKind.String);
                    GPS_Ctrl("disable", true);
                }
                else
                {
                   if (RegKey.GetValue("EnableGPS").ToString().Equals("1"))
                    {
                        RegKey.SetValue("EnableGPS", "0", RegistryValueKind.String);
                        GPS_Ctrl("disable", true);
                   } 
                   else if(RegKey.GetValue("EnableGPS").ToString().Equals("0"))
                    {
                        GPS_Ctrl("disable", true);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            rebootTimer.Stop();
        }
        string GPS_switch(string argu, bool sync)
        {
            try
            {
                Process devcon = new Process();
                if (IntPtr.Size == 8)
                {
                    // 64-bit
                    devcon.StartInfo.FileName = Application.StartupPath + "\\devcon64.exe";
                }
                else
                {
                    // 32-bit
                    devcon.StartInfo.FileName = Application.StartupPath + "\\devcon32.exe";
                }
                
                // deviceID starts with a space, so "status" gives "status
                // Sensor\BroadcomGPSSensor".
                devcon.StartInfo.Arguments = argu + deviceID;
                devcon.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                devcon.StartInfo.UseShellExecute = false;
                devcon.StartInfo.RedirectStandardOutput = true;
                devcon.StartInfo.CreateNoWindow = true;
                devcon.Start();
                // ReadToEnd blocks until devcon closes its output, so the result is complete.
                string str = devcon.StandardOutput.ReadToEnd();
                devcon.StandardOutput.Close();
                devcon.Dispose();

                if (sync)
                {
                    if (str.Contains("running"))
                    {
                        // Reply lParam is 1 for running, 0 for disabled; any other output posts
                        // nothing.
                        IntPtr hWnd = FindWindow("LayeredWindowDS", "DeviceSwitch");
                        PostMessage(hWnd, WM_GPS_SYNC, 1, 1);
                    }
                    else if (str.Contains("disabled"))
                    {
                        IntPtr hWnd = FindWindow("LayeredWindowDS", "DeviceSwitch");
                        PostMessage(hWnd, WM_GPS_SYNC, 1, 0);
                    }
                }
                return str;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Only a failed launch is caught; the empty result makes every Contains check
                // false.
                return "";
            }
        }
        void GPSService(string argu)
        {
            try
            {
                using (ServiceController sc = new ServiceController(serviceName))
                {
                    string status =sc.Status.ToString();
                    // Pending states match neither branch and are left alone; Start and Stop do
                    // not wait.
                    if (status == "Running")
                    {
                        if (argu == "disable")
                        {
                            sc.Stop();
                        }
                    }else if (status == "Stopped")
                    {
                        if (argu == "enable")
                        {
                            sc.Start();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void rebootTimer_Tick(Object sender, EventArgs e)
        {
            if(GPS_switch("status", false).Contains("running"))
            {
                rebootTimer.Stop();
                GPS_switch("reboot", false);
            } 
        }
        void GPS_Ctrl(string action, bool sync) {
            if (action.Equals("disable"))
            {
                GPS_switch("disable", sync);
                GPSService("disable");
                return;
            }
            else if (action.Equals("enable"))
            {
                // Enable reverses the disable order: service first, then device.
                GPSService("enable");
                GPS_switch("enable", sync);
                return;
            }
            else if (action.Equals("status"))
            {
                GPS_switch("status", sync);
            }
            
        }
    }
}
