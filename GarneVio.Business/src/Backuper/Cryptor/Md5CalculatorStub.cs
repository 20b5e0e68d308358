/*
 * An IMd5Calculator that ignores all data passed to Calculate, keeps no state and always returns
 * string.Empty as Hash.
 */
namespace GarneVio.Business.Backuper.Cryptor
{
    public class Md5CalculatorStub : IMd5Calculator
    {
        #region IMd5Calculator Members

        public void Calculate(byte[] data, int count)
        {
        }

        public void Calculate(byte[] data)
        {
        }

        public string Hash
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
