/*
 * Exception carrying a MAPI error and a target string from which TargetMethod recovers reflection
 * data for the failing method.
 */
namespace MAPI33.Helpers
{
    using System;
    using MAPI33.MapiErrors;
    using System.Runtime.Serialization;
    using System.Reflection;
    using System.IO;

    [Serializable]
    public sealed class MAPI33Exception : ApplicationException, ISerializable
    {
        private MAPIERROR MapiError;
        private string Target;
        public MethodBase TargetMethod
        {
          get
          {
            try
            {
              if (Target!=null)
              {
                // Target is split at its last dot into type and method: for "Ns.Folder.Open" the
                // type is "Ns.Folder" and the method "Open". With no dot, Substring(1) throws, and
                // that exception, like an ambiguous overload, is caught so null comes back.
                Type T = Type.GetType(Path.GetFileNameWithoutExtension(Target));
                if (T!=null)
                  return T.GetMethod(Path.GetExtension(Target).Substring(1));
              }
            }
            catch (Exception) { }
            return null;
          }
        }
    }
}
