using System;
using System.Windows.Forms;
using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Client.Forms.Attributes
{
	/// <summary>
	/// Represent a <see cref="Control"/> attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple =false)]
	public sealed class TasksContainerAttribute : ControlContainerAttribute
	{
		private const string DefaultContainer = "Tasks";

		/// <summary>
		/// Initialize the <see cref="TasksContainerAttribute"/> instance
		/// </summary>
		public TasksContainerAttribute()
			: this(TasksContainerAttribute.DefaultContainer)
		{
		}

		/// <summary>
		/// Initialize the <see cref="TasksContainerAttribute"/> instance
		/// </summary>
		/// <param name="container">Container</param>
		public TasksContainerAttribute(string container)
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
			return ControlContainerAttribute.GetContainer(control, typeof(TasksContainerAttribute));
		}
	}
}
