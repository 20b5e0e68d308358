/*
 * Holds per-view metadata: whether the controller copies data into and out of the view's controls,
 * and which named child control it moves into the dialog. The static helpers read the attribute,
 * including one declared on a base class, and fall back to defaults when it is absent. A view
 * without the attribute is therefore still reflected and docks its "pnlMain" control.
 */
using System;
using System.Windows.Forms;

using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Client.Options.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
    public class OptionsViewAttribute : Attribute
    {
        internal OptionsViewAttribute()
        {
            ShouldReflect = true;
            DockingControl = DefaultDockingControl;
        }

        /// <summary>
        /// DockingControl keeps its field initializer value, "pnlMain", because this constructor
        /// does not assign it.
        /// </summary>
        public OptionsViewAttribute(bool shouldReflect)
        {
            ShouldReflect = shouldReflect;
        }

        /// <summary>
        /// ShouldReflect keeps its field initializer value, true, here.
        /// </summary>
        public OptionsViewAttribute(string dockingControl)
        {
            DockingControl = dockingControl;
        }

        public OptionsViewAttribute(bool shouldReflect, string dockingControl)
        {
            ShouldReflect = shouldReflect;
            DockingControl = dockingControl;
        }


        public readonly bool ShouldReflect = true;
        public readonly string DockingControl = DefaultDockingControl;
        public const string DefaultDockingControl = "pnlMain";

        public static OptionsViewAttribute GetOptionsViewAttribute(Object view)
        {
            // Passing inherit true lets a view pick up the attribute from a base class; with
            // AllowMultiple false, only the nearest declaration is returned.
            Object[] attributes = view.GetType().GetCustomAttributes(typeof(OptionsViewAttribute), true);

            if (attributes.Length > 0)
            {
                return (OptionsViewAttribute)attributes[0];
            }
            else
            {
                return null;
            }
        }


        public static string GetDockingControlName(Object view)
        {
            OptionsViewAttribute attribute = GetOptionsViewAttribute(view);

            if (attribute == null)
            {
                return DefaultDockingControl;
            }
            else
            {
                return attribute.DockingControl;
            }
        }

        public static Control GetDockingControl(Control view)
        {
            string controlName = GetDockingControlName(view);

            // A null or empty docking name yields null, and InitializeViews asserts against that
            // when docking.
            if (!string.IsNullOrEmpty(controlName))
            {
                return ControlFacade.GetControl(view, controlName);
            }

            return null;
        }

        public static bool ShouldReflectView(Object view)
        {
            OptionsViewAttribute attribute = GetOptionsViewAttribute(view);

            if (attribute == null)
            {
                return true;
            }
            else
            {
                return attribute.ShouldReflect;
            }
        }
    }
}
