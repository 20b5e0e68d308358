using System.ServiceModel;

namespace GarneVio.GarneVioWebService.ExceptionHelpers
{
    /// <summary>
    /// Faults of the backup web service: the message starts with "BAWS", the three-digit
    /// ServerExceptionType and a three-digit sub code, which the programs read back from it.
    /// </summary>
    public static class ServerFault
    {
        public static FaultException<ExceptionDetail> Create(int code, int subCode, string message)
        {
            var text = string.Format("BAWS{0:000}{1:000}: {2}", code, subCode, message);
            return new FaultException<ExceptionDetail>(new ExceptionDetail(new FaultException(text)), text);
        }
    }
}
