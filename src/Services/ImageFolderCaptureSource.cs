/*
 * Serves the image files of a folder as frames, one per GetNextImage call, cycling through them in
 * ordinal name order. Set Path first. IsAvailable checks that the folder exists and holds at least
 * one file with a listed extension. DoInit takes a snapshot of the files and resets the position,
 * and GetNextImage reads from that snapshot until DoCleanUp drops it, so files added or removed
 * after DoInit are not seen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using Sebarf.Utils.Interfaces;

namespace paravili.Services
{
    /// <summary>
    /// Gives the image files of a folder in name order, over and over.
    /// </summary>
    public class ImageFolderCaptureSource : IDisposableCaptureSource
    {
        #region Fields

        /// <summary>
        /// Matched against the lower-cased extension, so .PNG and .Jpg also count.
        /// </summary>
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp" };
        string m_path;
        string[] m_files;
        int m_index;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The folder, made absolute against the current folder when set.
        /// </summary>
        [ConfigurableValue]
        public string Path
        {
            get { return m_path; }
            // A relative value resolves against the process's current folder at the moment it is
            // set, not when frames are read.
            set { m_path = System.IO.Path.GetFullPath(value); }
        }

        public bool IsAvailable
        {
            // Directory.Exists is checked first because GetImageFiles would throw for a missing
            // folder.
            get { return Directory.Exists(m_path) && GetImageFiles().Any(); }
        }

        #endregion Properties

        #region Public methods

        public void DoInit()
        {
            // Ordinal order puts upper case before lower case and compares digits as characters,
            // so frame10.png comes before frame2.png.
            m_files = GetImageFiles().OrderBy(f => f, StringComparer.Ordinal).ToArray();
            m_index = 0;
        }

        public void DoCleanUp()
        {
            m_files = null;
        }

        /// <summary>
        /// Needs DoInit first, since it reads the snapshot that DoInit builds.
        /// </summary>
        public Image<Bgr, byte> GetNextImage()
        {
            var file = m_files[m_index];
            // Wraps to 0 after the last file: with three files the index goes 0, 1, 2, 0.
            m_index = (m_index + 1) % m_files.Length;
            using (var bitmap = new Bitmap(file))
            {
                return new Image<Bgr, byte>(bitmap);
            }
        }

        public override string ToString()
        {
            return m_path;
        }

        #endregion Public methods

        #region Private methods

        IEnumerable<string> GetImageFiles()
        {
            return Directory.GetFiles(m_path).Where(f => ImageExtensions.Contains(System.IO.Path.GetExtension(f).ToLowerInvariant()));
        }

        #endregion Private methods
    }
}
