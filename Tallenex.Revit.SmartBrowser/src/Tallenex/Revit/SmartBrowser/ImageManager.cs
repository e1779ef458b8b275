/*
 * Fills and reorders the family browser's list views from oFamily lists, with one variant for the
 * custom AcListView and one for a WinForms ListView backed by an ImageList. Local families get
 * their PNG path and blank price, description, seller and manufacturer columns. Web families get a
 * price text ("Free" below 0.001, otherwise the price followed by "$") and their seller details.
 * In the WinForms view, local images are keyed by family name and web images by WEBID, and
 * ChangeListViewType swaps items between those keys and image 0 when the view mode changes.
 * Per-item errors are swallowed, so one bad family only loses its own entry.
 */
using Tallenex.Revit.AcListView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Tallenex.Gui.Forms;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;

namespace Tallenex.Revit.SmartBrowser
{
    public class ImageManager
    {
        /// <summary>
        /// On its first pass over an item, this saves the item's image key in Tag. It then restores
        /// that key for large icons, or points the item at image 0 for list and details. Other view
        /// modes leave the image alone. Exceptions are caught per item, so, for example, a Tag
        /// holding a non-string makes the cast fail for that item only.
        /// </summary>
        public static void ChangeListViewType(ref ListView listViewFiles)
        {
            foreach (ListViewItem lw in listViewFiles.Items)
            {
                try
                {
                    // The list and details views show image 0, which drops the item's own key (the family
                    // name, or the web id of a web family), so it is kept in Tag for the large icons.
                    if (lw.Tag == null)
                        lw.Tag = lw.ImageKey;
                    switch (listViewFiles.View)
                    {
                        case System.Windows.Forms.View.LargeIcon:
                            lw.ImageKey = (string)lw.Tag;
                            break;
                        case System.Windows.Forms.View.List:
                            lw.ImageIndex = 0;
                            break;
                        case System.Windows.Forms.View.Details:
                            lw.ImageIndex = 0;
                            break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Adds a new family to a list of families.
        /// </summary>
        /// <param name="imagePath">Selected family image and family complete path.</param>
        public static void AddNewItem(ref ImageList imageListRevitIcons, ref ListView listViewFiles, ref Dictionary<string, string> imagePaths, string imagePath)
        {
            // Adds a family only when the image file exists and no item with the same file name is
            // registered yet.
            if (!string.IsNullOrEmpty(imagePath) && System.IO.File.Exists(imagePath))
            {
                try
                {
                    // The text after the last backslash becomes the shared key for the image, the
                    // item text, the item image and the dictionary; "C:\Fam\Door.png" gives
                    // "Door.png". A second "Door.png" from another folder is therefore skipped.
                    string onlyFileName = imagePath.Split('\\').Last();
                    if (imagePaths.ContainsKey(onlyFileName) == false)
                    {
                        // If the image cannot be loaded, FromFile throws before the item or
                        // dictionary entry is added, so a failed load adds nothing.
                        imageListRevitIcons.Images.Add(onlyFileName, System.Drawing.Image.FromFile(imagePath));
                        listViewFiles.Items.Add(new ListViewItem(onlyFileName, onlyFileName));
                        imagePaths.Add(onlyFileName, imagePath);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Re adds all the families from a list of families
        /// </summary>
        public static void SortListViewByPrice(ref Tallenex.Revit.AcListView.AcListView listViewFiles, List<oFamily> FoundFamilies, List<oFamily> currentFamilies, bool lowest = true)
        {
            // Rebuilds the view in price order. For every current item it looks up its oFamily by
            // item text and file name; items with no match are dropped from the rebuilt list. If
            // nothing matches at all, the view is left as it was. Ties on price are broken by
            // family name, ascending in both directions. Ascending prices A=0, B=5, C=5 give A, B,
            // C, and descending gives B, C, A.
            try
            {
                List<oFamily> sortedList = new List<oFamily>();
                foreach (AcListViewItem lvItem in listViewFiles.Items)
                {
                    oFamily fam = null;
                    // FoundFamilies is used only when it has entries; a null or empty list makes
                    // the lookup fall back to currentFamilies.
                    if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                    {
                        fam = Families.GetSelectedFamily(lvItem.Text.ToString(), lvItem.FileName, currentFamilies);
                    }
                    else
                    {
                        fam = Families.GetSelectedFamily(lvItem.Text.ToString(), lvItem.FileName, FoundFamilies);
                    }
                    if (fam != null)
                    {
                        sortedList.Add(fam);
                    }
                }

                if (sortedList != null && sortedList.Count > 0)
                {
                    // Clearing happens only after every family has been collected, because the
                    // lookups read the existing items.
                    listViewFiles.Items.Clear();
                    listViewFiles.SuspendLayout();
                    if (lowest)
                        sortedList = sortedList.OrderBy(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();
                    else
                        sortedList = sortedList.OrderByDescending(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();

                    foreach (var item in sortedList)
                    {
                        // Local items carry the bare PNG path; web items below carry the price
                        // text joined to it.
                        if (!item.fromWeb)
                        {
                          
                            try
                            {
                                AcListViewItem lvPartForLaterUse = new AcListViewItem(item.oPathPng, item.oFamilyName);
                                lvPartForLaterUse.subItemsTexts.Add("Version", item.oVersion);
                                lvPartForLaterUse.subItemsTexts.Add("Price", "");
                                lvPartForLaterUse.subItemsTexts.Add("Description", "");
                                lvPartForLaterUse.subItemsTexts.Add("Seller", "");
                                lvPartForLaterUse.subItemsTexts.Add("Manufacturer", "");
                                listViewFiles.Items.Add(lvPartForLaterUse);
                            }
                            catch { continue; }
                        }
                        else
                        {
                            try
                            {
                                string sPrice = "0";
                                // Any price below 0.001, including 0 or 0.0004, shows as "Free",
                                // and 12.5 shows as "12.5$". A price Convert cannot turn into a
                                // double throws here, and the catch drops this web item from the
                                // rebuilt view.
                                if (Convert.ToDouble(item.oPrice) < 0.001)
                                {
                                    sPrice = "Free";
                                }
                                else
                                {
                                    sPrice = item.oPrice.ToString() + "$";
                                }
                            
                                // Price text and PNG path are joined with the "++&&&++" separator,
                                // the same format PopulateListView builds, so sorted and freshly
                                // filled items look alike.
                                AcListViewItem lvPartForLaterUse = new AcListViewItem(sPrice + "++&&&++" + item.oPathPng, item.oFamilyName);
                                lvPartForLaterUse.subItemsTexts.Add("Version", item.oVersion);
                                lvPartForLaterUse.subItemsTexts.Add("Price", sPrice);
                                lvPartForLaterUse.subItemsTexts.Add("Description", item.oAdditionalDesc);
                                lvPartForLaterUse.subItemsTexts.Add("Seller", item.oUserName);
                                lvPartForLaterUse.subItemsTexts.Add("Manufacturer", item.oManufacturer);
                                listViewFiles.Items.Add(lvPartForLaterUse);
                            }
                            catch { }
                        }
                    }
                    // Paired with the SuspendLayout above so the view lays out once after all
                    // items are added.
                    listViewFiles.ResumeLayout();
                }
            }
            catch { }
        }

        /// <summary>
        /// Re adds all the families from a list of families
        /// </summary>
        public static void SortListViewByPrice(ref ListView listViewFiles, List<oFamily> FoundFamilies, List<oFamily> currentFamilies, bool lowest = true)
        {
            // Same price ordering as the AcListView overload, but families are matched by name
            // only. First throws when an item's text matches no family, and the outer catch then
            // ends the sort before Clear runs, leaving the view unchanged.
            try
            {
                List<oFamily> sortedList = new List<oFamily>();
                foreach (ListViewItem lvItem in listViewFiles.Items)
                {
                    oFamily fam = null;
                    if (FoundFamilies == null || (FoundFamilies != null && FoundFamilies.Count == 0))
                    {
                        fam = currentFamilies.Where(fm => fm.oFamilyName == lvItem.Text.ToString()).First();
                    }
                    else
                    {
                        fam = FoundFamilies.Where(fm => fm.oFamilyName == lvItem.Text.ToString()).First();
                    }
                    if (fam != null)
                    {
                        sortedList.Add(fam);
                    }
                }

                if (sortedList != null && sortedList.Count > 0)
                {
                    listViewFiles.Items.Clear();

                    if (lowest)
                        sortedList = sortedList.OrderBy(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();
                    else
                        sortedList = sortedList.OrderByDescending(k => k.oPrice).ThenBy(k => k.oFamilyName).ToList();

                    // Items are gathered in a temporary list and added in one AddRange call rather
                    // than one at a time.
                    List<ListViewItem> tempList = new List<ListViewItem>();
                    
                    for (int i = 0; i < sortedList.Count; i++)
                    {
                        if (!sortedList[i].oPathPng.Contains("www") && !sortedList[i].oPathPng.Contains("http://"))
                        {
                            tempList.Add(new ListViewItem(new string[] { sortedList[i].oFamilyName, sortedList[i].oVersion, " ", " ", " ", " " }, sortedList[i].oFamilyName));
                        }
                        else
                        {
                            tempList.Add(new ListViewItem(new string[] { sortedList[i].oFamilyName, sortedList[i].oVersion,
                                Convert.ToDouble(sortedList[i].oPrice) < 0.001 ? "Free" : sortedList[i].oPrice.ToString() + "$",
                                sortedList[i].oAdditionalDesc, sortedList[i].oUserName, sortedList[i].oManufacturer }, sortedList[i].WEBID));
                        }
                    }

                    listViewFiles.Items.AddRange(tempList.ToArray());
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the view, sorts the families by name and adds one item per family in the same
        /// format the price sort produces. If sorting throws, the list keeps its given order. The
        /// progress bar is shown but never stepped here.
        /// </summary>
        public static void PopulateListView(ref Tallenex.Revit.AcListView.AcListView listViewFiles, List<oFamily> listFamily)
        {
            listViewFiles.Items.Clear();
            listViewFiles.SuspendLayout();

            bool showProgress = false;
            // Progress opens only if no caller has it open already. showProgress records that this
            // call opened it, so only this call closes it at the end.
            if (!Progress.IsShown)
            {
                Progress.Show(Localization.GetString("messageBoxCaptionPreparingContent"), true);
                showProgress = true;
            }

            List<oFamily> orderedFamilies;
            try
            {
                orderedFamilies = listFamily.OrderBy(k => k.oFamilyName).ToList();
                listFamily = orderedFamilies;
            }
            catch { }

            foreach (oFamily fam in listFamily)
            {
                if (!fam.fromWeb)
                {
                    try
                    {
                        AcListViewItem lvPartForLaterUse = new AcListViewItem(fam.oPathPng, fam.oFamilyName);
                        lvPartForLaterUse.subItemsTexts.Add("Version", fam.oVersion);
                        lvPartForLaterUse.subItemsTexts.Add("Price", "");
                        lvPartForLaterUse.subItemsTexts.Add("Description", "");
                        lvPartForLaterUse.subItemsTexts.Add("Seller", "");
                        lvPartForLaterUse.subItemsTexts.Add("Manufacturer", "");
                        listViewFiles.Items.Add(lvPartForLaterUse);
                    }
                    catch { continue; }
                }
                else
                {
                    try
                    {
                        string sPrice = "0";
                        // Unlike the sort, an unconvertible price does not drop the item here; it
                        // shows as "Unknown".
                        try
                        {
                            if (Convert.ToDouble(fam.oPrice) < 0.001)
                            {
                                sPrice = "Free";
                            }
                            else
                            {
                                sPrice = fam.oPrice.ToString() + "$";
                            }
                        }
                        catch { sPrice = "Unknown"; }

                        AcListViewItem lvPartForLaterUse = new AcListViewItem(sPrice + "++&&&++" + fam.oPathPng, fam.oFamilyName);
                        lvPartForLaterUse.subItemsTexts.Add("Version", fam.oVersion);
                        lvPartForLaterUse.subItemsTexts.Add("Price", sPrice);
                        lvPartForLaterUse.subItemsTexts.Add("Description", fam.oAdditionalDesc);
                        lvPartForLaterUse.subItemsTexts.Add("Seller", fam.oUserName);
                        lvPartForLaterUse.subItemsTexts.Add("Manufacturer", fam.oManufacturer);
                        listViewFiles.Items.Add(lvPartForLaterUse);
                    }
                    catch { }
                }
            }
            if (showProgress && Progress.IsShown)
                Progress.Hide(true);

            listViewFiles.ResumeLayout();
        }

        /// <summary>
        /// Populates family ListView.
        /// </summary>
        /// <param name="listFamily">List of the family items.</param>
        public static void PopulateListView(ref ImageList imageListRevitIcons, ref ListView listViewFiles, List<oFamily> listFamily)
        {
            // Works in two passes: first it loads one image per family into imageListRevitIcons,
            // then it builds the items that point at those images. BeginUpdate and EndUpdate keep
            // the control from redrawing in between.
            listViewFiles.Items.Clear();
            listViewFiles.BeginUpdate();

            bool showProgress = false;
            if (!Progress.IsShown)
            {
                Progress.Show(Localization.GetString("messageBoxCaptionPreparingContent"), true);
                showProgress = true;
            }

            List<oFamily> orderedFamilies;
            try
            {
                orderedFamilies = listFamily.OrderBy(k => k.oFamilyName).ToList();
                listFamily = orderedFamilies;
            }
            catch { }

            int listFamilyCount = listFamily.Count;

            if (Progress.IsShown)
            {
                // The range covers one step per family in each pass, so 10 families give 20 steps.
                // A family whose image key already exists does not step in the first pass, so the
                // bar can finish short.
                Progress.ProgressInit(listFamilyCount * 2);
                Progress.ShowCancelButton();
            }

            // Bold font used to stamp the price text onto web images.
            System.Drawing.Font fnt = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold);

            for (int i = 0; i < listFamilyCount; i++)
            {
                //checks if user terminates import
                if (Progress.WasTerminatedByUser)
                {
                    Progress.HideCancelButton();
                    break;
                }

                try
                {
                    //first we try to show local files
                    if (!listFamily[i].oPathPng.Contains("www") && !listFamily[i].oPathPng.Contains("http://") &&
                        System.IO.File.Exists(listFamily[i].oPathPng) && !imageListRevitIcons.Images.ContainsKey(listFamily[i].oFamilyName))
                    {
                        System.Drawing.Image img = System.Drawing.Image.FromFile(listFamily[i].oPathPng);
                        imageListRevitIcons.Images.Add(listFamily[i].oFamilyName, img);
                        if(Progress.IsShown)
                           Progress.ProgressNext();

                    }
                    else
                    {
                        //second we try to show cloud files
                        if ((listFamily[i].oPathPng.Contains("www") || listFamily[i].oPathPng.Contains("http://")) && imageListRevitIcons.Images.ContainsKey(listFamily[i].WEBID) == false)
                        {
                            try
                            {
                                System.Drawing.Image imagess = ImageUtilities.GetImageFromUrl(listFamily[i].oPathPng);
                                //image is there, so we add it
                                try
                                {
                                    imagess = ImageUtilities.ResizeImageWithColorFill(128, 128, imagess);
                                }
                                catch
                                {
                                    imagess = Properties.Resources._Blank128;
                                }

                                string sPrice = "0";
                                // Same rule as the item text: below 0.001 stamps "Free", otherwise
                                // the price followed by "$".
                                if (Convert.ToDouble(listFamily[i].oPrice) < 0.001)
                                {
                                    sPrice = "Free";
                                }
                                else
                                {
                                    sPrice = listFamily[i].oPrice.ToString() + "$";
                                }

                                ImageUtilities.AddTextWatermark(ref imagess, sPrice, fnt, 
                                    System.Drawing.Color.FromArgb(35, 64, 98),System.Drawing.Color.FromArgb(62, 109, 169));
                                imageListRevitIcons.Images.Add(listFamily[i].WEBID, imagess);
                            }
                            catch
                            {
                                imageListRevitIcons.Images.Add(listFamily[i].WEBID, Properties.Resources._Blank128);
                            }
                            
                            if (Progress.IsShown)
                                Progress.ProgressNext();

                            continue;
                        }
                        else
                        {
                            //third the default image is set
                            if (!imageListRevitIcons.Images.ContainsKey(listFamily[i].oFamilyName))
                            {
                                System.Drawing.Image img = Tallenex.Revit.SmartBrowser.Properties.Resources._Blank128;
                                imageListRevitIcons.Images.Add(listFamily[i].oFamilyName, img);
                                if(Progress.IsShown)
                                   Progress.ProgressNext();
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure in the checks above, for example a null oPathPng, stores the
                    // blank image under the family name, even for a web family whose item will
                    // look for WEBID.
                    imageListRevitIcons.Images.Add(listFamily[i].oFamilyName, Properties.Resources._Blank128);

                    if (Progress.IsShown)
                        Progress.ProgressNext();
                }
            }

            // This pass decides web versus local by fromWeb, whereas the image pass used the URL
            // text. The two must agree for an item's key (family name or WEBID) to find its image.
            List<ListViewItem> families = new List<ListViewItem>();
            for (int i = 0; i < listFamilyCount; i++)
            {
                if (!listFamily[i].fromWeb)
                {
                    ListViewItem lvPartForLaterUse = new ListViewItem(listFamily[i].oFamilyName, listFamily[i].oFamilyName);
                    lvPartForLaterUse.SubItems.Add(listFamily[i].oVersion);
                    lvPartForLaterUse.SubItems.Add(" ");
                    lvPartForLaterUse.SubItems.Add(" ");
                    lvPartForLaterUse.SubItems.Add(" ");
                    lvPartForLaterUse.SubItems.Add(" ");
                    families.Add(lvPartForLaterUse);
                }
                else
                {
                    ListViewItem lvPartForLaterUse = new ListViewItem(listFamily[i].oFamilyName, listFamily[i].WEBID);
                    string sPrice = "0";
                    if (Convert.ToDouble(listFamily[i].oPrice) < 0.001)
                    {
                        sPrice = "Free";
                    }
                    else
                    {
                        sPrice = listFamily[i].oPrice.ToString() + "$";
                    }
                    lvPartForLaterUse.SubItems.Add(listFamily[i].oVersion);
                    lvPartForLaterUse.SubItems.Add(sPrice);
                    lvPartForLaterUse.SubItems.Add(listFamily[i].oAdditionalDesc);
                    lvPartForLaterUse.SubItems.Add(listFamily[i].oUserName);
                    lvPartForLaterUse.SubItems.Add(listFamily[i].oManufacturer);
                    families.Add(lvPartForLaterUse);
                }
                if (Progress.IsShown)
                    Progress.ProgressNext();
            }

            // Items are added in one call, then EndUpdate and Refresh redraw the view once.
            listViewFiles.Items.AddRange(families.ToArray());
            listViewFiles.EndUpdate();
            listViewFiles.Refresh();

            if (showProgress && Progress.IsShown)
                Progress.Hide(true);
        }
    }
}
