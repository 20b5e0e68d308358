/*
 * Provides a single shared instance that builds options dialog forms from configuration. It looks
 * up the dialog settings by name, or by the default dialog's name when none is given, creates the
 * instance through GenericFactory and casts it to Form. The out overloads also return the form as
 * IOptionsDialog together with its views container.
 */
using System.Windows.Forms;

using GarneVio.Client.Options.Interfaces;
using GarneVio.Client.Options.Attributes;
using GarneVio.Client.Options.Configuration;

using GarneVio.Client.Shared.Generic;

namespace GarneVio.Client.Options.Factories
{
    public sealed class OptionsDialogFactory
    {
        public static readonly OptionsDialogFactory Instance = new OptionsDialogFactory();

        private OptionsDialogFactory()
        {
        }

        public Form CreateOptionsDialog()
        {
            string name = OptionsConfiguration.Config.DefaultDialog.Name;

            return CreateOptionsDialog(name);
        }

        public Form CreateOptionsDialog(string name)
        {
            OptionsDialogSettings settings = OptionsConfiguration.Config.GetDialog(name);

            // A configured type that is not a Form makes this cast throw InvalidCastException.
            return (Form)GenericFactory.Create(settings);
        }

        public Form CreateOptionsDialog(out IOptionsDialog options, out Control viewsContainer)
        {
            string name = OptionsConfiguration.Config.DefaultDialog.Name;

            return CreateOptionsDialog(name, out options, out viewsContainer);
        }

        public Form CreateOptionsDialog(string name, out IOptionsDialog options, out Control viewsContainer)
        {
            Form dialog = CreateOptionsDialog(name);

            // options is null when the form does not implement IOptionsDialog.
            options = dialog as IOptionsDialog;
            viewsContainer = OptionsDialogAttribute.GetContainer(dialog);
            
            return dialog;
        }
    }
}
