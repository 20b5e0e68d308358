/*
 * Marks a control class with the name of a child control that serves as its container, "pnlMain"
 * by default; GetContainer reads the attribute from the control's type and finds that child by
 * name through ControlFacade.
 */
using System;
using System.Windows.Forms;

namespace GarneVio.Client.Shared.SystemCore
{
	/// <summary>
	/// Аттрибут для указания имени контейнера элемента управления, задаваемого
	/// параметрически при его вызове
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ControlContainerAttribute : Attribute
	{
		public const string DefaultContainer = "pnlMain";
		public readonly string Container = "pnlMain";

		public ControlContainerAttribute()
		{
		}

		public ControlContainerAttribute(string container)
		{
			Container = container;
		}

		public static Control GetContainer(Control control)
		{
			return GetContainer(control, typeof(ControlContainerAttribute));
		}

		protected static Control GetContainer(Control control, Type attributeType)
		{
			object[] attributes = control.GetType().GetCustomAttributes(attributeType, true);
			// With no attribute on the type, a new attributeType built with its public
			// parameterless constructor supplies the default name; attributeType must derive from
			// ControlContainerAttribute for the cast to succeed.
			ControlContainerAttribute attribute = (attributes.Length > 0) ? (ControlContainerAttribute)attributes[0] : (ControlContainerAttribute)Activator.CreateInstance(attributeType, false);
			return ControlFacade.GetControl(control, attribute.Container);
		}
	}
}
