using System;
using System.Windows.Forms;
using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Client.Forms.Attributes
{
	/// <summary>
	/// Represent a <see cref="Control"/> attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple =false)]
	public sealed class DescriptionContainerAttribute : ControlContainerAttribute
	{
		private const string DefaultContainer = "Description";

		/// <summary>
		/// Initialize the <see cref="DescriptionContainerAttribute"/> instance
		/// </summary>
		public DescriptionContainerAttribute()
			: this(DescriptionContainerAttribute.DefaultContainer)
		{
		}

		/// <summary>
		/// Initialize the <see cref="DescriptionContainerAttribute"/> instance
		/// </summary>
		/// <param name="container">Container</param>
		public DescriptionContainerAttribute(string container)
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
			return ControlContainerAttribute.GetContainer(control, typeof(DescriptionContainerAttribute));
		}
	}
}
