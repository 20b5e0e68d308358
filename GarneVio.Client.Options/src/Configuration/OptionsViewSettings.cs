using System;
using System.Diagnostics;
using System.Xml;
using GarneVio.Client.Shared.Generic;
using GarneVio.Common.XML;

namespace GarneVio.Client.Options.Configuration
{
    public class OptionsViewSettings : ObjectTypeSettings
    {
        public string Path { get; set; }
        private const string PathAttribute = "path";
        
        /// <summary>
        /// Uses the path as the name as well.
        /// </summary>
        protected OptionsViewSettings(string fullTypeName, string path)
            : this(fullTypeName, path, path)
        {
        }

        protected OptionsViewSettings(string fullTypeName, string name, string path)
            : base(fullTypeName, name)
        {
            Trace.Assert(!string.IsNullOrEmpty(path), "Options view path must be specified");

            Path = path;
        }

        public OptionsViewSettings(XmlNode viewNode, IFormatProvider formatProvider)
            : base(viewNode)
        {
            Path = XmlInterpretter.GetStringAttribute(viewNode, PathAttribute);
            Trace.Assert(!string.IsNullOrEmpty(Path), "Options view path must be specified");
        }
    }
}
