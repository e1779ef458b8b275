/*
 * Holds the tracking switch, on by default, and the user id, empty by default, that Ga4Helper
 * reads.
 */
using System.Windows;

namespace Tallenex.MELVOTOR.DataAnalytics.GoogleAnalytics
{
    public class Ga4Config
    {
        public void Save()
        {
            MessageBox.Show("Not implemented");
        }

        public bool Ga4Enabled { get; set; } = true;
        public string Ga4UserId { get; set; } = "";
    }
}
