// Stand-in for the THCUtils library: only the XML helpers that src/Settings.cs calls.
using System;
using System.Globalization;
using System.Xml;

namespace THCUtils
{
    public static class XmlUtils
    {
        public static XmlAttribute CreateAttribute( XmlDocument doc, string name, object value )
        {
            XmlAttribute attribute = doc.CreateAttribute( name );
            attribute.Value = Convert.ToString( value, CultureInfo.InvariantCulture );
            return attribute;
        }

        public static string GetAttribute( XmlNode node, string name )
        {
            XmlAttribute attribute = node.Attributes[ name ];
            return attribute == null ? null : attribute.Value;
        }

        public static T GetAttribute<T>( XmlNode node, string name, T defaultValue )
        {
            string value = GetAttribute( node, name );
            if( value == null )
                return defaultValue;

            return (T)Convert.ChangeType( value, typeof( T ), CultureInfo.InvariantCulture );
        }
    }
}
