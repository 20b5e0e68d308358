#pragma warning disable 1591
namespace __MAPI33__INTERNALS__
{
	using System;
    using System.Diagnostics;

	/// <summary>
	/// Root class for all COM objects.
    /// Implements the IDispose pattern.
	/// Place this class as the last base class where appropriate.
	/// </summary>
	public abstract partial class Unknown: IDisposable
	{
		internal unsafe void* inside;
		internal string trace;
		internal static TraceSwitch ts = null;
                
        /// <summary>
        /// Call Dispose() to free the representation
        /// </summary>
        /// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="MAPI33.MapiTable"/>. The <see cref="Dispose"/> method leaves the <see cref="MAPI33.MapiTable"/> in an unusable state. After calling <see cref="Dispose"/>, you must release all references to the <see cref="MAPI33.MapiTable"/> so the memory it was occupying can be reclaimed by garbage collection.</remarks>
		public virtual void Dispose() 
		{
            try
            {
                Dispose(true);
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
		}

        void Destroy()
		{
			GC.SuppressFinalize(this);
            Dispose(false);
		}
	}
}

namespace MAPI33
{
	using System;

	/// <summary>
	/// Class <c>ADRENTRY</c> contains an array of values and proeprty tags. Intended to be used
	/// in an array for <see cref="MAPI33.IAddrBook.ResolveName">IAddrBook.ResolveName</see> 
	/// </summary>
    [Serializable()]
	public class ADRENTRY
	{
		/// <summary>
		/// An array of all addressee properties.
		/// </summary>
		public MAPI33.MapiTypes.Value[] PropVals;

		/// <summary>
		/// Create an PropVals array with Count entries.
		/// </summary>
		public ADRENTRY(int Count)
		{
            MAPI33.MapiTypes.Value [] g = new MAPI33.MapiTypes.Value[Count];
            this.PropVals = g;
            if (g == null) throw new OutOfMemoryException();
		}
	}
}
