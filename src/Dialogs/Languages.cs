using System.Collections.Generic;

namespace DataReports.Design
{
    /// <summary>The caller's table of localized texts, by resource key.</summary>
    public class Languages
    {
        private Dictionary<string, string> _Texts_pm = new Dictionary<string, string>();

        public void Add(string key, string text)
        {
            _Texts_pm[key] = text;
        }

        /// <summary>The text for the key, or defaultText when the table has none.</summary>
        public string GetResText(string key, string defaultText)
        {
            string text_pm;
            return _Texts_pm.TryGetValue(key, out text_pm) ? text_pm : defaultText;
        }
    }
}
