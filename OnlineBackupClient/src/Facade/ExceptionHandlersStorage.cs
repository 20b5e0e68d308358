/*
 * What the client does with an exception nobody caught: the service out of reach ends the client
 * with a message; anything else is shown in the error report dialog, then the client ends.
 */
using System;
using System.Net.Sockets;
using System.ServiceModel;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Wpf.Facade.Dialogs;
using GarneVio.Resources;

namespace GarneVio.Client.Facade
{
    public static class ExceptionHandlersStorage
    {
        public static void ShowExceptionAndExitHandler(Exception exception, string message, params object[] args)
        {
            try
            {
                WpfErrorReportDlg.CreateInstance(exception);
            }
            finally
            {
                ApplicationManager.Exit(true);
            }
        }

        public static void DestinationIsUnreachableHandler(Exception exception, string message, params object[] args)
        {
            MessageDialogs.ShowErrorMessage(ResourceStrings.GetString("SERVICE_IS_NOT_ACCESSIBLE"), true);
            ApplicationManager.Exit(true);
        }

        public static void TypeInitializationExceptionHandler(Exception exception, string message, params object[] args)
        {
            Exception inner = exception.GetBaseException();
            if (inner is SocketException || inner is CommunicationException)
            {
                DestinationIsUnreachableHandler(inner, message, args);
            }
            else
            {
                ShowExceptionAndExitHandler(inner, message, args);
            }
        }
    }
}
