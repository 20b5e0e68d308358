/*
 * Tags message properties with help text, as BaseMessage does for Id.
 */
using System;

namespace GarneVio.Service.ManagementFramework.Notifications.Utility
{
    public class MessagePropertyAttribute : Attribute
    {
        public string HelpMessage { get; set; }
    }
}
