/*
 * Copy-and-paste serializer for the designer. Serialize writes each report control in the
 * collection as a child of one Controls element and returns the XML as a string. Deserialize
 * parses that string back, reading every child element as a control.
 */
using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Xml.Linq;
using DataReports;

namespace DataReports.Design.UserDesigner
{
    /// <summary>
    /// Copy and paste: writes controls as the layout file does, and reads them back as new,
    /// unsited controls.
    /// </summary>
    internal class DesignerSerializationService : IDesignerSerializationService
    {
        public object Serialize(ICollection objects)
        {
            XElement root = new XElement("Controls");
            foreach (object o in objects)
            {
                // Anything that is not a report control, such as a section, is left out without
                // notice.
                if (o is obtaDexControl)
                {
                    root.Add(LayoutXml_zm.WriteControl((obtaDexControl)o));
                }
            }
            return root.ToString();
        }

        public ICollection Deserialize(object serializationData)
        {
            ArrayList controls = new ArrayList();
            // The data must be a string like the one Serialize produces; any other object fails
            // the cast.
            foreach (XElement e in XElement.Parse((string)serializationData).Elements())
            {
                // Each child element becomes one control in document order, so pasted controls
                // keep the order in which they were copied.
                controls.Add(LayoutXml_zm.ReadControl(e, null));
            }
            return controls;
        }
    }
}
