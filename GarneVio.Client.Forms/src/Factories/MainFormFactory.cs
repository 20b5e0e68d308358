/*
 * Creates the main form from its configured type through GenericFactory, asserting that the
 * configuration exists and that the result is a Control. Creation errors are reported through
 * Trace.Fail with the type name and rethrown; the final cast requires the object to be a Form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Generic;

namespace GarneVio.Client.Forms.Factories
{
	///<summary>
	/// Factory that created configurated Main Form
	///</summary>
	internal sealed class MainFormFactory
    {
        public static Form Create()
        {
			ObjectTypeSettings objectTypeSettings = UserInterfaceConfiguration.Config.MainForm;
			Trace.Assert(objectTypeSettings != null,"Main Form configuration not found");

			object mainForm = null;
			try
  			{
				mainForm = GenericFactory.Create(objectTypeSettings);
				Trace.Assert(mainForm is Control,"Main Form must be descendant of Control Type");
			}
			catch (Exception ex)
			{
				Trace.Fail("Cannot create MainForm of type " + objectTypeSettings.Type, ex.ToString());
				throw;
			}
			return (Form) mainForm;
		}
    }
}
