using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ServiceProcess;

namespace GPS_Switch
{
    partial class GPSSWITCH
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        //ChangeWindowMessageFilter flags
        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2
        }
        [DllImport("user32.dll")]
        static extern int SendMessage(int hWnd, // handle to destination window 
          int hMsg, // message
          int wParam, // first message parameter
          int lParam // second message parameter
          );
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool PostMessage(IntPtr hWnd,     //Window Handle to Send to (use HWND_BROADCAST to send to all top-level windows) 
                                        int Msg,        //Message to Send 
                                        int wParam,     //pa
                                        int lParam);    //pa
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32")]
        public static extern bool ChangeWindowMessageFilter(uint msg, ChangeWindowMessageFilterFlags flags);
        // Registry Key Operation
        private RegistryKey RegKey;
        // GPS values
        string deviceID = " Sensor\\BroadcomGPSSensor";
        string serviceName = "Broadcom GPS Manager";
        // system message
        private const int WM_DEVICECHANGE = 0x0219;
        // device switch message
        private const int WM_GPS_SWITCH = 0xBF1;
        // device switch message
        private const int WM_GPS_SYNC = 0xBF2;
        // power message
        private const int WM_POWERBROADCAST = 0x0218;
        // power message
        private const int PBT_APMRESUMESUSPEND = 0x0007;
        // power message
        private const int PBT_APMSUSPEND = 0x0004;
        private System.Windows.Forms.Timer rebootTimer;
        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rebootTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // rebootTimer
            // 
            this.rebootTimer.Interval = 5000;
            this.rebootTimer.Tick += new System.EventHandler(this.rebootTimer_Tick);
            // 
            // GPSSWITCH
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "GPSSWITCH";
            this.Text = "GPSSWITCH";
            this.ResumeLayout(false);

        }

        #endregion
    }

}
