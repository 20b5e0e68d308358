/*
 * Holds the parsed options configuration, built from a config section node. Dialog and view
 * settings are read from its child nodes and stored in hashtables keyed by dialog name and by view
 * path. Exactly one dialog is expected to be marked default; the controller and the factory fall
 * back to it when no dialog name is given. Lookups return null for unknown keys.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using GarneVio.Common.XML;

namespace GarneVio.Client.Options.Configuration
{
    public class ConfigSettings
    {
        public ConfigSettings()
        {
        }

        public ConfigSettings(XmlNode configNode)
            : this(configNode, System.Globalization.CultureInfo.InvariantCulture)
        {
        }

        public ConfigSettings(XmlNode configNode, IFormatProvider formatProvider)
            : this()
        {
            LoadOptions(configNode, formatProvider);
        }

        public OptionsDialogSettings DefaultDialog
        {
            get
            {
                return defaultDialog;
            }
        }

        /// <summary>
        /// Returns null when no view has this path, because the Hashtable indexer returns null for
        /// a missing key.
        /// </summary>
        public OptionsViewSettings GetView(string path)
        {
            return (OptionsViewSettings)optionsViews[path];
        }

        /// <summary>
        /// The array follows Hashtable enumeration order, not the order of the XML nodes.
        /// </summary>
        public OptionsViewSettings[] GetViews()
        {
            OptionsViewSettings[] views = new OptionsViewSettings[optionsViews.Count];
            int index = 0;
            foreach (OptionsViewSettings viewSetting in optionsViews.Values)
            {
                views[index++] = viewSetting;
            }
            return views;
        }

        public OptionsDialogSettings GetDialog(string name)
        {
            return (OptionsDialogSettings)optionsDialogs[name];
        }

        private void LoadOptions(XmlNode configNode, IFormatProvider formatProvider)
        {
            OptionsDialogSettings dialogSettings;
            foreach (XmlNode dialogNode in configNode.SelectNodes(DialogsXPath))
            {
                dialogSettings = new OptionsDialogSettings(dialogNode, formatProvider);
                // A second dialog with the same name makes Hashtable.Add throw ArgumentException.
                optionsDialogs.Add(dialogSettings.Name, dialogSettings);
                if (dialogSettings.Default)
                {
                    // Trace.Assert reports the failure, but execution then continues, so a later
                    // default dialog replaces an earlier one.
                    Trace.Assert(defaultDialog == null, "Only one Options Dialog can be default");
                    defaultDialog = dialogSettings;
                }
            }
            Trace.Assert(defaultDialog != null, "Some Options Dialog must be default");

            OptionsViewSettings viewSettings;
            foreach (XmlNode viewNode in configNode.SelectNodes(ViewsXPath))
            {
                viewSettings = new OptionsViewSettings(viewNode, formatProvider);
                // A duplicate view path makes Add throw ArgumentException.
                optionsViews.Add(viewSettings.Path, viewSettings);
            }
        }

        private const string ViewsXPath = "optionsviews/view";
        private const string DialogsXPath = "optionsdialogs/dialog";

        private OptionsDialogSettings defaultDialog;
        private readonly Hashtable optionsViews = new Hashtable();
        private readonly Hashtable optionsDialogs = new Hashtable();
    }
}
