/*
 * Two exception types: one that carries a message, and one with no message that carries an
 * EndInstanceRequired flag, which the parameterless constructor sets to true.
 */
using System;

namespace GarneVio.Plugins.ExchangeServer.Exceptions
{
  public class ExchangeException : ApplicationException
  {
    public ExchangeException(string message)
      : base(message)
    {
    }
  }

  public class ExchangeNeedFullBackup : ApplicationException
  {
    public ExchangeNeedFullBackup()
    {
      EndInstanceRequired = true;
    }

    public ExchangeNeedFullBackup(bool endInstanceRequired)
    {
      this.EndInstanceRequired = endInstanceRequired;
    }    
    
    public bool EndInstanceRequired { get; set; }
  }
}
