/*
 * Tells whether a path names an image by its extension, and picks an unused icon file name for a
 * folder. That name is checked against both the icon entries already in the save data and the
 * files on disk.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace ActShortcuter
{
    class Check//ファイルのチェック
    {
        /// <summary>
        /// 画像ファイルかどうかを判別
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static bool CheckImageFile(string filePath)
        {
            // A null path counts as not an image, because Path.GetExtension would otherwise be
            // handed null.
            if (filePath == null)
            {
                return false;
            }
            // Lowering the extension makes the test case-insensitive: "a.PNG" gives ".png" and
            // passes, while "a.jpeg" gives ".jpeg", which is not listed, and fails.
            String ext = System.IO.Path.GetExtension(filePath).ToLower();

            return (ext == ".png" || ext == ".jpg" || ext == ".gif" || ext == ".tiff" || ext == ".exif" || ext == ".bmp");
        }

        /// <summary>
        /// ファイルがあるかどうかをチェック,あったらまた別のファイル名を提出
        /// </summary>
        /// <param name="saveDataXML"></param>
        /// <param name="dPath"></param>
        /// <returns></returns>
        internal static string CheckFile(SaveDataXML saveDataXML, string dPath)
        {
            // Names are tried as temp0.ico, temp1.ico and so on, and the first one that is usable
            // is returned. The loop has no upper bound and ends only on a return.
            int i = 0;
            while (true)
            {
                string name = "temp" + i.ToString() + ".ico";
                bool flag = false;

                for (int q = 0; q < saveDataXML.IconsData.Count; q++)
                {
                    // This is an exact, case-sensitive match against the bare file name stored in
                    // IconPathSave. For example, if the entries hold temp0.ico and temp2.ico,
                    // temp1.ico is the first name to reach the disk check.
                    if (name == saveDataXML.IconsData[q].IconPathSave)
                    {
                        flag = true;

                        break;
                    }
                }

                if (!flag)
                {
                    try
                    {

                        // A leftover file with a name that no entry uses is deleted, so the caller
                        // gets a name whose path is free.
                        if (File.Exists(System.IO.Path.Combine(dPath, name)))
                        {
                            File.Delete(System.IO.Path.Combine(dPath, name));
                        }
                    }
                    catch
                    {
                        // If the delete throws, for example because the file is locked, that
                        // number is skipped and the next one is tried.
                        i++;
                        continue;
                    }

                    return name;
                }

                i++;
            }
        }
    }
}
