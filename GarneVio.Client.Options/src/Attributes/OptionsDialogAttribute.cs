/*
 * Marks a Form class as an options dialog and, through the base attribute, names the control that
 * hosts its views; GetContainer finds that control on a dialog instance.
 */
using System;
using System.Windows.Forms;

using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Client.Options.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OptionsDialogAttribute : ControlContainerAttribute
    {
        public OptionsDialogAttribute() : base()
        {
        }

        public OptionsDialogAttribute(string viewsContainer) : base(viewsContainer)
        {
        }

        public static Control GetContainer(Control control)
        {
            return GetContainer(control, typeof(OptionsDialogAttribute));
        }
    }
}
