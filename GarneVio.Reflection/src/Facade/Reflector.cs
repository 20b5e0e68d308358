using System.Windows.Forms;
using System.Diagnostics;
using GarneVio.Client.Shared.SystemCore;

namespace GarneVio.Reflection.Facade
{
    /// <summary>
	/// 
	/// <para>Exposes several Utilities to quickly set values from and to Business Objects and Windows Forms Controls.</para>
	/// 
	/// <para>Sample Use:</para>
	/// 
	/// <code>
	/// // Call a BinClass and bind his fields with the fields and properties of one Form:
    /// GarneVio.Reflection.Facade.Reflector.BinToControl(new SomeBusinessClass(), someForm, ReflectingMembers.Fields);
    /// </code>
    /// 
    /// <para>You can use <see cref="ReflectingMembers.Default" />, <see cref="ReflectingMembers.Fields" />, <see cref="ReflectingMembers.Properties" />.</para>
    /// 
	/// </summary>
	public sealed class Reflector
	{
		/// <summary>
		/// <para>Binds fields and/or properties belonging to source to any fields and/or properties present in target.</para>
		/// </summary>
		public static void BinToBin(object source, object target, ReflectingMembers flags = ReflectingMembers.Default)
		{
			Trace.Assert(source != null && target != null, "Both source and target must be assigned");

            if (((short) flags) == 0) flags = ReflectingMembers.Default;
            
            if (((short)(flags & ReflectingMembers.Fields)) > 0)
            {
                foreach (string field in ReflectionFacade.GetFieldNames(source))
                {
                    if (ReflectionFacade.CanReflectField(target, field, flags) && ReflectionFacade.CanReflectField(source, field, flags))
                    {
                        object val = ReflectionFacade.GetFieldValue(source, field);
                        ReflectionFacade.SetFieldValue(target, field, val);
                    }
                }
            }

            if (((short)(flags & ReflectingMembers.Properties)) > 0)
            {
                foreach (string property in ReflectionFacade.GetPropertyNames(source))
                {
                    if (ReflectionFacade.CanReflectProperty(target, property, flags) && ReflectionFacade.CanReflectProperty(source, property, flags))
                    {
                        object val = ReflectionFacade.GetPropertyValue(source, property);
                        ReflectionFacade.SetPropertyValue(target, property, val);
                    }
                }
            }
		}

        /// <summary>
        /// <para>Binds fields and/or properties belonging to source to any fields and/or properties of WinForms Controls present in control's hierarchy.</para>
		/// </summary>
		public static void BinToControl(object source, Control control, ReflectingMembers flags = ReflectingMembers.Default)
		{
			Trace.Assert(source != null && control != null, "Both source and target must be assigned");

            if (((short)flags) == 0) flags = ReflectingMembers.Default;

            Control transpose;

            if (((short)(flags & ReflectingMembers.Fields)) > 0)
            {
                foreach (string field in ReflectionFacade.GetFieldNames(source))
                {
                    transpose = ControlFacade.GetControl(control, field);
                    if (transpose != null && ReflectionFacade.CanReflectField(source, field, flags))
                    {
                        ReflectionFacade.PopulateField(transpose, source, field);
                    }
                }
            }

            if (((short)(flags & ReflectingMembers.Properties)) > 0)
            {
                foreach (string property in ReflectionFacade.GetPropertyNames(source))
                {
                    transpose = ControlFacade.GetControl(control, property);
                    if (transpose != null && ReflectionFacade.CanReflectProperty(source, property, flags))
                    {
                        ReflectionFacade.PopulateProperty(transpose, source, property);
                    }
                }
            }
		}


        /// <summary>
        /// <para>Binds fields and/or properties of WinForms Controls (present in control's hierarchy) to any fields and/or properties belonging to target.</para>
		/// </summary>
        public static void ControlToBin(Control control, object target, ReflectingMembers flags = ReflectingMembers.Default)
        {
            Trace.Assert(target != null && control != null, "Both source and target must be assigned");

            if (((short)flags) == 0) flags = ReflectingMembers.Default;

            Control transpose;

            if (((short)(flags & ReflectingMembers.Fields)) > 0)
            {
                foreach (string field in ReflectionFacade.GetFieldNames(target))
                {
                    transpose = ControlFacade.GetControl(control, field);
                    if (transpose != null && ReflectionFacade.CanReflectField(target, field, flags))
                    {
                        ReflectionFacade.RetreaveField(transpose, target, field);
                    }
                }
            }

            if (((short)(flags & ReflectingMembers.Properties)) > 0)
            {
                foreach (string property in ReflectionFacade.GetPropertyNames(target))
                {
                    transpose = ControlFacade.GetControl(control, property);
                    if (transpose != null && ReflectionFacade.CanReflectProperty(target, property, flags))
                    {
                        ReflectionFacade.RetreaveProperty(transpose, target, property);
                    }
                }
            }

            control.Invalidate();
        }
    }
}
