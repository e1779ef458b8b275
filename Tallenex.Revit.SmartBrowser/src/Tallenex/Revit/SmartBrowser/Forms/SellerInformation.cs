/*
 * Shows the seller's name and status in a top-down panel with one link per URL, and each link
 * opens its URL through HttpLinkLauncher when clicked.
 */
using System.Windows.Forms;
using Tallenex.Gui.Controls;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>The seller of a family from the web shop: name, status and links to the profile and products.</summary>
    public class SellerInformation : Form
    {
        public SellerInformation(string userName, string profileUrl, string productsUrl, string status)
        {
            Name = "SellerInformation";
            Text = userName;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.Add(new Label { Name = "labelUserName", Text = userName, AutoSize = true });
            panel.Controls.Add(new Label { Name = "labelStatus", Text = status, AutoSize = true });
            // The foreach variable is fresh on each pass, so each handler opens its own link's URL
            // rather than the last one.
            foreach (string url in new[] { profileUrl, productsUrl })
            {
                LinkLabel link = new LinkLabel { Text = url, AutoSize = true };
                link.LinkClicked += (s, e) => HttpLinkLauncher.OpenLink(url);
                panel.Controls.Add(link);
            }
            Controls.Add(panel);
        }
    }
}
