/*
 * Holds the settings for one options dialog: the type data parsed by the base class plus the
 * "default" flag, which ConfigSettings uses to pick the dialog opened when no name is given.
 */
using System;
using System.Xml;
using GarneVio.Client.Shared.Generic;
using GarneVio.Common.XML;

namespace GarneVio.Client.Options.Configuration
{
    public class OptionsDialogSettings : ObjectTypeSettings
    {
        public readonly bool Default;
        private const string DefaultAttribute = "default";

        public OptionsDialogSettings(XmlNode viewNode, IFormatProvider formatProvider)
            : base(viewNode)
        {
            Default = XmlInterpretter.GetBooleanAttribute(viewNode, DefaultAttribute, false);
        }
    }
}
