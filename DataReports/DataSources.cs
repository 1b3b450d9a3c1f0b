using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DataReports
{
    /// <summary>A data source of the caller's that lists its fields.</summary>
    public interface IListDataSource
    {
        DataFieldSchemaList DataFieldSchemaList { get; }
    }

    /// <summary>One field of a data source.</summary>
    public class DataFieldSchema
    {
        public DataFieldSchema(string dataFieldName)
        {
            DataFieldName = dataFieldName;
        }

        public string DataFieldName { get; }
    }

    /// <summary>The fields of a data source, in order.</summary>
    public class DataFieldSchemaList
    {
        private readonly List<DataFieldSchema> _List_pm = new List<DataFieldSchema>();

        public int Count
        {
            get { return _List_pm.Count; }
        }

        public DataFieldSchema this[int index]
        {
            get { return _List_pm[index]; }
        }

        public void Add(DataFieldSchema field)
        {
            _List_pm.Add(field);
        }
    }

    /// <summary>
    /// Records from an XML document: the elements selected by an XPath. The fields are the distinct
    /// names of the records' child elements and attributes, in order of first appearance.
    /// </summary>
    public class XmlDataSource
    {
        public XmlDataSource(XmlDocument document, string recordXPath)
        {
            HashSet<string> seen_pm = new HashSet<string>();
            foreach (XmlNode record in document.SelectNodes(recordXPath))
            {
                foreach (XmlNode n in record.Attributes.Cast<XmlNode>().Concat(record.ChildNodes.Cast<XmlNode>().Where(c => c.NodeType == XmlNodeType.Element)))
                {
                    if (seen_pm.Add(n.Name))
                    {
                        DataFieldSchemaList.Add(new DataFieldSchema(n.Name));
                    }
                }
            }
        }

        public DataFieldSchemaList DataFieldSchemaList { get; } = new DataFieldSchemaList();
    }

    /// <summary>Data the caller supplies at run time; it declares the names of its fields.</summary>
    public class ExternalDataSource
    {
        public ExternalDataSource(params string[] fieldNames)
        {
            foreach (string name in fieldNames)
            {
                DataFieldSchemaList.Add(new DataFieldSchema(name));
            }
        }

        public DataFieldSchemaList DataFieldSchemaList { get; } = new DataFieldSchemaList();
    }
}
