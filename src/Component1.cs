/*
 * Runs the tray icon that controls the app's windows and timed program launches. The constructor
 * wires the menu items and loads SaveData.xml from the user's local application data folder,
 * writing defaults on first run. It reopens the main window if the saved Open flag is set. A
 * UI-thread timer polls the IPC flags. A one-second timer runs until the clock reaches second
 * zero, then hands over to a one-minute timer that launches due entries. OpenOK and Setting record
 * whether the main or settings window is open; the other window's menu item stays hidden
 * meanwhile. EndSetting and End restore these flags and save the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using System.IO;
using System.Windows;
using System.Reflection;

namespace ActShortcuter
{
    internal partial class Component1 : Component
    {
        internal SaveDataXML SaveDataXML;
        /// <summary>
        /// Ticks every second only until the clock reaches second zero, then starts Timer1.
        /// </summary>
        private System.Timers.Timer Timer2 = new System.Timers.Timer();
        /// <summary>
        /// Ticks every 60 seconds once started at second zero, so each check runs near the start of
        /// a minute.
        /// </summary>
        private System.Timers.Timer Timer1 = new System.Timers.Timer();
        string SavePath;
        readonly string PicturesPath;
        App App1;
        /// <summary>
        /// True while no settings window is open; OpenSetting clears it and EndSetting sets it
        /// back.
        /// </summary>
        bool Setting = true;
        SetBackWindow SetBackWindow;
        /// <summary>
        /// True while no main window is open; Open clears it and End sets it back.
        /// </summary>
        bool OpenOK = true;
        MainWindow mainWindow;
        private System.Windows.Threading.DispatcherTimer Timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Working copy edited by the settings window; it replaces SaveDataXML only if that window
        /// reports a save.
        /// </summary>
        SaveDataXML Temp;
        internal Component1(App app)
        {
            App1 = app;
            this.InitializeComponent();
            // TimeSpan(long) counts 100-nanosecond ticks, so 500L is 0.05 milliseconds.
            Timer.Interval = new TimeSpan(500L);
            // This timer ticks on the UI thread, so IpcCheck can open windows or shut down
            // without marshalling.
            Timer.Tick += IpcCheck;
            Timer.Start();
            Timer1.Interval = 60000;
            Timer1.Elapsed += TimerCheck;
            Timer2.Interval = 1000;
            Timer2.Elapsed += TimerStatCheck;
            Timer2.Start();
            this.toolStripMenuItem1.Click += (sender, e) =>
            {
                Application.Current.Shutdown();
            };
            this.toolStripMenuItem2.Click += Open;
            this.toolStripMenuItem3.Click += this.OpenSetting;
            this.toolStripMenuItem4.Click += ToolStripMenuItem4_Click;
            // CreateDirectory also creates every missing parent folder, so this one call builds
            // the whole path down to the pictures folder.
            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter")))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter", "pictures"));
            }
            PicturesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter", "pictures");
            SavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter", "SaveData.xml");
            // When no file exists, the defaults are written at once, so later runs take the
            // OpenXml branch.
            if (File.Exists(SavePath))
            {
                SaveDataXML = SaveDataXML.OpenXml();
            }
            else
            {
                SaveDataXML = new SaveDataXML();
                SaveDataXML.saveXml(SaveDataXML);
            }
            // Open is set when the main window opens and cleared in End, so a window still open at
            // exit is restored here.
            if (SaveDataXML.Open)
            {
                Open(null, null);
            }
        }

        /// <summary>
        /// Clears the stored window geometry and display options. If the main window is open, it is
        /// closed first and reopened afterwards, so the new window starts from the cleared values.
        /// </summary>
        private void ToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            bool OpenCheck = false;
            if (!OpenOK)
            {
                mainWindow.Close();
                OpenCheck = true;
            }
            SaveDataXML.Heigth = null;
            SaveDataXML.Width = null;
            SaveDataXML.X = null;
            SaveDataXML.Y = null;
            SaveDataXML.TopMost = false;
            SaveDataXML.PTransparency = 100;
            SaveDataXML.Move = false;
            SaveDataXML.IsMax = false;
            SaveDataXML.saveXml(SaveDataXML);
            if(OpenCheck)
                Open(sender, e);
        }

        /// <summary>
        /// Runs every minute on a thread-pool thread, because a System.Timers.Timer without a
        /// synchronizing object raises Elapsed there. It locks the list so EndSetting cannot swap
        /// the data in the middle of a pass.
        /// </summary>
        private void TimerCheck(object sender, EventArgs e)
        {
            lock (SaveDataXML.PeriodicExecutions)
            {

                List<PeriodicExecution> PeriodicExecutions = SaveDataXML.PeriodicExecutions;
                DateTime dateTime = DateTime.Now;
                for (int i = 0; i < PeriodicExecutions.Count; i++)
                {
                    // A Year of -1 marks a weekly entry. Day is cast to WeekEnum, and the entry
                    // matches when that value's name text contains today's English day name, such
                    // as "Monday".
                    if (PeriodicExecutions[i].Year == -1)
                    {
                        string weekname = ((WeekEnum)PeriodicExecutions[i].Day).ToString();
                        string nowweek = dateTime.DayOfWeek.ToString();
                        if (weekname.Contains(nowweek))
                        {
                            if (TimeCheck(dateTime, PeriodicExecutions[i].Hour, PeriodicExecutions[i].Minutes))
                            {
                                try
                                {
                                    // The first attempt sets the working directory to the link's
                                    // parent folder. If that attempt throws, including when
                                    // GetParent returns null for a root path, the plain
                                    // Process.Start(link, arguments) call is tried, and any
                                    // failure there is ignored.
                                    ProcessStartInfo Info = new ProcessStartInfo();
                                    Info.FileName = PeriodicExecutions[i].Link;
                                    if (Directory.Exists(Directory.GetParent(PeriodicExecutions[i].Link).FullName))
                                    {
                                        Info.WorkingDirectory = Directory.GetParent(PeriodicExecutions[i].Link).FullName;
                                    }
                                    Info.Arguments = PeriodicExecutions[i].Argument;
                                    Process.Start(Info);
                                    continue;
                                }
                                catch
                                {
                                    try
                                    {
                                        Process.Start(PeriodicExecutions[i].Link, PeriodicExecutions[i].Argument); continue;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other entries run once, on the exact year, month and day given.
                        if (PeriodicExecutions[i].Year == dateTime.Year && PeriodicExecutions[i].Month == dateTime.Month && PeriodicExecutions[i].Day == dateTime.Day)
                        {
                            if (TimeCheck(dateTime, PeriodicExecutions[i].Hour, PeriodicExecutions[i].Minutes))
                            {
                                try
                                {
                                    ProcessStartInfo Info = new ProcessStartInfo();
                                    Info.FileName = PeriodicExecutions[i].Link;
                                    if (Directory.Exists(Directory.GetParent(PeriodicExecutions[i].Link).FullName))
                                    {
                                        Info.WorkingDirectory = Directory.GetParent(PeriodicExecutions[i].Link).FullName;
                                    }
                                    Info.Arguments = PeriodicExecutions[i].Argument;
                                    Process.Start(Info);
                                    continue;
                                }
                                catch
                                {
                                    try
                                    {

                                        Process.Start(PeriodicExecutions[i].Link, PeriodicExecutions[i].Argument);
                                        continue;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Matches only the same hour and minute. With Timer1 firing once a minute, a matching
        /// entry runs once in that minute.
        /// </summary>
        bool TimeCheck(DateTime dateTime, int hour, int minute)
        {
            if (dateTime.Hour == hour && dateTime.Minute == minute)
                return true;
            return false;
        }

        /// <summary>
        /// Example: started at 12:00:37, this ticks until 12:01:00, then Timer1 fires at about
        /// 12:02:00, 12:03:00 and so on.
        /// </summary>
        private void TimerStatCheck(object sender, EventArgs e)
        {
            if (DateTime.Now.Second == 0)
            {
                Timer2.Stop();
                Timer1.Start();
            }
        }


        /// <summary>
        /// The DATA flag is cleared before Open is called, so each request opens or activates the
        /// window once. The End flag shuts the whole application down.
        /// </summary>
        private void IpcCheck(object sender, EventArgs eventArgs)
        {
            if (App1.IpcServer != null)
            {
                if (App1.IpcServer.RemoteObject.DATA)
                {
                    App1.IpcServer.RemoteObject.DATA = false;
                    Open(null, null);
                }
                if (App1.IpcServer.RemoteObject.End)
                {
                    Application.Current.Shutdown();
                }
            }
        }
        /// <summary>
        /// The settings window edits a copy, so the live data TimerCheck reads stays unchanged
        /// until a save. A second call only brings the existing window forward, and
        /// toolStripMenuItem2 is hidden while it is open.
        /// </summary>
        internal void OpenSetting(object sender, EventArgs e)
        {
            if (Setting)
            {
                Temp = SaveDataXML.Copy();
                SetBackWindow = new SetBackWindow(Temp, PicturesPath, this);
                SetBackWindow.Show();
                Setting = false;
                this.toolStripMenuItem2.Visible = false;
            }
            else
            {
                SetBackWindow.Activate();
            }
        }
        /// <summary>
        /// Open is saved as true before the window appears, so a crash or exit while it is open
        /// restores it next launch. While it is open, toolStripMenuItem3 is hidden.
        /// </summary>
        private void Open(object sender, EventArgs e)
        {
            if (OpenOK)
            {
                SaveDataXML.Open = true;
                SaveDataXML.saveXml(SaveDataXML);
                mainWindow = new MainWindow(this, SaveDataXML);
                mainWindow.Show();
                OpenOK = false;
                this.toolStripMenuItem3.Visible = false;
            }
            else
            {
                mainWindow.Activate();
            }
        }

        /// <summary>
        /// Builds only the designer parts; no timers, menu handlers or save data are set up here.
        /// </summary>
        public Component1(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Shows toolStripMenuItem2 again. The edited copy is adopted and saved only when the
        /// settings window's save flag is set. The lock is taken on the old list, which is then
        /// replaced.
        /// </summary>
        internal void EndSetting()
        {
            Setting = true;
            this.toolStripMenuItem2.Visible = true;
            if (SetBackWindow.save)
            {

                lock (this.SaveDataXML.PeriodicExecutions)
                {
                    this.SaveDataXML = Temp;
                    SaveDataXML.saveXml(this.SaveDataXML);
                    Temp = null;
                }
            }

        }

        /// <summary>
        /// Adopts the data passed in, clears its Open flag and writes it to disk. It then allows
        /// the main window to open again and shows toolStripMenuItem3 once more.
        /// </summary>
        internal void End(SaveDataXML saveDataXML)
        {

            lock (SaveDataXML)
            {
                SaveDataXML = saveDataXML;
                this.SaveDataXML.Open = false;
                SaveDataXML.saveXml(SaveDataXML);
                OpenOK = true;
                this.toolStripMenuItem3.Visible = true;
            }
        }
    }
}
