// Stands in for the maker's UI toolkit GLib: own code written from its callers, called members only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace GLib.Widgets
{
    /// <summary>
    /// The pictures of one folder, by key and state. A picture is the file
    /// &lt;Key&gt;_&lt;State&gt;.jpg; for the default state also &lt;Key&gt;.jpg, and a state without
    /// its own file shows the default state's picture. Keys and file names are compared without
    /// regard to case. Nothing here throws: a missing folder, key or file gives a blank picture.
    /// </summary>
    public class GPictureDb
    {
        #region Members

        private static readonly Image s_blank = new Bitmap(1, 1);

        private readonly Enum m_defaultState;
        // File name -> path, and path -> loaded picture.
        private readonly Dictionary<string, string> m_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Image> m_pictures = new Dictionary<string, Image>();

        #endregion

        /// <summary>Runs in static initialisers: a folder that cannot be read leaves the database empty.</summary>
        public GPictureDb(Enum defaultState, string folder)
        {
            m_defaultState = defaultState;
            try
            {
                foreach (string path in Directory.GetFiles(folder))
                    m_files[Path.GetFileName(path)] = path;
            }
            catch (Exception)
            {
            }
        }

        public Image GetImage(string key, Enum state)
        {
            if (string.IsNullOrEmpty(key))
                return s_blank;
            string[] names = { key + "_" + (state ?? m_defaultState) + ".jpg", key + "_" + m_defaultState + ".jpg", key + ".jpg" };
            foreach (string name in names)
            {
                string path;
                if (m_files.TryGetValue(name, out path))
                    return Load(path);
            }
            return s_blank;
        }

        private Image Load(string path)
        {
            Image picture;
            if (!m_pictures.TryGetValue(path, out picture))
            {
                try
                {
                    picture = new Bitmap(path);
                }
                catch (Exception)
                {
                    picture = s_blank;
                }
                m_pictures[path] = picture;
            }
            return picture;
        }
    }
}
