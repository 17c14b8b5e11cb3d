/*
 * Shows a launcher window that lays out shortcut icons with captions on a canvas in rows and
 * starts the linked program when one is clicked. Settings live in one shared SaveDataXML object
 * held in a static field, and most changes are written out at once with SaveDataXML.saveXml.
 * Window_Loaded restores bounds, buttons, opacity, colours and background, builds the per-icon
 * context menu, then replays the saved IconsData through AddImage, which adds each entry back as
 * it succeeds. The images list and SaveDateXML.IconsData are kept in the same order, so click,
 * edit and delete find an icon's position in images and use that same index in IconsData. AWidth
 * and AHeight form a running layout cursor that AddImage advances and that Re_depiction and
 * ReSetSpanel reset.
 */
using ActShortcuter.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Runtime.ConstrainedExecution;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Xml.Serialization;
using MessageBox = System.Windows.Forms.MessageBox;
using Window = System.Windows.Window;

namespace ActShortcuter
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {

        #region 初期値

        /// <summary>
        /// Static, so any code reading MainWindow.SaveDateXML sees the current settings. The
        /// constructor and the background dialog handler replace the whole object rather than
        /// editing it.
        /// </summary>
        internal static SaveDataXML SaveDateXML = new SaveDataXML();


        /// <summary>
        /// False while the constructor runs and set true at its end. slider_ValueChanged and
        /// checkBox_Click check it, so events raised during InitializeComponent do not apply or
        /// save values.
        /// </summary>
        private bool end ;

        /// <summary>
        /// Receives the new settings object after the background dialog is saved, and receives End
        /// when the window closes.
        /// </summary>
        private Component1 Component1;
        /// <summary>
        /// Folder for stored pictures. IconPathSave (path2) and BackImage values are file names
        /// resolved against it.
        /// </summary>
        internal string PicturesPath;



        /// <summary>
        /// top値の保存場所
        /// </summary>
        private double bTop;
        /// <summary>
        /// left値の保存場所
        /// </summary>
        private double bLeft;
        /// <summary>
        /// wieth値の保存場所
        /// </summary>
        private double bWidth;
        /// <summary>
        /// heigth値の保存場所
        /// </summary>
        private double bHeight;

        /// <summary>
        /// マックスフラグ
        /// </summary>
        private bool isMax = false;

        private Point? start = null;

        private System.Windows.Media.Color LetterColor;

        #endregion


        #region 追加画像系統

        /// <summary>
        /// 追加された画像の
        /// Item1 Image
        /// item2 label
        /// item3 実行ファイル: Linkの名前
        /// </summary>
        private List<Tuple<Image, TextBlock, string>> images = new List<Tuple<Image, TextBlock, string>>();
        
        /// <summary>
        /// 追加幅
        /// </summary>
        private double AWidth = 10,AHeight=10;
        private Regex UrlRegex = new Regex (@"^s?https?://[-_.!~*'()a-zA-Z0-9;/?:@&=+$,%#]+$");

        #endregion

        private bool LoadEnd = false;

        /// <summary>
        /// One shared menu with edit and delete items, built in Window_Loaded and attached to every
        /// icon by AddImage. Its handlers find the right-clicked icon through PlacementTarget.
        /// </summary>
        private ContextMenu ImageMenu;

        /// <summary>
        /// Mirrors the move-lock checkbox. While it is true, ThisDragMove returns before any move.
        /// </summary>
        private bool Fixed = false;

        #region メソッド



        internal MainWindow(Component1 component1,SaveDataXML save)
        {
            SaveDateXML = save;
            this.end = false;
            this.Component1 = component1;
            InitializeComponent();
            
            // The three caption buttons close, toggle the custom maximize, and minimize.
            wCls.Click += (o, e) => Close();
            wSzcg.Click += WindowSizeChange;
            wMin.Click += (o, e) => WindowState = WindowState.Minimized;
            WindowState = WindowState.Normal;
            this.SizeChanged += wSizeChanged;
            // Created when missing, so later lookups and saves against PicturesPath have a folder
            // to use.
            PicturesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter","pictures");
            if(!Directory.Exists(PicturesPath))
            {
                Directory.CreateDirectory(PicturesPath);
            }
            this.end = true;
        }





        /// <summary>
        /// Drags the window by the handle. When it is custom-maximized, the bounds are restored
        /// first and the window is placed so the cursor stays at the same fraction across it.
        /// Example: cursor x 600, canvas x 600, work area 1920 wide, restored width 960 gives Left
        /// = 600 - (960/1920)*600 = 300.
        /// </summary>
        private void ThisDragMove(object o, MouseButtonEventArgs e)
        {
            if(Fixed)
            {
                return;
            }
            if(isMax)
            {
                int x = System.Windows.Forms.Cursor.Position.X;
                int y = System.Windows.Forms.Cursor.Position.Y;
                double mX = e.GetPosition((Canvas)o).X;
                double mY = e.GetPosition((Canvas)o).Y;
                sizeChenge();
                double w = Width;
                Left = x - (w / System.Windows.SystemParameters.WorkArea.Width) * mX;
                Top = y - mY;
            }
            DragMove();
            // If the system maximized the window during the drag, such as by snapping to the
            // screen top, it is set back to Normal. sizeChenge then applies the custom maximize,
            // because isMax is false at this point.
            if(WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                sizeChenge();
            }
            
        }

        /// <summary>
        /// Keeps the drag strip 135 units narrower than the window. Below width 200 the strip keeps
        /// its last width, which also keeps it from going negative.
        /// </summary>
        private void wSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(Width >= 200)
            {
                this.wMove.Width = Width - 135;
            }
        }


        private void WindowSizeChange(object sender, RoutedEventArgs e)
        {
            sizeChenge();
        }

        /// <summary>
        /// Toggles a custom maximize instead of using WindowState.Maximized. It fills the working
        /// area of the screen under the cursor and saves the previous bounds in bTop..bHeight so
        /// the second call can restore them. CanMinimize blocks edge resizing while maximized.
        /// IsMax is persisted either way.
        /// </summary>
        private void sizeChenge()
        {
            if (!isMax)
            {
                SaveDateXML.IsMax = true;
                isMax = true;
                bTop = Top;
                bLeft = Left;
                bWidth = Width;
                bHeight = Height;
                var s = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));
                this.Top = s.WorkingArea.Top;
                this.Left = s.WorkingArea.Left;
                this.Width = s.WorkingArea.Width;
                this.Height = s.WorkingArea.Height;
                this.ResizeMode = System.Windows.ResizeMode.CanMinimize;
                wSzcg.Content = "⿻";
            }
            else
            {
                wSzcg.Content = "☐";
                SaveDateXML.IsMax = false;
                isMax = false;
                Top = bTop;
                Left = bLeft;
                Width = bWidth;
                Height = bHeight;
                this.ResizeMode = System.Windows.ResizeMode.CanResize;
            }
            SaveDataXML.saveXml(SaveDateXML);
        }
       
        
        /// <summary>
        /// Finds the clicked icon's index and launches IconsData at that same index, with its saved
        /// arguments. The working directory is set to the target's parent folder when that folder
        /// exists.
        /// </summary>
        private void ImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            for (int i = 0; i < images.Count; i++)
            {
                if (images[i].Item1 == sender)
                {
                    try
                    {
                        var pi = new System.Diagnostics.ProcessStartInfo();
                        pi.FileName = SaveDateXML.IconsData[i].Path;
                        if(Directory.Exists(Directory.GetParent(SaveDateXML.IconsData[i].Path).FullName))
                        {
                            pi.WorkingDirectory = Directory.GetParent(SaveDateXML.IconsData[i].Path).FullName;

                        }
                        pi.Arguments = SaveDateXML.IconsData[i].Argument;
                        Process.Start(pi);
                    }
                    catch
                    {
                        // Any exception from the first attempt, including one from resolving the
                        // parent folder, triggers a plain Process.Start retry. Only a second
                        // failure is shown to the user.
                        try
                        {
                            Process.Start(SaveDateXML.IconsData[i].Path, SaveDateXML.IconsData[i].Argument);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Topmost is turned off while the modal add dialog is open so the dialog is not covered,
        /// and restored afterwards. Re_depiction then lays out the icons again.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            bool TC = this.Topmost;
            this.Topmost = false;
            AddWindow addWindow = new AddWindow(this, SaveDateXML.ImageSize);
            addWindow.ShowDialog();
            Re_depiction();
            this.Topmost = TC;
        }

        /// <summary>
        /// Loads an icon picture and returns true on failure, which tells callers to drop the
        /// entry. It returns false on success. The sources are tried in order: saved picture path2
        /// in PicturesPath, then custom icon path, then the target link itself, then the built-in
        /// NO_Image. A failed path2 or path is cleared and the loop restarts, so it falls through
        /// to the next source.
        /// </summary>
        internal bool ImageUpdate(Image image, TextBlock label,string link, string AddName,string path,string path2)
        {
            while (true)
            {
                if (SaveDateXML.ImageSize <= 100)
                {
                    // Font scales with icon size up to a cap of 17. Example: ImageSize 55 gives
                    // (55-9)/90*17 ≈ 8.7, and 99 gives 17. Any size above 100 is fixed at 17.
                    label.FontSize = (SaveDateXML.ImageSize-9f) / 90 * 17;
                }
                else
                {
                    label.FontSize = 17;
                }
                label.Width = SaveDateXML.ImageSize;
                label.Height = 22;
                label.TextAlignment = TextAlignment.Center;
                image.Height = SaveDateXML.ImageSize;
                image.Width = SaveDateXML.ImageSize;

                label.Text = AddName;
                if (path2 == null || path2 == "" || !File.Exists(Path.Combine(PicturesPath, path2)))
                {
                    if (path == null || path == "" || !System.IO.File.Exists(path))
                    {
                        if (link == "" || link == null || !System.IO.File.Exists(link))
                        {
                            //画像が登録されていなかった場合standardの画像
                            System.Drawing.Bitmap b = ActShortcuter.Properties.Resources.NO_Image;
                            // Converts the System.Drawing bitmap to a WPF BitmapSource through an
                            // in-memory PNG. OnLoad copies the pixels at once, so the stream can
                            // be disposed when the using block ends.
                            using (MemoryStream ms = new MemoryStream())
                            {
                                b.Save(ms, ImageFormat.Png);
                                ms.Seek(0, SeekOrigin.Begin);
                                BitmapSource image1 = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                                image.Source = image1;
                            }
                        }
                        else
                        {
                            try
                            {
                                // An image file is shown as itself. Any other file shows its
                                // associated shell icon.
                                if(Check.CheckImageFile(link))
                                {
                                    try
                                    {
                                        image.Source = (new BitmapImage(new Uri(link)));
                                    }
                                    catch
                                    {
                                        // With the link as the last source, any load failure
                                        // returns true and the caller discards the entry.
                                        return true;
                                    }
                                }
                                else
                                {
                                    //画像ファイルじゃない場合実行していindを表示する
                                    System.Drawing.Bitmap b = System.Drawing.Icon.ExtractAssociatedIcon(link).ToBitmap();
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        b.Save(ms, ImageFormat.Png);
                                        ms.Seek(0, SeekOrigin.Begin);
                                        BitmapSource image1 = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                                        image.Source = image1;
                                    }
                                }
                            }
                            catch
                            {
                                //画像が登録されていない場合はこちらも同様
                                return true;
                            }
                        }
                    }
                    else
                    {
                        //画像が登録されている場合
                        try
                        {
                            if(Check.CheckImageFile(path))
                            {
                                image.Source = (new BitmapImage(new Uri(path)));
                            }
                            else
                            {
                                System.Drawing.Bitmap b = System.Drawing.Icon.ExtractAssociatedIcon(path).ToBitmap();
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    b.Save(ms, ImageFormat.Png);
                                    ms.Seek(0, SeekOrigin.Begin);
                                    BitmapSource image1 = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                                    image.Source = image1;
                                }
                            }
                        }
                        catch
                        {
                            //画像が見つからなかった場合はデフォルトに変更
                            path = "";
                            // With path cleared, the next pass skips to the link source.
                            continue;
                        }
                    }
                }
                else
                {
                    try
                    {
                        image.Source = new BitmapImage(new Uri(Path.Combine(PicturesPath, path2)));
                    }
                    catch
                    {
                        //画像が見つからなかった場合はデフォルトに変更
                        path2 = "";
                        // With path2 cleared, the next pass tries the custom icon path instead.
                        continue;
                    }
                }
                break;
            }
            return false;
        }



        /// <summary>
        /// Sets the background picture. An empty value clears it, "standard" uses the built-in
        /// logo, and anything else is a file name in PicturesPath. The file is decoded through
        /// System.Drawing and copied to a PNG stream. If loading fails, BackImage and BackImageLink
        /// are cleared and the loop reaches the empty case; the cleared values are not saved here.
        /// </summary>
        private void BackImageUpdate()
        {
            while (true)
            {
                if (SaveDateXML.BackImage == "" || SaveDateXML.BackImage == null)
                {
                    image.Source = null;
                    break;
                }
                if (SaveDateXML.BackImage == "standard")
                {
                    System.Drawing.Bitmap b = ActShortcuter.Properties.Resources.logo3;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        b.Save(ms, ImageFormat.Png);
                        ms.Seek(0, SeekOrigin.Begin);
                        BitmapSource image1 = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        image.Source = image1;
                    }
                    break;
                }
                try
                {
                    using var bitmap = new System.Drawing.Bitmap(System.IO.Path.Combine(this.PicturesPath, SaveDateXML.BackImage));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bitmap.Save(ms, ImageFormat.Png);
                        ms.Seek(0, SeekOrigin.Begin);
                        BitmapSource image1 = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        image.Source = image1;
                    }
                }
                catch
                {
                    SaveDateXML.BackImage = "";
                    SaveDateXML.BackImageLink = "";
                    continue;
                }
                break;
            }
            
        }
        /// <summary>
        /// SPanelにobjectを追加していきます
        /// </summary>
        internal void AddImage(string link, string AddName, string path,string path2,string argument)
        {
            // MinWidth leaves room for one icon column plus margin. If ImageUpdate fails, nothing
            // is added to IconsData or images, so the entry disappears from the list being
            // rebuilt.
            this.MinWidth = SaveDateXML.ImageSize+50;
            Image image = new Image();
            TextBlock label = new TextBlock();
            label.Text = AddName;
            if (SaveDateXML.ImageSize <= 100)
            {
                label.FontSize = (SaveDateXML.ImageSize - 9f) / 90 * 17;
            }
            else
            {
                label.FontSize = 17;
            }
            label.Width = SaveDateXML.ImageSize;
            label.Height = 22;
            label.TextAlignment = TextAlignment.Center;
            image.ContextMenu = this.ImageMenu;
            if(!ImageUpdate(image, label, link, AddName, path,path2))
            {
                // Appended just before images gets its entry, which keeps the two lists
                // index-aligned.
                SaveDateXML.IconsData.Add(new IconData { Name = AddName, Path = link ,IconPath = path,IconPathSave = path2,Argument = argument});
            }
            else
            {
                return;
            }
            
            image.Width = SaveDateXML.ImageSize;
            image.Height = SaveDateXML.ImageSize;
            image.MouseLeftButtonDown += ImageMouseLeftButtonDown;
            images.Add(new Tuple<Image, TextBlock, string>(image, label, link));
            // Starts a new row when the icon plus a 30 margin would pass the window width.
            // Example: width 300 and size 64 place icons at x 10, 104 and 198. The fourth needs
            // 292+64+30 = 386 > 300, so it wraps to x 10, y 104.
            if (this.Width < AWidth +image.Width + 30)
            {
                AWidth = 10;
                // The 30 units between rows hold the 22-unit caption under each icon.
                AHeight = AHeight + image.Height + 30;
            }
            this.CPanel.Children.Add(image);
            this.CPanel.Children.Add(label);
            Canvas.SetLeft(image, AWidth);
            Canvas.SetTop(image, AHeight);
            // The caption sits directly below its icon, aligned at the same left edge.
            Canvas.SetLeft(label, Canvas.GetLeft(image));
            Canvas.SetTop(label, Canvas.GetTop(image) + image.Height);
            AWidth = AWidth + image.Width + 30;
            // The canvas is the larger of the window height minus 57 and the last icon's bottom
            // plus 30. It fills the visible area and grows beyond it when icons run past it.
            double y = 0;
            if (this.images.Count > 0)
            {
                Image im = this.images[this.images.Count - 1].Item1;
                y = Canvas.GetTop(im) + im.Height + 30;
            }
            if (this.Height - 57 > y)
            {
                this.CPanel.Height = this.Height - 57;
            }
            else
            {
                this.CPanel.Height = y;
            }


        }

        /// <summary>
        /// y座標の再描画
        /// </summary>
        private void Re_depiction()
        {
            // Repositions every existing icon from the top-left and rebuilds the canvas children.
            // The wrap test reduces to Width < AWidth + image.Width, which is 30 looser than
            // AddImage's. Example: width 300, size 64, fourth icon at x 292: 300 < 356, so it
            // wraps.
            this.MinWidth = SaveDateXML.ImageSize + 50;
            this.CPanel.Width = this.Width;
            
            AHeight = 10;
            AWidth = 10;
            // Cleared before re-adding, because a WPF element can have only one parent and adding
            // a child that is already present fails.
            this.CPanel.Children.Clear();
            for (int i = 0; i < images.Count; i++)
            {
                var image = images[i].Item1;
                var label = images[i].Item2;
                if (this.Width + 30 < AWidth + image.Width + 30)
                {
                    AWidth = 10;
                    AHeight = AHeight + image.Height + 30;
                }
                this.CPanel.Children.Add(image);
                this.CPanel.Children.Add(label);
                Canvas.SetLeft(image, AWidth);
                Canvas.SetTop(image, AHeight);
                Canvas.SetLeft(label, Canvas.GetLeft(image));
                Canvas.SetTop(label, Canvas.GetTop(image) + image.Height);
                AWidth = AWidth + image.Width + 30;
            }
            double y = 0;
            if (this.images.Count > 0)
            {
                Image im = this.images[this.images.Count - 1].Item1;
                y = Canvas.GetTop(im) + im.Height + 30;
            }
            if (this.Height - 57 > y)
            {
                this.CPanel.Height = this.Height - 57;
            }
            else
            {
                this.CPanel.Height = y;
            }
        }


        #endregion




        /// <summary>
        /// Lays the icons out again on every resize. Once loading has finished and the window is
        /// not maximized, the bounds are copied into the settings, so the maximized size never
        /// overwrites the normal one.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Re_depiction();
            if (LoadEnd)
            {
                if (!isMax)
                {
                    SaveDateXML.Y = Top;
                    SaveDateXML.X = Left;
                    SaveDateXML.Width = Width;
                    SaveDateXML.Heigth = Height;
                }
            }
            SaveDataXML.saveXml(SaveDateXML);
        }

        /// <summary>
        /// The background dialog edits a copy. The shared settings are replaced only when the
        /// dialog reports save, so cancelling leaves everything untouched. The copy is installed
        /// before ReSetSpanel and the colour calls because they read MainWindow.SaveDateXML.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            var TC = this.Topmost;
            this.Topmost = false;
            SaveDataXML TSD = SaveDateXML.Copy();
            var SBW = new SetBackWindow(TSD, this.PicturesPath);
            SBW.ShowDialog();
            this.Topmost = TC;
            if(SBW.save)
            {
                lock (MainWindow.SaveDateXML)
                {
                    MainWindow.SaveDateXML = TSD;
                    Component1.SaveDataXML = TSD;
                    ReSetSpanel();
                    BackImageUpdate();
                    this.ChengeColor(SaveDateXML.BackType);
                    if (!SaveDateXML.button)
                    {
                        wCls.Content = "";
                        wMin.Content = "";
                        wSzcg.Content = "";
                    }
                    else
                    {
                        wCls.Content = "✕";
                        wMin.Content = "—";
                        wSzcg.Content = "□";
                    }
                    if (SaveDateXML.ControlVisible)
                    {
                        // Row height 28 shows the control row and 0 hides it.
                        Control.Height = new GridLength(28);
                    }
                    else
                    {
                        Control.Height = new GridLength(0);
                    }
                    SaveDataXML.saveXml(SaveDateXML);
                }
            }
            
        }


        /// <summary>
        /// Rebuilds all icons from the saved list, for example after an icon size change. IconsData
        /// is emptied first because AddImage appends each entry back. Entries whose picture fails
        /// to load are dropped and the result is saved.
        /// </summary>
        private void ReSetSpanel()
        {
            this.CPanel.Children.Clear();
            images = new List<Tuple<Image, TextBlock, string>>();
            var TmpIcons = MainWindow.SaveDateXML.IconsData;
            AWidth = 10;
            AHeight = 10;
            MainWindow.SaveDateXML.IconsData = new List<IconData>();
            
            for (int i = 0; i < TmpIcons.Count; i++)
            {
                IconData idata = TmpIcons[i];
                AddImage(idata.Path, idata.Name, idata.IconPath,idata.IconPathSave,idata.Argument);
            }
            SaveDataXML.saveXml(SaveDateXML);

        }

        /// <summary>
        /// Slider value becomes a whole percent and window opacity. Example: 75 gives Opacity 0.75.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (end)
            {
                int i = (int)slider.Value;
                label.Content = $"{i}%";
                this.Opacity = (double)i / 100;
                MainWindow.SaveDateXML.PTransparency = i;
                SaveDataXML.saveXml(SaveDateXML);
            }

        }
        /// <summary>
        /// Applies the saved letter colour to every icon caption.
        /// </summary>
        private void LetterColorChenge()
        {
            for(int i = 0; i < images.Count; i++)
            {
                images[i].Item2.Foreground = new SolidColorBrush(SaveDateXML.LetterColor);
            }
        }
        /// <summary>
        /// Type 0 paints a linear gradient and type 1 a radial one. Each uses Color1, Color2 and
        /// Color3 at offsets 0, 0.5 and 1 across the window. Any other type leaves Background
        /// unchanged. The letter colour is applied afterwards in every case.
        /// </summary>
        private void ChengeColor(int type)
        {
            if(type == 0)
            {
                System.Windows.Media.LinearGradientBrush B1 = new System.Windows.Media.LinearGradientBrush();
                B1.MappingMode = BrushMappingMode.RelativeToBoundingBox;
                B1.GradientStops.Add(new GradientStop(SaveDateXML.Color1, 0));
                B1.GradientStops.Add(new GradientStop(SaveDateXML.Color2, 0.5));
                B1.GradientStops.Add(new GradientStop(SaveDateXML.Color3, 1.0));
                this.Background = B1;
            }else if(type ==1)
            {
                System.Windows.Media.RadialGradientBrush B1 = new System.Windows.Media.RadialGradientBrush();
                B1.MappingMode = BrushMappingMode.RelativeToBoundingBox;
                B1.GradientStops.Add(new GradientStop(SaveDateXML.Color1, 0));
                B1.GradientStops.Add(new GradientStop(SaveDateXML.Color2, 0.5));
                B1.GradientStops.Add(new GradientStop(SaveDateXML.Color3, 1.0));
                this.Background = B1;
            }
            this.LetterColorChenge();
            this.Foreground = new SolidColorBrush(SaveDateXML.LetterColor);
            SolidColorBrush brush = new SolidColorBrush();
            brush.Color = SaveDateXML.LetterColor;
            this.label1.Foreground = brush;
            this.label.Foreground = brush;
            this.checkBox.Foreground = brush;
            this.checkBox_Copy.Foreground = brush;
            this.wCls.Foreground = brush;
            this.wMin.Foreground = brush;
            this.wSzcg.Foreground = brush;
            this.label2.Foreground = brush;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //イメージのロード部分
            System.Drawing.Bitmap b = ActShortcuter.Properties.Resources.logo3;
            // The built-in logo goes into image1 through the same in-memory PNG conversion used
            // for icons.
            using (MemoryStream ms = new MemoryStream())
            {
                b.Save(ms, ImageFormat.Png);
                ms.Seek(0, SeekOrigin.Begin);
                BitmapSource image1 = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                this.image1.Source = image1;
            }
            // Keeps Window_SizeChanged from saving bounds while they are being restored below.
            LoadEnd = false;
            //最初の位置と大きさの調整
            if (!SaveDateXML.X.HasValue && !SaveDateXML.Y.HasValue)
            {
                SaveDateXML.Y = Top;
                SaveDateXML.X = Left;
            }
            else
            {
                // When a saved position exists, it is applied; otherwise the current one is
                // stored.
                Top = SaveDateXML.Y.Value;
                Left = SaveDateXML.X.Value;
            }
            if (!SaveDateXML.Width.HasValue && !SaveDateXML.Heigth.HasValue)
            {
                SaveDateXML.Heigth = Height;
                SaveDateXML.Width = Width;
            }
            else
            {
                Height = SaveDateXML.Heigth.Value;
                Width = SaveDateXML.Width.Value;
            }
            if (!SaveDateXML.button)
            {
                wCls.Content = "";
                wMin.Content = "";
                wSzcg.Content = "";
            }
            else
            {
                wCls.Content = "✕";
                wMin.Content = "—";
                wSzcg.Content = "□";
            }
            // The constructor has finished, so this assignment runs slider_ValueChanged, which
            // applies and saves the opacity.
            slider.Value = SaveDateXML.PTransparency;
            if(SaveDateXML.IsMax)
            {
                // sizeChenge sees isMax false, so it maximizes and records the just-restored
                // bounds for un-maximizing.
                sizeChenge();
            }
            if (SaveDateXML.ControlVisible)
            {
                Control.Height = new GridLength(28);
            }
            else
            {
                Control.Height = new GridLength(0);
            }

            //コンテキストメニューの作り方
            ContextMenu TMP = new ContextMenu();
            // The edit and delete items are shared by every icon through ImageMenu.
            MenuItem TMPMENU = new MenuItem();
            TMPMENU.Header = "編集";
            // Setting IsChecked in code raises Checked/Unchecked, not Click, so checkBox_Click and
            // checkBox_Copy_Click do not run from these lines.
            checkBox.IsChecked = SaveDateXML.TopMost;
            checkBox_Copy.IsChecked = SaveDateXML.Move;
            ChengeColor(SaveDateXML.BackType);
            TMPMENU.Click += EditMe;
            TMP.Items.Add(TMPMENU);

            TMPMENU = new MenuItem();
            TMPMENU.Header = "消去";
            TMPMENU.Click += RemoveMe;
            TMP.Items.Add(TMPMENU);
            ImageMenu = TMP;

            // Applies the saved background before the icons are loaded.
            BackImageUpdate();
            //画像のロード
            var TmpIcons = MainWindow.SaveDateXML.IconsData;
            MainWindow.SaveDateXML.IconsData = new List<IconData>();
            for (int i = 0; i < TmpIcons.Count; i++)
            {
                IconData idata = TmpIcons[i];
                AddImage(idata.Path, idata.Name, idata.IconPath,idata.IconPathSave,idata.Argument);
            }
            // From here on, resizes are saved as the user's window bounds.
            LoadEnd = true;
        }

        /// <summary>
        /// The sender's parent is the shared context menu, and PlacementTarget is the icon that was
        /// right-clicked. The same index is removed from images and IconsData to keep them aligned,
        /// then the icons are laid out again and saved.
        /// </summary>
        private void RemoveMe(object sender,RoutedEventArgs e )
        {
            var Item = sender as MenuItem;
            var ConText = Item.Parent as ContextMenu;
            Image image = (Image)ConText.PlacementTarget;
            for(int i = 0; i <images.Count;i++)
            {
                if(images[i].Item1 == image)
                {
                    images.RemoveAt(i);
                    MainWindow.SaveDateXML.IconsData.RemoveAt(i);
                    Re_depiction();
                    SaveDataXML.saveXml(SaveDateXML);
                    break;
                }
            }
        }
        /// <summary>
        /// Opens the add dialog in edit mode for this index, then reloads the picture and caption
        /// from the possibly changed IconsData entry. If the reload fails, the entry is removed
        /// from both lists.
        /// </summary>
        private void EditMe(object sender, RoutedEventArgs e)
        {
            var Item = sender as MenuItem;
            var ConText = Item.Parent as ContextMenu;
            Image image = (Image)ConText.PlacementTarget;
            for (int i = 0; i < images.Count; i++)
            {
                if (images[i].Item1 == image)
                {
                    bool TC = this.Topmost;
                    this.Topmost = false;
                    AddWindow addWindow = new AddWindow(this, SaveDateXML.ImageSize,i);
                    addWindow.ShowDialog();
                    this.Topmost = TC;
                    var data = MainWindow.SaveDateXML.IconsData[i];
                    if (this.ImageUpdate(image, images[i].Item2, data.Path, data.Name, data.IconPath, data.IconPathSave))
                    {
                        images.RemoveAt(i);
                        MainWindow.SaveDateXML.IconsData.RemoveAt(i);
                        Re_depiction();
                        SaveDataXML.saveXml(SaveDateXML);
                        break;
                    }
                    else
                    {
                        Re_depiction();
                        SaveDataXML.saveXml(SaveDateXML);
                        break;
                    }


                    
                    
                }
            }

        }

        private void wMove_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void wMove_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The setting is stored every time, but Topmost is applied only after the constructor has
        /// finished.
        /// </summary>
        private void checkBox_Click(object sender, EventArgs e)
        {
            SaveDateXML.TopMost = (bool)checkBox.IsChecked;
            if ((checkBox.IsChecked == true || checkBox.IsChecked == false) && end)
            {
                Topmost = (bool)checkBox.IsChecked;
            }
            SaveDataXML.saveXml(SaveDateXML);
        }

        /// <summary>
        /// Locking the window disables the minimize and maximize buttons and all resizing.
        /// Unlocking restores CanMinimize when maximized and CanResize otherwise, matching
        /// sizeChenge.
        /// </summary>
        private void checkBox_Copy_Click(object sender, EventArgs e)
        {
            SaveDateXML.Move = (bool)checkBox_Copy.IsChecked;
            if (checkBox_Copy != null)
            {
                Fixed = (bool)checkBox_Copy.IsChecked;
                wMin.IsEnabled = !Fixed;
                wSzcg.IsEnabled = !Fixed;
                if (Fixed)
                {
                    ResizeMode = System.Windows.ResizeMode.NoResize;
                }
                else if (isMax)
                {
                    ResizeMode = System.Windows.ResizeMode.CanMinimize;
                }
                else
                {
                    ResizeMode = System.Windows.ResizeMode.CanResize;
                }
            }
            SaveDataXML.saveXml(SaveDateXML);
        }


        /// <summary>
        /// Compares each periodic entry with the current time to the minute. Year -1 marks a weekly
        /// entry: Day is cast to WeekEnum and its text is searched for today's DayOfWeek name. Any
        /// other year must match today's date exactly. An entry starts on every call that falls in
        /// its minute, so how often it starts depends on the timer raising this handler.
        /// </summary>
        private void TimerCheck(object sender, EventArgs e)
        {

            var PE = SaveDateXML.PeriodicExecutions;
            var now = DateTime.Now;
            for (int i = 0; i < PE.Count; i++)
            {
                if (PE[i].Year == -1)
                {
                    string weekname = ((WeekEnum)PE[i].Day).ToString();
                    string nowweek = now.DayOfWeek.ToString();
                    if (weekname.Contains(nowweek))
                    {
                        if (TimeCheck(now, PE[i].Hour, PE[i].Minutes))
                        {
                            try
                            {
                                Process.Start(PE[i].Link, PE[i].Argument);
                            }
                            catch
                            {

                            }
                            // Launch errors for weekly entries are ignored, and the loop moves to
                            // the next entry.
                            continue;
                        }
                    }
                }
                else if (PE[i].Year == now.Year && PE[i].Month == now.Month && PE[i].Day == now.Day)
                {
                    if (TimeCheck(now, PE[i].Hour, PE[i].Minutes))
                    {
                        try
                        {
                            // One-time entries run in the target's parent folder when it exists.
                            // Any exception falls back to a plain start, and a second failure is
                            // ignored.
                            if (System.IO.Directory.Exists(Directory.GetParent(PE[i].Link).FullName))
                            {
                                Process.Start(new ProcessStartInfo
                                {
                                    FileName = PE[i].Link,
                                    Arguments = PE[i].Argument,
                                    WorkingDirectory = System.IO.Directory.GetParent(PE[i].Link).FullName
                                });
                            }
                            else
                            {
                                Process.Start(PE[i].Link, PE[i].Argument);
                            }
                        }
                        catch
                        {
                            try
                            {
                                Process.Start(PE[i].Link, PE[i].Argument);
                            }
                            catch
                            {

                            }
                        }
                    }
                }

            }
        }
        private bool TimeCheck(DateTime dateTime, DateTime nowTime)
        {
            if (dateTime.Hour == nowTime.Hour && dateTime.Minute == nowTime.Minute)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only hour and minute are compared; seconds and the date are ignored.
        /// </summary>
        private bool TimeCheck(DateTime dateTime, int hour, int minute)
        {
            if (dateTime.Hour == hour && dateTime.Minute == minute)
            {
                return true;
            }
            return false;
        }

        private void wMove_PreviewMouseDown_1(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Saves the position when the mouse is released on the drag strip.
        /// </summary>
        private void wMove_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SaveDateXML.Y = Top;
            SaveDateXML.X = Left;
            SaveDataXML.saveXml(SaveDateXML);
        }

        /// <summary>
        /// Hands the final settings to Component1 when the window closes, if one was supplied.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (Component1 != null)
            {
                Component1.End(SaveDateXML);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }
    }
}
