using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace DataReports
{
    /// <summary>
    /// The layout file's XML: the report's properties, its data adapter, its sections in order
    /// (each with its controls) and the cross-section controls. Components are written as
    /// &lt;Section|Control Type="full type name" Name="..."&gt; with one child element per public
    /// read/write browsable property (nested objects as child elements, sections by name, images
    /// as base64 PNG). The designer's copy/paste uses WriteControl and ReadControl.
    /// </summary>
    internal static class LayoutXml_zm
    {
        #region Report
        internal static XElement WriteReport(obtaDexReport r)
        {
            XElement root = new XElement("Report");
            WriteProperties_pm(root, r);
            XElement adapter_pm = WriteAdapter_pm(r.DataAdapter);
            if (adapter_pm != null)
            {
                root.Add(adapter_pm);
            }
            foreach (Section s in r.Sections)
            {
                XElement se = NewElement_pm("Section", s, s.Name);
                WriteProperties_pm(se, s);
                foreach (obtaDexControl c in s.Controls)
                {
                    se.Add(WriteControl(c));
                }
                root.Add(se);
            }
            foreach (CrossSectionControl c in r.CrossSectionControls)
            {
                root.Add(WriteControl(c));
            }
            return root;
        }

        /// <summary>Reads the report's properties onto r and adds the sections and controls to it.</summary>
        internal static void ReadReport(XElement root, obtaDexReport r, IDesignerHost host)
        {
            ReadProperties_pm(root, r, null, host);
            r.DataAdapter = ReadAdapter_pm(root.Element("DataAdapter"));
            // The old cross-section controls leave the container, so that their names are free
            // again and the designer drops them.
            if (host != null)
            {
                foreach (CrossSectionControl c in r.CrossSectionControls.ToArray())
                {
                    host.Container.Remove(c);
                }
            }
            r.CrossSectionControls.Clear();
            foreach (XElement se in root.Elements("Section"))
            {
                Section s = (Section)Create_pm(se, host);
                ReadProperties_pm(se, s, r.Sections, host);
                r.Sections.Add(s);
                foreach (XElement ce in se.Elements("Control"))
                {
                    s.Controls.Add(ReadControl_pm(ce, host, r.Sections));
                }
            }
            foreach (XElement ce in root.Elements("Control"))
            {
                r.CrossSectionControls.Add((CrossSectionControl)ReadControl_pm(ce, host, r.Sections));
            }
        }
        #endregion

        #region Controls
        internal static XElement WriteControl(obtaDexControl c)
        {
            XElement e = NewElement_pm("Control", c, c.Name);
            WriteProperties_pm(e, c);
            return e;
        }

        /// <summary>
        /// Creates the control with host.CreateComponent(type, name); with a null host it is created
        /// unsited, keeps the written name, and its section references (StartSection, EndSection)
        /// stay null: their names are the values of those child elements of e.
        /// </summary>
        internal static obtaDexControl ReadControl(XElement e, IDesignerHost host)
        {
            obtaDexReport r = host == null ? null : host.RootComponent as obtaDexReport;
            return ReadControl_pm(e, host, r == null ? null : r.Sections);
        }

        private static obtaDexControl ReadControl_pm(XElement e, IDesignerHost host, SectionCollection sections)
        {
            obtaDexControl c = (obtaDexControl)Create_pm(e, host);
            ReadProperties_pm(e, c, sections, host);
            return c;
        }

        private static XElement NewElement_pm(string tag, object component, string name)
        {
            XElement e = new XElement(tag, new XAttribute("Type", component.GetType().FullName));
            if (name != null)
            {
                e.Add(new XAttribute("Name", name));
            }
            return e;
        }

        private static IComponent Create_pm(XElement e, IDesignerHost host)
        {
            Type t = typeof(LayoutXml_zm).Assembly.GetType((string)e.Attribute("Type"), true);
            string name = (string)e.Attribute("Name");
            if (host != null)
            {
                return host.CreateComponent(t, name);
            }
            IComponent c = (IComponent)Activator.CreateInstance(t);
            t.GetProperty("Name").SetValue(c, name, null);
            return c;
        }
        #endregion

        #region Properties
        /// <summary>The public, browsable, writable properties but Name.</summary>
        private static IEnumerable<PropertyDescriptor> Properties_pm(object obj)
        {
            return TypeDescriptor.GetProperties(obj, new Attribute[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>()
                .Where(p => !p.IsReadOnly && p.Name != "Name");
        }

        private static void WriteProperties_pm(XElement target, object obj)
        {
            foreach (PropertyDescriptor pd in Properties_pm(obj))
            {
                object value = pd.GetValue(obj);
                if (value == null)
                {
                    continue;
                }
                XElement e = new XElement(pd.Name);
                if (value is Section)
                {
                    e.Value = ((Section)value).Name ?? string.Empty;
                }
                else if (value is Image)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ((Image)value).Save(ms, ImageFormat.Png);
                        e.Value = Convert.ToBase64String(ms.ToArray());
                    }
                }
                else if (value is ChartEx)
                {
                    e.Value = WriteChart_pm((ChartEx)value);
                }
                else if (pd.Converter.CanConvertFrom(typeof(string)))
                {
                    e.Value = pd.Converter.ConvertToInvariantString(value);
                }
                else if (pd.Converter.GetPropertiesSupported())
                {
                    WriteProperties_pm(e, value);
                }
                else
                {
                    continue;
                }
                target.Add(e);
            }
        }

        /// <summary>
        /// Sets the properties written as child elements of source (other children are ignored),
        /// through reflection, so no change notification is raised while loading.
        /// </summary>
        private static void ReadProperties_pm(XElement source, object obj, SectionCollection sections, IDesignerHost host)
        {
            Dictionary<string, PropertyDescriptor> props = Properties_pm(obj).ToDictionary(p => p.Name);
            foreach (XElement e in source.Elements())
            {
                PropertyDescriptor pd;
                if (!props.TryGetValue(e.Name.LocalName, out pd))
                {
                    continue;
                }
                Type t = pd.PropertyType;
                object value;
                if (typeof(Section).IsAssignableFrom(t))
                {
                    value = sections == null ? null : sections[e.Value];
                }
                else if (typeof(Image).IsAssignableFrom(t))
                {
                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(e.Value)))
                    using (Image img = Image.FromStream(ms))
                    {
                        value = new Bitmap(img);
                    }
                }
                else if (t == typeof(ChartEx))
                {
                    value = ReadChart_pm(e.Value, (obtaDexChart)obj, host);
                }
                else if (pd.Converter.CanConvertFrom(typeof(string)))
                {
                    value = pd.Converter.ConvertFromInvariantString(e.Value);
                }
                else
                {
                    value = pd.GetValue(obj) ?? Activator.CreateInstance(t);
                    ReadProperties_pm(e, value, sections, host);
                }
                obj.GetType().GetProperty(pd.Name, t).SetValue(obj, value, null);
            }
        }

        /// <summary>The chart's own XML (ChartSerializer); empty where the runtime has no serializer (Mono).</summary>
        private static string WriteChart_pm(ChartEx chart)
        {
            if (chart.Serializer == null)
            {
                return string.Empty;
            }
            using (StringWriter sw = new StringWriter())
            {
                chart.Serializer.Save(sw);
                return sw.ToString();
            }
        }

        private static ChartEx ReadChart_pm(string text, obtaDexChart owner, IDesignerHost host)
        {
            ChartEx chart = host != null ? (ChartEx)host.CreateComponent(typeof(ChartEx)) : new ChartEx();
            chart.Parent = owner;
            if (text.Length > 0 && chart.Serializer != null)
            {
                chart.Serializer.Load(new StringReader(text));
            }
            return chart;
        }
        #endregion

        #region Data adapter
        /// <summary>The adapter's kind (oledb, sql, odbc), connection string and select text; null for other adapters.</summary>
        private static XElement WriteAdapter_pm(DataAdapter a)
        {
            string kind = a is OleDbDataAdapter ? "oledb" : a is SqlDataAdapter ? "sql" : a is OdbcDataAdapter ? "odbc" : null;
            if (kind == null)
            {
                return null;
            }
            IDbCommand cmd = ((IDbDataAdapter)a).SelectCommand;
            return new XElement("DataAdapter", new XAttribute("Kind", kind),
                new XAttribute("ConnectionString", cmd != null && cmd.Connection != null ? cmd.Connection.ConnectionString : string.Empty),
                new XAttribute("CommandText", cmd != null && cmd.CommandText != null ? cmd.CommandText : string.Empty));
        }

        /// <summary>A new adapter of the written kind; no connection is opened.</summary>
        private static DataAdapter ReadAdapter_pm(XElement e)
        {
            if (e == null)
            {
                return null;
            }
            string conn = (string)e.Attribute("ConnectionString");
            string text = (string)e.Attribute("CommandText");
            switch ((string)e.Attribute("Kind"))
            {
                case "oledb":
                    return new OleDbDataAdapter(new OleDbCommand(text, new OleDbConnection(conn)));
                case "sql":
                    return new SqlDataAdapter(new SqlCommand(text, new SqlConnection(conn)));
                case "odbc":
                    return new OdbcDataAdapter(new OdbcCommand(text, new OdbcConnection(conn)));
                default:
                    return null;
            }
        }
        #endregion

        #region Encryption
        private const int _SaltSize_pm = 16;

        /// <summary>The XML as UTF-8; with a password, a random salt followed by the AES-encrypted XML.</summary>
        internal static byte[] Encrypt(XElement root, string password)
        {
            byte[] xml;
            using (MemoryStream ms = new MemoryStream())
            {
                root.Save(ms);
                xml = ms.ToArray();
            }
            if (string.IsNullOrEmpty(password))
            {
                return xml;
            }
            byte[] salt = new byte[_SaltSize_pm];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            using (Aes aes = CreateAes_pm(password, salt))
            using (ICryptoTransform t = aes.CreateEncryptor())
            {
                return salt.Concat(t.TransformFinalBlock(xml, 0, xml.Length)).ToArray();
            }
        }

        /// <summary>The inverse of Encrypt; a wrong password throws (CryptographicException, or XmlException).</summary>
        internal static XElement Decrypt(byte[] data, string password)
        {
            if (!string.IsNullOrEmpty(password))
            {
                byte[] salt = data.Take(_SaltSize_pm).ToArray();
                using (Aes aes = CreateAes_pm(password, salt))
                using (ICryptoTransform t = aes.CreateDecryptor())
                {
                    data = t.TransformFinalBlock(data, _SaltSize_pm, data.Length - _SaltSize_pm);
                }
            }
            using (MemoryStream ms = new MemoryStream(data))
            {
                return XElement.Load(ms);
            }
        }

        private static Aes CreateAes_pm(string password, byte[] salt)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                aes.Key = kdf.GetBytes(32);
                aes.IV = kdf.GetBytes(16);
            }
            return aes;
        }
        #endregion
    }
}
