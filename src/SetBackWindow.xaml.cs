/*
 * A WPF settings window that edits a shared SaveDataXML object in place. It covers the background
 * colors and gradient type, the background image, the icon size and letter color, the list of icon
 * entries and the list of periodic executions. Each handler writes into SaveDateXML as soon as its
 * control changes, so the edits already sit in that object when the window closes; button_Click_1
 * only sets the save flag. ChengeOK stops write-back while a selection handler fills the text
 * boxes. The add and add2 flags make the list handlers skip the reselect that a rename causes.
 * Chosen images are copied, under generated names, into the folder given as path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Input;
using System.Security.Policy;
using System.Text.RegularExpressions;
using ActShortcuter.Properties;

namespace ActShortcuter
{

    /// <summary>
    /// SetBackWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SetBackWindow : Window
    {
        /// <summary>
        /// Anchored at both ends, so the whole text must be an http or https address made only of
        /// the listed characters; a space anywhere makes TextChenge skip the favicon download.
        /// </summary>
        private Regex UrlRegex = new Regex(@"^s?https?://[-_.!~*'()a-zA-Z0-9;/?:@&=+$,%#]+$");
        /// <summary>
        /// slider_ValueChanged does nothing while this is false. Both constructors set it only
        /// after InitializeComponent, so slider changes raised while the XAML loads are ignored
        /// before image1 and textBlock are ready.
        /// </summary>
        private bool end;

        /// <summary>
        /// While false, textBox3_TextChanged, textBox4_TextChanged and radioButton1_Checked do not
        /// write to SaveDateXML. The two selection handlers clear it while they copy an entry into
        /// the controls.
        /// </summary>
        private bool ChengeOK = true;
        /// <summary>
        /// Only the second constructor sets this. Window_Closing calls EndSetting on it when it is
        /// not null.
        /// </summary>
        private Component1 Component1;
        /// <summary>
        /// Every handler reads from or writes to this object directly, and the window keeps no copy
        /// of it.
        /// </summary>
        private SaveDataXML SaveDateXML { get; set; }
        /// <summary>
        /// The current icon edge length in pixels, taken from the slider or loaded from ImageSize.
        /// </summary>
        private int size;
        /// <summary>
        /// Set by textBox4_TextChanged just before it reselects the renamed item, so that
        /// listBox1_SelectionChanged returns once without reloading the entry.
        /// </summary>
        private bool add2;
        /// <summary>
        /// Plays the same role as add2, but for listBox and textBox3_TextChanged.
        /// </summary>
        private bool add = false;
        /// <summary>
        /// Holds the file name that TextChenge last saved under filePath. Callers reset it to empty
        /// before they derive an icon again.
        /// </summary>
        private string sendPath2 = "";
        /// <summary>
        /// The folder that receives copied icons, downloaded favicons and the Back background
        /// copies. The stored names are relative to it.
        /// </summary>
        private string filePath = "";
        /// <summary>
        /// True only while checkBox7_Click clears textBox, so that textBox_TextChanged stores the
        /// empty link but does not try to copy a file.
        /// </summary>
        private bool tc;
        /// <summary>
        /// The minutes of the selected periodic entry. The wheel handler and
        /// textBox6_Copy_TextChanged keep it within 0–59.
        /// </summary>
        private int Minutes;
        /// <summary>
        /// The hour of the selected periodic entry. The wheel handler and textBox6_TextChanged keep
        /// it within 0–23.
        /// </summary>
        private int Hour;

        /// <summary>
        /// The move-up, move-down and delete buttons stay disabled until listBox_SelectionChanged
        /// finds a selection. This overload has no Component1, so closing notifies nothing.
        /// </summary>
        internal SetBackWindow(SaveDataXML saveDateXML, string path)
        {
            this.InitializeComponent();
            SaveDateXML = saveDateXML;
            this.filePath = path;
            this.end = true;
            this.button2.IsEnabled = false;
            this.button3.IsEnabled = false;
            this.button4.IsEnabled = false;
            this.radioButton1.IsChecked = true;
        }
        /// <summary>
        /// Works like the first constructor, but also keeps component1, so that closing the window
        /// calls its EndSetting.
        /// </summary>
        internal SetBackWindow(SaveDataXML saveDateXML, string path,Component1 component1)
        {
            this.InitializeComponent();
            Component1 = component1;
            SaveDateXML = saveDateXML;
            this.filePath = path;
            this.end = true;
            this.button2.IsEnabled = false;
            this.button3.IsEnabled = false;
            this.button4.IsEnabled = false;
            this.radioButton1.IsChecked = true;
        }



        /// <summary>
        /// Picks Color1 with the WinForms dialog and rebuilds a WPF Color from the A, R, G and B
        /// channels, because the dialog returns a System.Drawing.Color. It then repaints the
        /// preview with the current gradient type.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                CButton1.Background = new SolidColorBrush(c);
                SaveDateXML.Color1 = c;
                ChengeColor(this.comboBox.SelectedIndex);
            }

        }




        /// <summary>
        /// Index 0 gives a linear gradient of Color1, Color2 and Color3 at offsets 0, 0.5 and 1.
        /// Index 1 gives a radial gradient with the same stops, from the centre outwards. Any other
        /// index, including -1 when the combo has no selection, gives a solid Color1 fill.
        /// </summary>
        private void ChengeColor(int type)
        {
            if (type == 0)
            {
                LinearGradientBrush lb = new LinearGradientBrush();
                lb.MappingMode = BrushMappingMode.RelativeToBoundingBox;
                lb.GradientStops.Add(new GradientStop(SaveDateXML.Color1, 0.0));
                lb.GradientStops.Add(new GradientStop(SaveDateXML.Color2, 0.5));
                lb.GradientStops.Add(new GradientStop(SaveDateXML.Color3, 1.0));
                bord.Background = lb;
            }
            else if (type == 1)
            {
                RadialGradientBrush lb = new RadialGradientBrush();
                lb.MappingMode = BrushMappingMode.RelativeToBoundingBox;
                lb.GradientStops.Add(new GradientStop(SaveDateXML.Color1, 0.0));
                lb.GradientStops.Add(new GradientStop(SaveDateXML.Color2, 0.5));
                lb.GradientStops.Add(new GradientStop(SaveDateXML.Color3, 1.0));
                bord.Background = lb;
            }
            else
            {
                bord.Background = new SolidColorBrush(SaveDateXML.Color1);
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.end)
            {
                // The label shows the square size, for example "64×64".
                this.label1.Content = ((int)this.slider.Value).ToString() + "×" + ((int)this.slider.Value).ToString();
                size = (int)this.slider.Value;
                this.image1.Height = size;
                this.image1.Width = size;
                SaveDateXML.ImageSize = size;

                // The caption font scales with the icon up to 100 px: size 54 gives (54−9)/90×17 =
                // 8.5, and size 100 gives about 17.2. From 101 px on, it is fixed at 17.
                if (size <= 100)
                {
                    textBlock.FontSize = (float)(size - 9) / 90 * 17;
                }
                else
                {
                    textBlock.FontSize = 17;
                }
                // Keeps the caption directly under the icon and as wide as the icon, so the text
                // lines up with it at every size.
                Canvas.SetTop(textBlock, Canvas.GetTop(image1) + image1.Height);
                Canvas.SetLeft(textBlock, Canvas.GetLeft(image1));
                textBlock.Width = size;
            }
        }

        private void ImageBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Turns the shell icon of the file named in textBox into a WPF image through a PNG memory
        /// stream. OnLoad decodes the frame fully before the stream is disposed, so image1 does not
        /// depend on the stream afterwards.
        /// </summary>
        private void ChengeBackImage()
        {
            Bitmap img = System.Drawing.Icon.ExtractAssociatedIcon(this.textBox.Text).ToBitmap();
            using (var ms = new MemoryStream())
            {
                img.Save(ms, ImageFormat.Png);
                ms.Seek(0, SeekOrigin.Begin);
                var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                image1.Source = bitmapImage;
            }
        }

        /// <summary>
        /// Copies the stored settings into the controls. Setting comboBox.SelectedIndex and
        /// slider.Value can raise their change handlers, which repaint the preview and write the
        /// same values back.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CButton1.Background = new SolidColorBrush(SaveDateXML.Color1);
            CButton2.Background = new SolidColorBrush(SaveDateXML.Color2);
            CButton3.Background = new SolidColorBrush(SaveDateXML.Color3);
            CLButton1.Background = new SolidColorBrush(SaveDateXML.LetterColor);
            checkBox8.IsChecked = SaveDateXML.button;
            comboBox.SelectedIndex = SaveDateXML.BackType;
            checkBox9.IsChecked = SaveDateXML.ControlVisible;
            size = SaveDateXML.ImageSize;
            image1.Height = size;
            image1.Width = size;
            Canvas.SetTop(textBlock, Canvas.GetTop(image1) + image1.Height);
            Canvas.SetLeft(textBlock, Canvas.GetLeft(image1));
            textBlock.Width = size;
            slider.Value = size;

            // Setting IsChecked in code does not raise Click, so checkBox7_Click does not run
            // here. When BackImage holds a copied file name, neither branch runs and checkBox7
            // keeps its XAML state.
            if (SaveDateXML.BackImage == "standard")
            {
                checkBox7.IsChecked = true;
            }
            else if (SaveDateXML.BackImage == "" || SaveDateXML.BackImage == null)
            {

                checkBox7.IsChecked = false;
            }

            // This raises textBox_TextChanged with tc false, so an existing image link is copied
            // to a Back file again and shown in the preview.
            textBox.Text = SaveDateXML.BackImageLink;

            // Both editor grids stay disabled until an item is chosen in their list.
            Grid2.IsEnabled = false;
            Grid1.IsEnabled = false;

            textBox8.Text = "";
            textBox4.Text = "";
            textBox5.Text = "";
            textBox6.Text = "00";
            textBox6_Copy.Text = "00";
            week.IsEnabled = false;

            // The list rows are added in collection order. Every handler below relies on a row
            // index being the same as the index into IconsData or PeriodicExecutions.
            for (int i = 0; i < SaveDateXML.IconsData.Count; i++)
            {
                listBox.Items.Add(SaveDateXML.IconsData[i].Name);
            }
            for (int i = 0; i < SaveDateXML.PeriodicExecutions.Count; i++)
            {
                listBox1.Items.Add(SaveDateXML.PeriodicExecutions[i].Name);
            }
        }

        /// <summary>
        /// Loads the chosen icon entry into the editor with ChengeOK false, so the write-back half
        /// of textBox3_TextChanged does not save half-filled fields. Its icon-refresh half has no
        /// ChengeOK check, so filling textBox1 and textBox2 can still update image1.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A rename has just replaced the selected row. This skips the one selection change it
            // raises and clears the flag for the next one.
            if (add)
            {
                add = false;
                return;
            }
            if (this.listBox.SelectedIndex != -1)
            {
                button4.IsEnabled = true;
                Grid2.IsEnabled = true;
                ChengeOK = false;
                var index = this.listBox.SelectedIndex;
                this.textBox3.Text = SaveDateXML.IconsData[index].Name;
                this.textBox1.Text = SaveDateXML.IconsData[index].Path;
                this.textBox2.Text = SaveDateXML.IconsData[index].IconPath;
                this.textBox7.Text = SaveDateXML.IconsData[index].Argument;
                this.textBlock.Text = this.textBox3.Text;
                sendPath2 = "";
                // An entry with neither a target nor an icon path shows the NO_Image resource as a
                // placeholder.
                if (textBox2.Text == "" && textBox1.Text == "")
                {
                    Bitmap img = Properties.Resources.NO_Image;
                    using (var ms = new MemoryStream())
                    {
                        img.Save(ms, ImageFormat.Png);
                        ms.Seek(0, SeekOrigin.Begin);
                        var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        image1.Source = bitmapImage;
                    }
                }
                ChengeOK = true;
            }
            else
            {
                Grid2.IsEnabled = false;
                button2.IsEnabled = false;
                button3.IsEnabled = false;
                button4.IsEnabled = false;
                button5.IsEnabled = false;

                textBox1.Text = "";
                textBox2.Text = "";
                textBox3.Text = "";
                textBox7.Text = "";

                Bitmap img = Properties.Resources.NO_Image;
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, ImageFormat.Png);
                    ms.Seek(0, SeekOrigin.Begin);
                    var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    image1.Source = bitmapImage;
                }
            }

            // Up is enabled from index 1 on, and down is enabled before the last row. With 3 rows
            // and index 2 selected, up is on and down is off.
            if (listBox.SelectedIndex < 1)
            {
                button2.IsEnabled = false;
            }
            else
            {
                button2.IsEnabled = true;
            }
            if (listBox.SelectedIndex < listBox.Items.Count - 1)
            {
                button3.IsEnabled = true;
            }
            else
            {
                button3.IsEnabled = false;
            }
            // Add stays available after every selection change, so an entry can be inserted even
            // when nothing is selected.
            button5.IsEnabled = true;
        }

        private void button6_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Puts the chosen icon image into textBox2. Its TextChanged path then copies the image
        /// under filePath.
        /// </summary>
        private void button6_Copy_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ofd.Title = "ファイルを開く";
            ofd.Filter = "PNGファイル(*.png)|*.png|" +
                    "JPGファイル(*.jpg)|*.jpg|" +
                    "GIFファイル(*.gif)|*.gif|" +
                    "TIFFファイル(*.tiff)|*.tiff|" +
                    "EXIFファイル(*.exif)|*.exif|" +
                    "BMPファイル(*.bmp)|*.bmp";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.textBox2.Text = ofd.FileName;
            }
        }
        /// <summary>
        /// Any file can serve as the entry's target. Its TextChanged path then derives an icon from
        /// it when the entry has no icon path.
        /// </summary>
        private void button6_Copy1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ofd.Title = "ファイルを開く";
            ofd.Filter = "すべてのファイル(*.*)|*.*";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.textBox1.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Derives an icon for the selected entry from its target in textBox1, shows it in image1,
        /// and returns the saved file name under filePath. It returns "" when nothing was saved or
        /// when an explicit icon path is set.
        /// </summary>
        private string TextChenge()
        {
            string path = textBox1.Text;

            if (textBox2.Text != "")
            {
                return "";
            }

            // Picks the first free tempN.ico name before knowing whether anything will be written.
            // If temp0.ico and temp1.ico exist, it picks temp2.ico.
            string name = "";
            int num = 0;
            while (true)
            {
                name = "temp" + num.ToString() + ".ico";
                if (!File.Exists(Path.Combine(filePath, name)))
                {
                    break;
                }
                num++;
            }


            if (UrlRegex.IsMatch(path))
            {
                try
                {
                    using AddWindow.MyWebClient wc = new AddWindow.MyWebClient();
                    Uri uri = new Uri(path);
                    wc.DownloadFile(uri.GetLeftPart(System.UriPartial.Authority) + "/favicon.ico", Path.Combine(filePath, name));
                    this.image1.Source = new BitmapImage(new Uri(Path.Combine(filePath, name)));
                    sendPath2 = name;
                    return sendPath2;
                }
                catch
                {
                    Bitmap img = Properties.Resources.NO_Image;
                    using (var ms = new MemoryStream())
                    {
                        img.Save(ms, ImageFormat.Png);
                        ms.Seek(0, SeekOrigin.Begin);
                        var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        image1.Source = bitmapImage;
                    }
                }

            }

            // An image target with a full path is copied as the icon, overwriting the chosen temp
            // name. Files larger than 2097152 bytes (2 MiB) are not copied; their shell icon is
            // shown instead and "" is returned.
            if (Check.CheckImageFile(path) && Path.IsPathRooted(path))
            {
                FileInfo info = new FileInfo(path);
                if (info.Length > 2097152)
                {
                    Bitmap img = System.Drawing.Icon.ExtractAssociatedIcon(path).ToBitmap();
                    using (var ms = new MemoryStream())
                    {
                        img.Save(ms, ImageFormat.Png);
                        ms.Seek(0, SeekOrigin.Begin);
                        var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        image1.Source = bitmapImage;
                    }
                    return "";
                }

                File.Copy(path, Path.Combine(filePath, name), true);
                sendPath2 = name;
                this.image1.Source = new BitmapImage(new Uri(Path.Combine(filePath, name)));
                return sendPath2;
            }
            else if (File.Exists(path))
            {
                Bitmap img = System.Drawing.Icon.ExtractAssociatedIcon(path).ToBitmap();
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, ImageFormat.Png);
                    ms.Seek(0, SeekOrigin.Begin);
                    var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    image1.Source = bitmapImage;
                }
                return "";
            }
            else
            {
                // The target does not exist, so the placeholder is shown.
                Bitmap img = Properties.Resources.NO_Image;
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, ImageFormat.Png);
                    ms.Seek(0, SeekOrigin.Begin);
                    var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    image1.Source = bitmapImage;
                }
                return "";
            }

        }

        /// <summary>
        /// Shared by the entry text boxes: the sender checks below show that textBox1 and textBox2
        /// come here too. The first block copies all four boxes into the entry, whichever box
        /// fired. The second block refreshes the icon when the target or the icon path changed.
        /// </summary>
        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.listBox.SelectedIndex != -1 && ChengeOK)
            {
                int index = this.listBox.SelectedIndex;
                // Replacing the row text below raises a selection change. add makes
                // listBox_SelectionChanged skip it, so the editor is not reloaded in the middle of
                // an edit.
                add = true;
                SaveDateXML.IconsData[index].Name = this.textBox3.Text;
                SaveDateXML.IconsData[index].Path = this.textBox1.Text;
                SaveDateXML.IconsData[index].IconPath = this.textBox2.Text;
                SaveDateXML.IconsData[index].Argument = this.textBox7.Text;
                this.listBox.Items[index] = this.textBox3.Text;
                this.listBox.SelectedIndex = index;

                textBlock.Text = this.textBox3.Text;
            }
            if (this.listBox.SelectedIndex != -1)
            {
                // A change of target re-derives the icon of an entry with no icon path of its own.
                // TextChenge returns the name of the saved copy, or "" when nothing was copied.
                if (sender == textBox1)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPath))
                            SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPathSave = TextChenge();
                    }
                    catch (Exception ex)
                    {
                        // The error is shown in a message box, and whatever was already written to
                        // the entry stays.
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Error");
                    }


                }
                else if (sender == textBox2)
                {
                    try
                    {
                        if (File.Exists(this.textBox2.Text))
                        {
                            // Check.CheckFile supplies the name under filePath that the icon image
                            // is copied to.
                            string name = Check.CheckFile(SaveDateXML, filePath);
                            if (Check.CheckImageFile(this.textBox2.Text))
                            {
                                File.Copy(this.textBox2.Text, Path.Combine(filePath, name), true);
                                SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPathSave = name;
                                this.image1.Source = new BitmapImage(new Uri(Path.Combine(filePath, name)));
                                SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPath = this.textBox2.Text;
                            }
                            else
                            {
                                // A file that is not an image is kept as the icon path. Because
                                // textBox2 is not empty here, TextChenge returns "" at once, so
                                // IconPathSave becomes empty.
                                SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPath = this.textBox2.Text;
                                sendPath2 = "";
                                SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPathSave = TextChenge();
                            }
                        }
                        else if (this.textBox2.Text == "")
                        {
                            // Clearing the icon path falls back to an icon derived from the
                            // target.
                            sendPath2 = "";
                            SaveDateXML.IconsData[this.listBox.SelectedIndex].IconPathSave = TextChenge();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Error");
                    }
                }
            }
        }

        /// <summary>
        /// Puts the chosen picture into textBox, which copies it as the background image.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ofd.Title = "ファイルを開く";
            ofd.Filter = "PNGファイル(*.png)|*.png|" +
                    "JPGファイル(*.jpg)|*.jpg|" +
                    "GIFファイル(*.gif)|*.gif|" +
                    "TIFFファイル(*.tiff)|*.tiff|" +
                    "EXIFファイル(*.exif)|*.exif|" +
                    "BMPファイル(*.bmp)|*.bmp";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.textBox.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// BackImageLink always follows the text, even while tc is set. Only a valid image file is
        /// copied into filePath and becomes BackImage; any other text sets BackImage to "".
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SaveDateXML.BackImageLink = textBox.Text;
            if (tc)
            {
                return;
            }
            try
            {
                if (File.Exists(this.textBox.Text) && Check.CheckImageFile(this.textBox.Text))
                {
                    int i = 0;
                    string name = "Back" + i.ToString();
                    // Reuses Back0 by deleting it when possible. If the delete fails, the name is
                    // rebuilt before i grows, so the second pass checks Back0 again and only the
                    // third pass moves on to Back1.
                    while (true)
                    {
                        if (!File.Exists(Path.Combine(filePath, name)))
                        {
                            break;
                        }
                        try
                        {
                            File.Delete(Path.Combine(filePath, name));
                            break;
                        }
                        catch
                        {

                        }
                        name = "Back" + i.ToString();
                        i++;
                    }
                    File.Copy(this.textBox.Text, Path.Combine(filePath, name), true);
                    SaveDateXML.BackImage = name;
                    using Bitmap img = new Bitmap(Path.Combine(filePath, name));
                    using (var ms = new MemoryStream())
                    {
                        img.Save(ms, ImageFormat.Png);
                        ms.Seek(0, SeekOrigin.Begin);
                        var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        image.Source = bitmapImage;
                    }
                }
                else
                {
                    SaveDateXML.BackImage = "";
                }
            }
            catch
            {
                // Clearing the text runs this handler again and sets BackImage to "". Setting
                // IsChecked does not raise Click, so the standard logo is not loaded here.
                this.textBox.Text = "";
                this.checkBox7.IsChecked = true;
            }
        }

        /// <summary>
        /// Moves the selected icon entry up by one. The index must be at least 1, which button2's
        /// enabling rule in listBox_SelectionChanged ensures.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {

            if (this.listBox.SelectedIndex != -1)
            {
                var res = SaveDateXML.IconsData[this.listBox.SelectedIndex];
                // Removing from IconsData leaves the list selection alone, so SelectedIndex − 1 on
                // the next line still means the slot above: index 2 is removed and reinserted at
                // 1.
                SaveDateXML.IconsData.RemoveAt(this.listBox.SelectedIndex);
                SaveDateXML.IconsData.Insert(this.listBox.SelectedIndex - 1, res);
                // The index is saved before the row is removed, because removing the selected row
                // clears the selection.
                int selectnum = this.listBox.SelectedIndex;
                var s = this.listBox.Items[this.listBox.SelectedIndex];
                this.listBox.Items.RemoveAt(this.listBox.SelectedIndex);
                this.listBox.Items.Insert(selectnum - 1, s);
                this.listBox.SelectedIndex = selectnum - 1;
            }
        }

        /// <summary>
        /// Moves the selected icon entry down by one. Down is enabled only before the last row, so
        /// the insert index stays within the list.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox.SelectedIndex != -1)
            {
                var res = SaveDateXML.IconsData[this.listBox.SelectedIndex];
                SaveDateXML.IconsData.RemoveAt(this.listBox.SelectedIndex);
                SaveDateXML.IconsData.Insert(this.listBox.SelectedIndex + 1, res);
                int selectnum = this.listBox.SelectedIndex;
                var s = this.listBox.Items[this.listBox.SelectedIndex];
                this.listBox.Items.RemoveAt(this.listBox.SelectedIndex);
                this.listBox.Items.Insert(selectnum + 1, s);
                this.listBox.SelectedIndex = selectnum + 1;
            }
        }

        /// <summary>
        /// Deletes the selected entry from the data and the list together, then selects the first
        /// row.
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox.SelectedIndex != -1)
            {
                SaveDateXML.IconsData.RemoveAt(this.listBox.SelectedIndex);
                this.listBox.Items.RemoveAt(this.listBox.SelectedIndex);

                this.listBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Inserts a new IconData right after the selection, or at the top when nothing is
        /// selected. Selecting it loads it through listBox_SelectionChanged.
        /// </summary>
        private void button5_Click(object sender, RoutedEventArgs e)
        {
            int index = this.listBox.SelectedIndex + 1;

            SaveDateXML.IconsData.Insert(index, new IconData());
            this.listBox.Items.Insert(index, "");
            this.listBox.SelectedIndex = index;
            // With ChengeOK true again, clearing the boxes can run textBox3_TextChanged, which
            // writes these empty values into the new entry.
            this.textBox1.Text = "";
            this.textBox2.Text = "";
            this.textBox3.Text = "";
            this.textBox7.Text = "";
        }

        /// <summary>
        /// Each wheel event moves the minutes by exactly one, whatever the size of Delta. From 59
        /// upward the value goes to −1 and then 0, and from 0 downward it goes to 60 and then 59.
        /// </summary>
        private void textBox6_Copy_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var delta = Math.Sign(e.Delta);
            if (Minutes + delta >= 60)
            {
                Minutes = -1;
            }
            else if (Minutes + delta < 0)
            {
                Minutes = 60;
            }
            Minutes += delta;
            // Rewriting both boxes raises their TextChanged handlers. They parse back the same
            // values and store them again.
            textBox6.Text = Hour.ToString("00");
            textBox6_Copy.Text = Minutes.ToString("00");
            SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Minutes = Minutes;
        }

        /// <summary>
        /// Steps the hour by one per wheel event. From 0 downward it goes to 24 and then 23.
        /// </summary>
        private void textBox6_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var delta = Math.Sign(e.Delta);
            if (Hour + delta > 23)
            {
                // Going up from 23 wraps to 0 (-1, then +1).
                Hour = -1;
            }
            else if (Hour + delta < 0)
            {
                Hour = 24;
            }
            Hour += delta;
            textBox6.Text = Hour.ToString("00");
            textBox6_Copy.Text = Minutes.ToString("00");
            SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Hour = Hour;
        }

        /// <summary>
        /// An empty box is left alone so that the user can retype. Text that is not a number is
        /// replaced with the current Hour, and a number outside 0–23 shows a message and is
        /// reverted. The revert raises this handler again with a valid value.
        /// </summary>
        private void textBox6_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (listBox1.SelectedIndex == -1)
            {
                return;
            }
            if (textBox6.Text != "")
            {
                int value;
                if (int.TryParse(textBox6.Text, out value))
                {
                    if (value < 0 || value > 23)
                    {
                        System.Windows.MessageBox.Show("無効な数値です");
                        textBox6.Text = Hour.ToString("00");
                    }
                    else
                    {
                        Hour = value;
                    }
                }
                else
                {
                    textBox6.Text = Hour.ToString("00");
                }
                // Hour is stored even after a rejected input, where it still holds the previous
                // valid value.
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Hour = Hour;
            }
        }

        /// <summary>
        /// Works like textBox6_TextChanged for minutes, with a valid range of 0–59.
        /// </summary>
        private void textBox6_Copy_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (listBox1.SelectedIndex == -1)
            {
                return;
            }
            if (textBox6_Copy.Text != "")
            {
                int value;
                if (int.TryParse(textBox6_Copy.Text, out value))
                {
                    if (value < 0 || value > 59)
                    {
                        System.Windows.MessageBox.Show("無効な数値です");
                        textBox6_Copy.Text = Minutes.ToString("00");
                    }
                    else
                    {
                    Minutes = value;
                    }
                }
                else
                {
                    textBox6_Copy.Text = Minutes.ToString("00");
                }
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Minutes = Minutes;
            }
        }

        /// <summary>
        /// Reads radioButton rather than radioButton1, so the result is the same whichever radio
        /// raised it. A checked radioButton means weekday mode, and anything else means calendar
        /// mode.
        /// </summary>
        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            calender.IsEnabled = !(bool)radioButton.IsChecked;
            week.IsEnabled = (bool)radioButton.IsChecked;

            // ChengeOK is false while listBox1_SelectionChanged shows an entry; the entry keeps
            // its own date or weekdays then.
            if (listBox1.SelectedIndex == -1 || !ChengeOK)
            {
                return;
            }
            if ((bool)radioButton.IsChecked)
            {
                // In weekday mode, Year and Month are −1 and Day holds the weekday sum, which
                // starts at 0 with no days ticked.
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Year = -1;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Month = -1;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Day = 0;
            }
            else
            {
                // Switching to date mode stamps today on the entry and selects today in the
                // calendar. That selection can also reach calender_SelectedDatesChanged.
                var now = DateTime.Now;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Year = now.Year;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Month = now.Month;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Day = now.Day;
                calender.SelectedDate = now;
            }
        }

        /// <summary>
        /// Applies only in weekday mode. It adds the WeekEnum value of each ticked box into one Day
        /// value. listBox1_SelectionChanged decodes that value again by taking the largest days off
        /// first.
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)radioButton.IsChecked)
            {
                calender.DisplayDate = DateTime.Now;
                if (listBox1.SelectedIndex == -1)
                {
                    return;
                }
                int day = 0;

                if ((bool)checkBox.IsChecked)
                {
                    day += (int)WeekEnum.Sunday;
                }
                if ((bool)checkBox1.IsChecked)
                {
                    day += (int)WeekEnum.Monday;
                }
                if ((bool)checkBox2.IsChecked)
                {
                    day += (int)WeekEnum.Tuesday;
                }
                if ((bool)checkBox3.IsChecked)
                {
                    day += (int)WeekEnum.Wednesday;
                }
                if ((bool)checkBox4.IsChecked)
                {
                    day += (int)WeekEnum.Thursday;
                }
                if ((bool)checkBox5.IsChecked)
                {
                    day += (int)WeekEnum.Friday;
                }
                if ((bool)checkBox6.IsChecked)
                {
                    day += (int)WeekEnum.Saturday;
                }

                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Year = -1;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Month = -1;
                SaveDateXML.PeriodicExecutions[listBox1.SelectedIndex].Day = day;
            }
        }

        /// <summary>
        /// Clearing the selection first lets listBox1_SelectionChanged reset the editor. Selecting
        /// the new last row then loads the new entry. Its mode depends on PeriodicExecution's
        /// defaults: Year −1 shows weekdays, and Year 0 shows today in the calendar.
        /// </summary>
        private void button7_Click(object sender, RoutedEventArgs e)
        {
            listBox1.SelectedIndex = -1;
            PeriodicExecution p = new PeriodicExecution();
            SaveDateXML.PeriodicExecutions.Add(p);
            listBox1.Items.Add("");
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            calender.DisplayDate = DateTime.Now;

        }

        /// <summary>
        /// Removes the selected periodic entry and selects the first remaining one. When the list
        /// becomes empty, the selection stays at −1.
        /// </summary>
        private void button8_Click(object sender, RoutedEventArgs e)
        {
            if (listBox1.SelectedIndex > -1)
            {
                SaveDateXML.PeriodicExecutions.RemoveAt(listBox1.SelectedIndex);
                listBox1.Items.RemoveAt(listBox1.SelectedIndex);
                if (listBox1.Items.Count > 0)
                {
                    listBox1.SelectedIndex = 0;
                }
            }
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A rename has just reselected the row, so this skips reloading it once.
            if (add2)
            {
                add2 = false;
                return;
            }

            // Hour and Minutes are cleared here, and set to the selected entry's time below.
            Hour = 0;
            Minutes = 0;
            int index = listBox1.SelectedIndex;
            // With nothing selected, the editor is cleared and disabled. Setting the time boxes to
            // "00" does not store anything, because their handlers return while the selection is
            // −1.
            if (listBox1.SelectedIndex == -1)
            {
                calender.SelectedDate = DateTime.Now;
                Grid1.IsEnabled = false;
                textBox4.Text = "";
                textBox5.Text = "";
                textBox6.Text = "00";
                textBox6_Copy.Text = "00";
                return;
            }
            Grid1.IsEnabled = true;
            ChengeOK = false;
            var p = SaveDateXML.PeriodicExecutions[index];
            Hour = p.Hour;
            Minutes = p.Minutes;
            textBox6.Text = p.Hour.ToString("00");
            textBox6_Copy.Text = p.Minutes.ToString("00");
            checkBox.IsChecked = false;
            checkBox1.IsChecked = false;
            checkBox2.IsChecked = false;
            checkBox3.IsChecked = false;
            checkBox4.IsChecked = false;
            checkBox5.IsChecked = false;
            checkBox6.IsChecked = false;
            // Any Year other than −1 means a calendar date. Year 0 shows today instead. Selecting
            // that date can reach calender_SelectedDatesChanged, which has no ChengeOK check and
            // can write the shown date back.
            if (p.Year != -1)
            {
                calender.IsEnabled = true;
                week.IsEnabled = false;
                radioButton1.IsChecked = true;
                DateTime dt;
                if (p.Year == 0)
                {
                    dt = DateTime.Now;
                }
                else
                {
                    dt = new DateTime(p.Year, p.Month, p.Day);
                }
                calender.SelectedDate = dt;
                textBox5.Text = p.Link;
                textBox4.Text = p.Name;
                textBox8.Text = p.Argument;
            }
            else
            {
                calender.DisplayDate = DateTime.Now;
                int day = p.Day;
                // Decodes the weekday sum by taking off the largest WeekEnum values first. This
                // gives back the ticked boxes only if each value is larger than the sum of all the
                // smaller ones.
                if (day >= (int)WeekEnum.Saturday)
                {
                    day -= (int)WeekEnum.Saturday;
                    checkBox6.IsChecked = true;
                }
                if (day >= (int)WeekEnum.Friday)
                {
                    day -= (int)WeekEnum.Friday;
                    checkBox5.IsChecked = true;
                }
                if (day >= (int)WeekEnum.Thursday)
                {
                    day -= (int)WeekEnum.Thursday;
                    checkBox4.IsChecked = true;
                }
                if (day >= (int)WeekEnum.Wednesday)
                {
                    day -= (int)WeekEnum.Wednesday;
                    checkBox3.IsChecked = true;
                }
                if (day >= (int)WeekEnum.Tuesday)
                {
                    day -= (int)WeekEnum.Tuesday;
                    checkBox2.IsChecked = true;
                }
                if (day >= (int)WeekEnum.Monday)
                {
                    day -= (int)WeekEnum.Monday;
                    checkBox1.IsChecked = true;
                }
                if (day >= (int)WeekEnum.Sunday)
                {
                    day -= (int)WeekEnum.Sunday;
                    checkBox.IsChecked = true;
                }
                calender.IsEnabled = false;
                week.IsEnabled = true;
                radioButton.IsChecked = true;
                textBox5.Text = p.Link;
                textBox4.Text = p.Name;
                textBox8.Text = p.Argument;
            }
            ChengeOK = true;
        }
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Copies Name, Link and Argument together, whichever of the three boxes fired, then
        /// renames the row. add2 stops the reselect from reloading the entry.
        /// </summary>
        private void textBox4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (listBox1.SelectedIndex != -1 && ChengeOK)
            {
                add2 = true;
                int index = listBox1.SelectedIndex;
                listBox1.Items[listBox1.SelectedIndex] = textBox4.Text;

                var P = SaveDateXML.PeriodicExecutions[index];
                P.Name = textBox4.Text;
                P.Link = textBox5.Text;
                P.Argument = textBox8.Text;

                listBox1.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Puts the chosen file into textBox5 as the target of the periodic entry.
        /// </summary>
        private void button6_Click_1(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ofd.Title = "ファイルを開く";
            ofd.Filter = "すべてのファイル(*.*)|*.*";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.textBox5.Text = ofd.FileName;
            }
        }

        private void calender_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void calender_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {

        }

        private void calender_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Stores the picked date only while the calendar radio, radioButton1, is checked. In
        /// weekday mode, Year, Month and Day are left as the weekday encoding.
        /// </summary>
        private void calender_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox1.SelectedIndex != -1)
            {
                if ((bool)radioButton1.IsChecked)
                {

                    int index = listBox1.SelectedIndex;
                    var P = SaveDateXML.PeriodicExecutions[index];
                    P.Day = calender.SelectedDate.Value.Day;
                    P.Year = calender.SelectedDate.Value.Year;
                    P.Month = calender.SelectedDate.Value.Month;
                }
            }
        }

        private void textBox8_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Works like button_Click, but for Color2.
        /// </summary>
        private void CButton2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                CButton2.Background = new SolidColorBrush(c);
                SaveDateXML.Color2 = c;
                ChengeColor(this.comboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Works like button_Click, but for Color3.
        /// </summary>
        private void CButton3_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                CButton3.Background = new SolidColorBrush(c);
                SaveDateXML.Color3 = c;
                ChengeColor(this.comboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Repaints the preview and stores the index as BackType. Index 0 is linear, 1 is radial,
        /// and any other value is a solid fill.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChengeColor(this.comboBox.SelectedIndex);
            SaveDateXML.BackType = this.comboBox.SelectedIndex;
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void checkBox7_Checked_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sets tc around the changes so that clearing textBox does not start a copy. Checked uses
        /// the built-in logo3 image and stores the marker "standard". Unchecked clears the preview
        /// and BackImage until textBox receives a valid image.
        /// </summary>
        private void checkBox7_Click(object sender, EventArgs e)
        {
            tc = true;
            if ((bool)checkBox7.IsChecked)
            {
                Bitmap img = Properties.Resources.logo3;
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, ImageFormat.Png);
                    ms.Seek(0, SeekOrigin.Begin);
                    var bitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    image.Source = bitmapImage;
                }
                textBox.IsEnabled = false;
                textBox.Text = "";
                button1.IsEnabled = false;
                SaveDateXML.BackImage = "standard";
            }
            else
            {
                textBox.IsEnabled = true;
                textBox.Text = "";
                button1.IsEnabled = true;
                image.Source = null;
                SaveDateXML.BackImage = "";
            }
            tc = false;
        }

        private void checkBox8_Click(object sender, EventArgs e)
        {
            // Stores the checkbox state directly in SaveDateXML.button.
            SaveDateXML.button = (bool)checkBox8.IsChecked;
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Stores LetterColor. The ChengeColor call repaints only the background preview.
        /// </summary>
        private void CLButton1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Media.Color c = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                CLButton1.Background = new SolidColorBrush(c);
                SaveDateXML.LetterColor = c;
                ChengeColor(this.comboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// True only when the window closes through button_Click_1. Any other way of closing leaves
        /// it false for the caller to read.
        /// </summary>
        internal bool save = false;
        private void button_Click_1(object sender, RoutedEventArgs e)
        {
            save = true;
            Close();
        }

        /// <summary>
        /// Runs on every close, whether or not save is set, and notifies Component1 when the window
        /// has one.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.Component1 != null)
            {
                Component1.EndSetting();
            }
        }

        private void checkBox9_Click(object sender, EventArgs e)
        {
            // Stores the checkbox state directly as ControlVisible.
            SaveDateXML.ControlVisible = (bool)checkBox9.IsChecked;
        }
    }
}
