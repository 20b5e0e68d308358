using System;
using System.Windows.Forms;
using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Client.Forms.Attributes
{
	/// <summary>
	/// Represent a <see cref="Control"/> attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public sealed class ViewsContainerAttribute : ControlContainerAttribute
	{
		private const string DefaultContainer = "pnlViews";

		/// <summary>
		/// Initialize the <see cref="ViewsContainerAttribute"/> instance
		/// </summary>
		public ViewsContainerAttribute()
			: this(ViewsContainerAttribute.DefaultContainer)
		{
		}

		/// <summary>
		/// Initialize the <see cref="ViewsContainerAttribute"/> instance
		/// </summary>
		/// <param name="container">Container</param>
		public ViewsContainerAttribute(string container)
			: base(container)
		{
		}

		/// <summary>
		/// Retrieves the containing control
		/// </summary>
		/// <param name="control">Control</param>
		/// <returns>Control associated with the containing class</returns>
		public static System.Windows.Forms.Control GetContainer(System.Windows.Forms.Control control)
		{
			return ControlContainerAttribute.GetContainer(control, typeof(ViewsContainerAttribute));
		}
	}
}
