using System;
using System.Windows.Forms;
using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Client.Forms.Attributes
{
	/// <summary>
	/// Represent a <see cref="Control"/> attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple =false)]
	public sealed class UIViewAttribute : ControlContainerAttribute
	{
		/// <summary>
		/// Gets or sets a value indicating whether the history is supported.
		/// </summary>
		/// <value>
		///		<c>true</c> if history is supported; otherwise, <c>false</c>.
		/// </value>
		public bool SupportHistory { get; set; }

		/// <summary>
		/// Initialize the <see cref="UIViewAttribute"/> instance
		/// </summary>
		public UIViewAttribute()
		{
			SupportHistory = true;
		}

		/// <summary>
		/// Initialize the <see cref="UIViewAttribute"/> instance
		/// </summary>
		/// <param name="container">Container</param>
		public UIViewAttribute(string container)
			: base(container)
		{
				SupportHistory = true;
		}

		/// <summary>
		/// Retrieves the containing control
		/// </summary>
		/// <param name="control">Control</param>
		/// <returns>Control associated with the containing class</returns>
		public static System.Windows.Forms.Control GetContainer(System.Windows.Forms.Control control)
		{
			return ControlContainerAttribute.GetContainer(control, typeof(UIViewAttribute));
		}

		/// <summary>
		/// Gets a value whether history is supported.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <returns>Returns true when the history is supported; otherwise, false</returns>
		public static bool IsHistorySupported(object view)
		{
			var attr = view.GetType().GetCustomAttributes(typeof(UIViewAttribute), true);
			var uiView = (attr.Length > 0 ? attr[0] : Activator.CreateInstance(typeof(UIViewAttribute), false) ) as UIViewAttribute;

			return uiView.SupportHistory;
		}
	}
}
