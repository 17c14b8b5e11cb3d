/*
 * Runs custom steps during setup. Install sets End on the IPC remote object of a running instance,
 * which asks it to finish. Rollback restores the current-user Run value that starts the program at
 * sign-in. Uninstall deletes that value and then, if the user agrees, deletes the whole settings
 * folder, including the SaveData.xml that SaveDataXML reads.
 */
using Microsoft.Win32;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Interop;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;

namespace ActShortcuter
{
    /// <summary>
    /// RunInstaller(true) lets the install tooling find and run this class's overrides.
    /// </summary>
    [RunInstaller(true)]
    public class install : Installer
    {
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            //終了処理を行う
            int i = 0;
            // The loop makes up to 1000 attempts and stops after 10 successful sets. Failures are
            // ignored, so when nothing is listening it makes all 1000 attempts and then returns
            // normally.
            for (int j = 0; j < 1000; j++)
            {
                try
                {
                    IpcClient client = new IpcClient();
                    client.RemoteObject.End = true;
                    i++;
                }
                catch
                {
                    //何もしない
                }

                if (i == 10)
                {
                    break;
                }
            }

        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            try
            {
                // OpenSubKey returns null when the key is missing, and the GetValue call below
                // then throws the NullReferenceException that is caught.
                RegistryKey regkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

                string key = (string)regkey.GetValue("ActShortcutter");
                // The value is written only if it is absent, so an existing Run entry is left as
                // it is.
                if (key == null)
                {
                    regkey.SetValue("ActShortcutter", @"C:\Program Files (x86)\Melvabex\ActSortcutter\ActShortcutter.exe");
                    regkey.Close();
                }

                regkey.Close();
                Console.WriteLine(key);
            }
            catch (NullReferenceException)
            {
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            try
            {

                // A missing value is skipped, and any failure here, such as a missing key, is
                // swallowed so uninstall still reaches the settings prompt.
                RegistryKey regkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                regkey.DeleteValue("ActShortcutter", false);
                regkey.Close();
            }
            catch
            {
                //何もしない
            }

            // Choosing No keeps the settings folder. Choosing Yes deletes it recursively, and any
            // failure falls through to a message asking the user to remove it by hand. There is no
            // retry.
            if (System.Windows.Forms.MessageBox.Show("セーブデータを消去しますか？\n消去しない場合データは次回インストール時に引き継がれます", "アンインストール", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
            {

                //アンインストール時にセーブデータが消えるやつ

                try
                {
                    if (System.IO.Directory.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter")))
                    {
                        System.IO.Directory.Delete(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter"), true);
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("消去に失敗しました\n" + @"C:\Users\ユーザー名\AppData\Local\Melvabexのフォルダを手動で消去してください", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
    }
}
