/*
 * Holds the settings that are saved as XML: shortcut icons, periodic-run entries, colors,
 * background, window position and size, and display flags. OpenXml reads them from SaveData.xml
 * under the user's local application data folder, and saveXml writes them back. Both use
 * XmlSerializer with fixed element names, so renaming one stops existing files from filling that
 * field, which then keeps its default. Copy gives an instance whose lists can be changed freely
 * before it is saved or thrown away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization; // Xml :名前空間：必ず追加しておくこと
using System.Windows.Media;
using System.Windows;

namespace ActShortcuter
{
    /// <summary>
    /// The root element is SaveDate, not the class name, and Deserialize only accepts files whose
    /// root carries that name.
    /// </summary>
    [XmlInclude(typeof(PeriodicExecution))]
    [XmlInclude(typeof(IconData))]
    [XmlRoot("SaveDate")]
    public class SaveDataXML
    {
        [XmlElement(ElementName = "IconsData")]
        public List<IconData> IconsData = new List<IconData>();
        [XmlElement(ElementName = "BackImage")]
        public string BackImage = "standard";
        /// <summary>
        /// Color1 defaults to opaque white, Color2 to a dark gray (25, 25, 25), Color3 to white and
        /// LetterColor to opaque black. FromArgb takes alpha first.
        /// </summary>
        [XmlElement(ElementName = "Color1")]
        public System.Windows.Media.Color Color1 = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
        [XmlElement(ElementName = "Color2")]
        public Color Color2 = System.Windows.Media.Color.FromArgb(255, 25, 25, 25);
        [XmlElement(ElementName = "Color3")]
        public Color Color3 = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
        [XmlElement(ElementName = "LetterColor")]
        public Color LetterColor = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
        [XmlElement(ElementName = "PeriodicExecutions")]
        public List<PeriodicExecution> PeriodicExecutions = new List<PeriodicExecution>();
        [XmlElement(ElementName = "ImageSize")]
        public int ImageSize = 100;
        [XmlElement(ElementName = "BackType")]
        public int BackType;
        [XmlElement(ElementName = "BackImageLink")]
        public string BackImageLink = "";
        [XmlElement(ElementName = "button")]
        public bool button = true;

        [XmlElement(ElementName = "TopMost")]
        public bool TopMost;
        [XmlElement(ElementName = "Move")]
        public bool Move;
        [XmlElement(ElementName = "Open")]
        public bool Open = true;

        /// <summary>
        ///透過 
        /// </summary>
        [XmlElement(ElementName = "PTransparency")]
        public int PTransparency = 100;//透過
        [XmlElement(ElementName = "Control")]
        public bool ControlVisible = true;
        /// <summary>
        /// These four stay null until they are assigned, so a new settings object carries no window
        /// position or size. Note that the height element is spelled Heigth.
        /// </summary>
        [XmlElement(ElementName = "X")]
        public double? X;
        [XmlElement(ElementName = "Y")]
        public double? Y;
        [XmlElement(ElementName = "Width")]
        public double? Width;
        [XmlElement(ElementName = "Heigth")]
        public double? Heigth;
        [XmlElement(ElementName = "IsMax")]
        public bool IsMax;

        /// <summary>
        /// MemberwiseClone already copies value fields and string references. The lists and their
        /// IconData and PeriodicExecution entries get new instances, so adding, removing or
        /// editing entries in the copy leaves the source alone.
        /// </summary>
        internal SaveDataXML Copy()
        {
            SaveDataXML NewXML = (SaveDataXML)this.MemberwiseClone();

            NewXML.IconsData = new List<IconData>();
            NewXML.PeriodicExecutions = new List<PeriodicExecution>();

            for (int i = 0; i < this.IconsData.Count; i++)
            {
                NewXML.IconsData.Add(this.IconsData[i].Copy());
            }
            for (int i = 0; i < this.PeriodicExecutions.Count; i++)
            {
                NewXML.PeriodicExecutions.Add(this.PeriodicExecutions[i].Copy());
            }

            return NewXML;
        }


        public static SaveDataXML OpenXml()
        {
            // FileMode.Open throws if the file or folder is missing, and Deserialize throws on
            // malformed XML. Neither is caught here, so the caller has to handle a first run or a
            // damaged file.
            using (var fs = new FileStream(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter", "SaveData.xml"), FileMode.Open))
            {
                var serializer = new XmlSerializer(typeof(SaveDataXML));
                return (SaveDataXML)serializer.Deserialize(fs);
            }
        }
        public static void saveXml(SaveDataXML xML)
        {
            string result;
            // A plain StringWriter reports UTF-16, and the serializer would then write
            // encoding="utf-16" into the declaration. This subclass makes the declaration say
            // utf-8, which matches the bytes written below.
            using (var sw = new StringWriterUtf8())
            {
                var serializer = new XmlSerializer(typeof(SaveDataXML));
                serializer.Serialize(sw, xML);
                result = sw.ToString();
            }

            // The whole file is overwritten. The folder is not created here, so if it is absent
            // this line throws DirectoryNotFoundException.
            File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melvabex", "ActShortcutter", "SaveData.xml"), result, Encoding.UTF8);

        }
    }




    /// <summary>
    /// 定期実行のクラス
    /// </summary>
    public class PeriodicExecution
    {
        [XmlElement(ElementName = "Name")]
        public string Name = "";
        [XmlElement(ElementName = "Link")]
        public string Link = "";
        [XmlElement(ElementName = "Argument")]
        public string Argument = "";
        [XmlElement(ElementName = "Year")]
        public int Year;
        [XmlElement(ElementName = "Minutes")]
        public int Minutes;
        [XmlElement(ElementName = "Day")]
        public int Day;
        [XmlElement(ElementName = "hour")]
        public int Hour;
        [XmlElement(ElementName = "Month")]
        public int Month;

        /// <summary>
        /// クローンを提供
        /// </summary>
        /// <returns></returns>
        public PeriodicExecution Copy()
        {
            // Every field is an int or an immutable string, so a memberwise copy is already
            // independent of the source.
            return (PeriodicExecution)this.MemberwiseClone();
        }

    }

    /// <summary>
    /// セーブデータのクラス群
    /// </summary>
    public class IconData
    {
        /// <summary>
        /// クローンを提供
        /// </summary>
        /// <returns></returns>
        public IconData Copy()
        {
            // All five fields are strings, so this shallow copy can be edited without affecting
            // the original.
            return (IconData)this.MemberwiseClone();
        }

        [XmlElement(ElementName = "Path")]
        public string Path = "";
        [XmlElement(ElementName = "Name")]
        public string Name = "";
        [XmlElement(ElementName = "IconPath")]
        public string IconPath = "";
        /// <summary>
        /// This holds only a file name such as temp3.ico. CheckFile compares it against candidate
        /// names to avoid reusing one.
        /// </summary>
        [XmlElement(ElementName = "IconPathSave")]
        public string IconPathSave = "";
        [XmlElement(ElementName = "Argument")]
        public string Argument = "";
    }

    public class StringWriterUtf8 : System.IO.StringWriter
    {
        public override Encoding Encoding { get { return Encoding.UTF8; } }
    }
}
