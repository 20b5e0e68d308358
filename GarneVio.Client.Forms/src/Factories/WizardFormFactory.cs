/*
 * Creates the two wizard host forms from configuration: Create reads the WizardForm settings and
 * CreateRefactoredWizardForm the WizardFormRefactored settings. Both assert that the settings
 * exist, build the object through GenericFactory, assert it is a Control, report any exception
 * through Trace.Fail and rethrow, then cast the result to Form. Controller builds both forms once,
 * in its constructor.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Generic;

namespace GarneVio.Client.Forms.Factories
{
    internal sealed class WizardFormFactory
    {
        public static Form Create()
        {
            ObjectTypeSettings objectTypeSettings = UserInterfaceConfiguration.Config.WizardForm;
            Trace.Assert(objectTypeSettings != null, "Wizard Form configuration not found");

            object wizardForm = null;
            try
            {
                wizardForm = GenericFactory.Create(objectTypeSettings);
                Trace.Assert(wizardForm is Control, "Wizard Form must be descendant of Control Type");
            }
            catch (Exception ex)
            {
                Trace.Fail("Cannot create WizardForm of type " + objectTypeSettings.Type, ex.ToString());
                throw;
            }
            return (Form)wizardForm;
        }
		/// <summary>
		/// Builds the form that hosts the "intro-" steps, which Controller routes through
		/// IsRefactoredWizardView.
		/// </summary>
		public static Form CreateRefactoredWizardForm()
		{
			ObjectTypeSettings objectTypeSettings = UserInterfaceConfiguration.Config.WizardFormRefactored;
			Trace.Assert(objectTypeSettings != null, "Wizard Form configuration not found");

			object wizardForm = null;
			try
			{
				wizardForm = GenericFactory.Create(objectTypeSettings);
				Trace.Assert(wizardForm is Control, "Wizard Form must be descendant of Control Type");
			}
			catch (Exception ex)
			{
				Trace.Fail("Cannot create WizardForm of type " + objectTypeSettings.Type, ex.ToString());
				throw;
			}
			return (Form)wizardForm;
		}
	}
}
