/*
 * Builds the single Controller from the type named in the UI configuration through GenericFactory.
 * Missing configuration fails an assertion, and a failed creation is reported with the type name
 * and rethrown. An object of another type yields null because of the as cast.
 */
using System;
using System.Diagnostics;

using GarneVio.Client.Forms.Configuration;
using GarneVio.Client.Forms.Facade;
using GarneVio.Client.Shared.Generic;

namespace GarneVio.Client.Forms.Factories
{
	///<summary>
	/// Factory that creates controller
	///</summary>
	internal sealed class ControllerFactory
    {
        public static Controller Create()
        {
			ObjectTypeSettings objectTypeSettings = UserInterfaceConfiguration.Config.Controller;
			Trace.Assert(objectTypeSettings != null, "Controller configuration not found");

			Controller controller = null;

			try
  			{
				controller = GenericFactory.Create(objectTypeSettings) as Controller;
			}
			catch (Exception ex)
			{
				Trace.Fail("Cannot create Controller of type " + objectTypeSettings.Type, ex.ToString());
				throw;
			}
			return controller;
		}
    }
}
