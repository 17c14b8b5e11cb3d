/*
 * Collects a shortcut's target path, display name, icon path and argument, shows a live icon
 * preview, and on confirmation either passes the values to MainWindow.AddImage or overwrites an
 * existing entry in SaveDateXML.IconsData. The constructor used decides the mode: add, or edit of
 * the entry at Index. Text-change handlers build the preview and set sendPath and sendPath2, which
 * the OK button later reads. The preview comes from a user-chosen image copied into the pictures
 * folder, a downloaded favicon, a file's associated icon, or the NO_Image resource. The IPC
 * classes share one remote object with two boolean flags between a server and a client over the
 * channel named ActShorttcuter1.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Channels;
using System.Drawing;
using System.Windows.Media;
using ActShortcuter.Properties;
using static ActShortcuter.MainWindow;
using System.Runtime.Remoting.Channels.Ipc;


namespace ActShortcuter
{
    /// <summary>
    /// AddWindow.xaml の相互作用ロジック
    /// </summary>
    /// 
    public partial class AddWindow : Window
    {
        /// <summary>
        /// True only when the two-argument constructor runs. It decides whether button_Click adds
        /// or overwrites, and whether Window_Loaded fills the fields from IconsData.
        /// </summary>
        bool ADD = true;
        /// <summary>
        /// size is the preview's edge in pixels and the caption's width; Index is the IconsData
        /// position being edited and is not read in add mode.
        /// </summary>
        int size, Index;
        internal MainWindow Main;
        /// <summary>
        /// Matches the whole string, so text with spaces or characters outside the class fails.
        /// Only matching text triggers the favicon download.
        /// </summary>
        readonly Regex UrlRegex = new(@"^s?https?://[-_.!~*'()a-zA-Z0-9;/?:@&=+$,%#]+$");
        string Link = "";
        /// <summary>
        /// Folder that receives copied and downloaded icon images, taken from
        /// MainWindow.PicturesPath.
        /// </summary>
        string filePath = "";
        internal static int nindex;
        /// <summary>
        /// sendPath keeps the icon path as typed when it names an existing file, and is null
        /// otherwise; it is stored as IconPath.
        /// </summary>
        string sendPath;
        /// <summary>
        /// File name inside filePath of the copied or downloaded image, or empty when nothing was
        /// stored; it is saved as IconPathSave.
        /// </summary>
        string sendPath2;
        internal AddWindow(MainWindow mainWindow, int size)
        {
            this.InitializeComponent();
            this.Main = mainWindow;
            filePath = mainWindow.PicturesPath;
            this.Title = "ショートカットの追加";
            this.size = size;
        }

        internal AddWindow(MainWindow mainWindow, int size, int index)
        {
            this.InitializeComponent();
            this.Main = mainWindow;
            filePath = mainWindow.PicturesPath;
            this.Index = index;
            this.ADD = false;
            // TimeSpan(1) is one tick, 100 ns, so DoTimer runs on the first dispatcher pass after
            // construction instead of inside the constructor.
            DispatcherTimer dispatcherTimer = new()
            {
                Interval = new TimeSpan(1)
            };
            dispatcherTimer.Tick += DoTimer;
            dispatcherTimer.Start();
            this.Title = "ショートカットの編集";
            this.size = size;
        }

        internal void DoTimer(object sender, EventArgs eventArgs)
        {
            ((DispatcherTimer)sender).Stop();
            // Argument is not loaded here; Window_Loaded sets it. Each assignment raises the
            // matching TextChanged handler, which rebuilds the preview and the send paths.
            this.textBox.Text = SaveDateXML.IconsData[Index].Path;
            this.textBox_Copy.Text = SaveDateXML.IconsData[Index].Name;
            this.textBox1.Text = SaveDateXML.IconsData[Index].IconPath;
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // In edit mode the entry in memory is changed in place; nothing here writes it to
            // disk.
            if (this.ADD == true)
            {
                Main.AddImage(this.textBox.Text, this.textBox_Copy.Text, sendPath, sendPath2, this.textBox2.Text);
            }
            else
            {
                SaveDateXML.IconsData[Index].Path = this.textBox.Text;
                SaveDateXML.IconsData[Index].Name = this.textBox_Copy.Text;
                SaveDateXML.IconsData[Index].IconPath = sendPath;
                SaveDateXML.IconsData[Index].IconPathSave = sendPath2;
                SaveDateXML.IconsData[Index].Argument = textBox2.Text;
            }
        }

        internal class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest w = base.GetWebRequest(uri);
                // WebRequest.Timeout is in milliseconds, so the synchronous favicon download
                // blocks the UI thread for roughly half a second at most per request.
                w.Timeout = 500; // 500ms
                return w;
            }
        }
        private void textBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            // Clears the stored copy name only when no custom icon is set; a custom icon keeps its
            // copy.
            if(string.IsNullOrEmpty(textBox1.Text))
            {
                sendPath2 = "";
            }
            TextChenge();
        }

        private void TextChenge()
        {
            // Only runs when the icon box is empty, so a custom icon always wins over the
            // automatic preview.
            if (this.textBox1.Text == "")
            {
                Link = textBox.Text;
                // A name is requested on every call, even when no file ends up stored.
                string NewFile = Check.CheckFile(SaveDateXML, filePath);
                if (UrlRegex.IsMatch(Link))
                {
                    try
                    {
                        using var Client = new MyWebClient();
                        Uri uri = new(Link);     //ファビコンURL取得
                        string url = uri.GetLeftPart(UriPartial.Authority) + "/favicon.ico";
                        Client.DownloadFile(url, Path.Combine(filePath, NewFile));  //ファビコン保存

                        this.image.Source = new BitmapImage(new Uri(Path.Combine(filePath, NewFile)));
                        this.sendPath2 = NewFile;
                        // Skips the local-file checks below. After a failed download, execution
                        // falls through to them with the same text.
                        return;
                    }
                    catch
                    {
                        System.Drawing.Bitmap bitmap = Properties.Resources.NO_Image;
                        using var memory = new MemoryStream();
                        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        // OnLoad decodes every pixel before the using scope disposes the stream.
                        // The same PNG round-trip turns the System.Drawing bitmap into a WPF image
                        // each time it is used below.
                        memory.Seek(0, System.IO.SeekOrigin.Begin);

                        var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        this.image.Source = bitmapSource;
                    }
                }
                // Only an absolute path to an image is copied. The copy overwrites any file of the
                // same name, and sendPath2 is set only after the copy succeeds.
                if (Check.CheckImageFile(Link) && Path.IsPathRooted(Link))
                {
                    try
                    {
                        File.Copy(Link, Path.Combine(filePath, NewFile), true);
                        Thread.Sleep(100);
                        this.sendPath2 = NewFile;
                        this.image.Source = new BitmapImage(new Uri(Path.Combine(filePath, NewFile)));
                    }
                    catch
                    {
                        // If the copy or load fails, the file's associated shell icon is tried,
                        // then the placeholder.
                        try
                        {
                        System.Drawing.Bitmap bitmap = System.Drawing.Icon.ExtractAssociatedIcon(Link).ToBitmap();
                        using var memory = new MemoryStream();
                        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        memory.Seek(0, System.IO.SeekOrigin.Begin);

                        var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        this.image.Source = bitmapSource;
                        }
                        catch
                        {
                            System.Drawing.Bitmap bitmap = Properties.Resources.NO_Image;
                            using var memory = new MemoryStream();
                            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                            memory.Seek(0, System.IO.SeekOrigin.Begin);

                            var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                            this.image.Source = bitmapSource;
                        }
                    }
                }
                else if (File.Exists(Link))
                {
                    // Covers an existing file that is not an image, or a relative image path. It
                    // shows the associated icon without copying anything, so sendPath2 stays as it
                    // was.
                    try
                    {
                        System.Drawing.Bitmap bitmap = System.Drawing.Icon.ExtractAssociatedIcon(Link).ToBitmap();
                        using var memory = new MemoryStream();
                        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        memory.Seek(0, System.IO.SeekOrigin.Begin);

                        var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        this.image.Source = bitmapSource;
                    }
                    catch
                    {
                        System.Drawing.Bitmap bitmap = Properties.Resources.NO_Image;
                        using var memory = new MemoryStream();
                        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        memory.Seek(0, System.IO.SeekOrigin.Begin);

                        var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        this.image.Source = bitmapSource;
                    }
                }
                else
                {
                    // Reached for empty text, a path that does not exist, or a URL whose download
                    // failed.
                    System.Drawing.Bitmap bitmap = Properties.Resources.NO_Image;
                    using var memory = new MemoryStream();
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                    memory.Seek(0, System.IO.SeekOrigin.Begin);

                    var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    this.image.Source = bitmapSource;
                }
            }
        }

        private void textBox_Copy_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The caption under the preview mirrors the name box.
            this.textBlock.Text = textBox_Copy.Text;
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Three cases: an existing image is copied; an existing non-image is kept as a path
            // only; anything else clears both send paths.
            if (File.Exists(this.textBox1.Text))
            {
                if (Check.CheckImageFile(this.textBox1.Text))
                {
                    var NewFile = Check.CheckFile(SaveDateXML, filePath);
                    try
                    {
                        File.Copy(this.textBox1.Text, Path.Combine(filePath, NewFile),true);
                        this.sendPath2 = NewFile;
                        this.image.Source = new BitmapImage(new Uri(Path.Combine(filePath, NewFile)));
                        // sendPath keeps the user's original path while sendPath2 names the copy.
                        this.sendPath = this.textBox1.Text;
                    }
                    catch (Exception ex)
                    {
                        this.sendPath = "";
                        this.sendPath2 = "";
                        // Clearing the box raises this handler again, which takes the last branch
                        // and sets sendPath to null before execution returns here.
                        textBox1.Text = "";
                        MessageBox.Show(ex.Message);
                        TextChenge();
                    }
                }
                else
                {
                    this.sendPath = this.textBox1.Text;
                    this.sendPath2 = "";
                    // The icon box is non-empty here, so TextChenge returns without changing the
                    // preview.
                    TextChenge();
                    return;
                }
            }
            else
            {
                // Also taken for empty text. When the box is empty, TextChenge rebuilds the
                // preview from the target path.
                this.sendPath2 = "";
                this.sendPath = null;
                TextChenge();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ResizeMode = ResizeMode.CanResizeWithGrip;
            System.Drawing.Bitmap noImage = Properties.Resources.NO_Image;
            using (var noImageMemory = new MemoryStream())
            {
                noImage.Save(noImageMemory, System.Drawing.Imaging.ImageFormat.Png);
                noImageMemory.Seek(0, System.IO.SeekOrigin.Begin);

                var noImageSource = System.Windows.Media.Imaging.BitmapFrame.Create(noImageMemory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                this.image.Source = noImageSource;
            }
            this.image.Height = size;
            this.image.Width = size;
            this.textBlock.Width = size;
            // Centres the square preview horizontally in Cavna. The caption is placed directly
            // below it and aligned to its left edge.
            Canvas.SetLeft(image, Cavna.Width / 2 - (size / 2));
            Canvas.SetTop(textBlock, image.Height + Canvas.GetTop(image));
            Canvas.SetLeft(textBlock, Canvas.GetLeft(image));
            if (size <= 100)
            {
                // Linear scaling for small icons: size 100 gives 91/90*17 ≈ 17.2, and size 50
                // gives 41/90*17 ≈ 7.7. Sizes above 100 stay at 17.
                textBlock.FontSize = (size - 9f) / 90f * 17;
            }
            else
            {
                textBlock.FontSize = 17;
            }
            // In add mode the placeholder is shown. In edit mode all four fields are filled, and
            // each TextChanged handler rebuilds the preview.
            if (ADD == true)
            {
                System.Drawing.Bitmap bitmap = Properties.Resources.NO_Image;
                using var memory = new MemoryStream();
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Seek(0, System.IO.SeekOrigin.Begin);

                var bitmapSource = System.Windows.Media.Imaging.BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                this.image.Source = bitmapSource;
            }
            else
            {
                this.textBox.Text = SaveDateXML.IconsData[Index].Path;
                this.textBox_Copy.Text = SaveDateXML.IconsData[Index].Name;
                this.textBox1.Text = SaveDateXML.IconsData[Index].IconPath;
                this.textBox2.Text = SaveDateXML.IconsData[Index].Argument;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new()
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Title = "ファイルを開く",
                Filter = "すべてのファイル(*.*)|*.*"
            };

            if (ofd.ShowDialog() == true)
            {
                // Assigning the text raises textBox_TextChanged_1, which updates the preview.
                this.textBox.Text = ofd.FileName;
            }
        }
        private void button1_Copy_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new()
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Title = "ファイルを開く",
                Filter = "すべてのファイル(*.*)|*.*"
            };

            if (ofd.ShowDialog() == true)
            {
                // Assigning the text raises textBox1_TextChanged, which copies the image and
                // updates the preview.
                this.textBox1.Text = ofd.FileName;
            }
        }

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }

    //IPCクライアント
    class IpcClient
    {
        internal IpcRemoteObject RemoteObject { get; set; }

        internal IpcClient()
        {
            //チャンネルを登録
            ChannelServices.RegisterChannel(new IpcClientChannel(), true);

            //リモートオブジェクトを取得
            RemoteObject = Activator.GetObject(
                typeof(IpcRemoteObject),
                "ipc://ActShorttcuter1/data") as IpcRemoteObject;
        }
    }

    //IPCサーバー
    class IpcServer
    {
        internal IpcRemoteObject RemoteObject { get; set; }

        /// <summary>
        /// The channel name and the object URI "data" together form the address the client connects
        /// to. Both processes therefore act on this single RemoteObject.
        /// </summary>
        internal IpcServer()
        {
            //チャンネルを作成
            ChannelServices.RegisterChannel(new IpcServerChannel("ActShorttcuter1"), true);

            //リモートオブジェクトを作成
            RemoteObject = new IpcRemoteObject();

            //リモートオブジェクトを登録
            System.Runtime.Remoting.RemotingServices.Marshal(
                RemoteObject, "data", typeof(IpcRemoteObject));
        }
    }

    //共有データ
    public class IpcRemoteObject : MarshalByRefObject
    {
        /// <summary>
        /// Backing field for DATA; it starts false and is read and written across processes through
        /// the proxy.
        /// </summary>
        bool data = false;

        public bool DATA
        {
            get { return data; }
            set { data = value; }
        }
        /// <summary>
        /// Backing field for End, shared the same way as DATA.
        /// </summary>
        bool end = false;

        public bool End
        {
            get { return end; }
            set { end = value; }
        }


        //無期限にするためにオーバーライド
        public override object InitializeLifetimeService()
        {
            // A null lease means the lifetime never expires, so the published object is not
            // disconnected after the default remoting lease runs out.
            return null;
        }
    }
}
