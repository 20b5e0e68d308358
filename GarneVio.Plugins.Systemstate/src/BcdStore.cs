using System;
using System.Management;

namespace GarneVio.Plugins.Systemstate
{
    public class BcdStore
    {
        private static ManagementClass managementClass;

        // Allows for lazy initialization of the managementClass field.
        private static ManagementClass ManagementClass
        {
            get { return managementClass ?? (managementClass = new ManagementClass("ROOT\\WMI:BcdStore")); }
        }

        public static bool ImportStore(string fullFileName)
        {
            Boolean ret = false;
            String methodName = "ImportStore";

            //Get an input parameters object for this method
            ManagementBaseObject inParams = ManagementClass.GetMethodParameters(methodName);

            //Fill in input parameter values
            inParams["File"] = fullFileName;

            //Execute the method and obtain the return values.
            ManagementBaseObject outParams = managementClass.InvokeMethod(methodName, inParams, null);
            if (outParams != null) ret = Convert.ToBoolean(outParams.Properties["ReturnValue"].Value);
            return ret;
        }

    }
}
