using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.IO;

namespace DataReports
{
    /// <summary>The report: its sections, cross-section controls, page and data settings.</summary>
    public class obtaDexReport : Component
    {
        #region Member Variables
        private object _DataSource_pm;
        #endregion

        /// <summary>Raised when DataSource is set to another value.</summary>
        public event EventHandler DataSourceChanged_zm;

        public obtaDexReport()
        {
            Sections = new SectionCollection(this);
        }

        #region Properties
        [Browsable(false)]
        public SectionCollection Sections { get; }

        [Browsable(false)]
        public CrossSectionControlCollection CrossSectionControls { get; } = new CrossSectionControlCollection();

        /// <summary>The width of the sections in pixels.</summary>
        public float ReportWidth { get; set; } = 576f;

        public ReportUnits ReportUnits { get; set; } = ReportUnits.Inch;

        public bool ShowGrid { get; set; } = true;

        public bool ShowMargin { get; set; }

        /// <summary>The page's margins (PageSetting.Margins), in inches.</summary>
        [Browsable(false)]
        public Margins Margins
        {
            get { return PageSetting.Margins; }
        }

        public ScriptLanguage ScriptLanguage { get; set; } = ScriptLanguage.JScript;

        public string Script { get; set; } = string.Empty;

        [Browsable(false)]
        public DataAdapter DataAdapter { get; set; }

        [Browsable(false)]
        public object DataSource
        {
            get { return _DataSource_pm; }
            set
            {
                if (_DataSource_pm == value)
                {
                    return;
                }
                _DataSource_pm = value;
                if (DataSourceChanged_zm != null)
                {
                    DataSourceChanged_zm(this, EventArgs.Empty);
                }
            }
        }

        [Browsable(false)]
        public bool IsDirty { get; set; }

        /// <summary>The most pages to produce (0 = no limit).</summary>
        public int MaxPages { get; set; }

        public PageSettings PageSetting { get; set; } = new PageSettings();

        [Browsable(false)]
        public ArrayList Fields { get; } = new ArrayList();
        #endregion

        #region Layout
        /// <summary>Writes the layout file (encrypted when password is not empty).</summary>
        public void SaveLayout(string path, string password)
        {
            using (Stream s = File.Create(path))
            {
                Stream stream_pm = s;
                SaveLayout(ref stream_pm, password);
            }
        }

        /// <summary>Writes the layout into the stream at its position and leaves it open.</summary>
        public void SaveLayout(ref Stream stream, string password)
        {
            byte[] data = LayoutXml_zm.Encrypt(LayoutXml_zm.WriteReport(this), password);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>Reads a layout file into this (cleared) report, creating its components with host.</summary>
        public void LoadLayout(string path, IDesignerHost host, string password)
        {
            using (Stream s = File.OpenRead(path))
            {
                Stream stream_pm = s;
                LoadLayout(ref stream_pm, host, password);
            }
        }

        /// <summary>Reads a layout from the stream's position; a wrong password throws.</summary>
        public void LoadLayout(ref Stream stream, IDesignerHost host, string password)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            LayoutXml_zm.ReadReport(LayoutXml_zm.Decrypt(ms.ToArray(), password), this, host);
        }
        #endregion
    }
}
