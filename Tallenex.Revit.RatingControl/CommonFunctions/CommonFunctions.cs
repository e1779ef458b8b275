using System;

namespace Tallenex.Revit.RatingControl.CommonFunctions
{
    public static class CommonFunctions
    {
        /// <summary>The user, machine and system, and the text given, on one line.</summary>
        public static string GetUserInformation(string additionalInformation)
        {
            return string.Join("; ", Environment.UserName, Environment.MachineName, Environment.OSVersion.ToString(), additionalInformation);
        }
    }
}
