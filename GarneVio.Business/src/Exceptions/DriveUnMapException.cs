namespace GarneVio.Business.Exceptions
{
    /// <summary>
    /// UnMap Drive exception
    /// </summary>
    public class DriveUnMapException:DriveMapException
    {
        /// <summary>
        /// Constructor DriveUnMapException 
        /// </summary>
        public DriveUnMapException(int errorCode) : base(errorCode)
        {
        }

        /// <summary>
        /// Constructor DriveUnMapException 
        /// </summary>
        public DriveUnMapException(int errorCode, string description)
            : base(errorCode, description)
        {
        }
    }
}
