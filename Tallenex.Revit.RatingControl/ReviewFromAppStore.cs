using System;
using System.IO;

namespace Tallenex.Revit.RatingControl
{
    /// <summary>Keeps the note that the user went to review the add-in in the app store, with who they are.</summary>
    public static class ReviewFromAppStore
    {
        public static string ReviewLogFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tallenex", "Reviews.log");

        public static void SendReview(string userInformation)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ReviewLogFile));
            File.AppendAllText(ReviewLogFile, DateTime.Now.ToString("s") + " " + userInformation + Environment.NewLine);
        }
    }
}
