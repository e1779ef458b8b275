using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Autodesk.Revit.UI.Events;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using LoadFamily.XMLDataClases;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ProjectManager
{
    /// <summary>
    /// Finds project families that differ from same-named library families and reloads chosen
    /// library files into the active document.
    /// </summary>
    public class ProjectFamiliesManager
    {
        private ExternalCommandData commandData;

        /// <summary>
        /// Constructor koji pamti podatke komande za rad sa aktivnim dokumentom
        /// </summary>
        /// <param name="commandData"></param>
        public ProjectFamiliesManager(ExternalCommandData commandData)
        {
            this.commandData = commandData;
        }

        /// <summary>
        /// Process zaduzen za pretragu familija u aktivnom projektu koje se sa istim imenom nalaze u Smart Browser biblioteci
        /// </summary>
        /// <param name="libraryFamilies">Kolekcija familija aktivne biblioteke</param>
        /// <param name="compareInstanceParameters">Da li porediti i instance parametre pri poredjenju familija</param>
        /// <returns>Null ukoliko nema nadjenih familija, ili listu ukoliko ih ima</returns>
        public List<oFamily> SearchForSameFamiliesForRealoadInProject(Families libraryFamilies, bool compareInstanceParameters)
        {
            // Stays null when no project family matches a library family by name, so callers must
            // tell null (nothing matched) from an empty list (matched but identical, or failed).
            List<oFamily> solution = null;

            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(this.commandData.Application.ActiveUIDocument.Document);
                // ToList materialises the elements first, so disposing the collector right after
                // does not affect the list.
                List<Element> documentFamilies = collector.OfClass(typeof(Family)).ToList(); collector.Dispose();

                if (documentFamilies != null)
                {
                    List<Element> documentFamiliesWithSameName = new List<Element>();
                    // Fills documentFamiliesWithSameName with the project families that matched;
                    // only those are compared below.
                    Dictionary<string, List<oFamily>> families = SearchForFamiliesInDocumentWithSameNameAsInLibrary(libraryFamilies, documentFamilies, ref documentFamiliesWithSameName);

                    if (families != null && families.Count > 0)
                    {
                        solution = CompareFoundFamiliesWithDocumentFamilies(documentFamiliesWithSameName, families, compareInstanceParameters);

                        if (solution == null)
                        {
                            solution = new List<oFamily>();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure yields an empty list, never null, unless a result was already
                // assigned.
                if (solution == null)
                {
                    solution = new List<oFamily>();
                }
            }

            return solution;
        }

        /// <summary>
        /// Process koji porede familije iz aktivne biblioteke i aktivnog projekta i vraca eventualne razlicitosti koje se nadju
        /// </summary>
        /// <param name="documentFamilies">Familije iz aktivnog projekata</param>
        /// <param name="familiesWithSameName">Familije sa istim imenom</param>
        /// <param name="compareInstanceParameters">Da li porediti i instance parametre pri poredjenju familija</param>
        /// <returns>Lista familije koje su se razlikovale sa onima u aktivnm projektu</returns>
        private List<oFamily> CompareFoundFamiliesWithDocumentFamilies(List<Element> documentFamilies, Dictionary<string, List<oFamily>> familiesWithSameName, 
                                                                       bool compareInstanceParameters)
        {
            List<oFamily> solution = new List<oFamily>();

            try
            {
                // The cast holds because the list is only filled with Family instances.
                foreach (Family family in documentFamilies)
                {
                    if (family != null && familiesWithSameName.ContainsKey(family.Name))
                    {
                        List<oFamily> libraryFamilies = familiesWithSameName[family.Name];
                        if (libraryFamilies != null && libraryFamilies.Count > 0)
                        {
                            // One project family can match several library entries with different
                            // paths; each differing entry is returned on its own.
                            foreach (oFamily libraryFamiliy in libraryFamilies)
                            {
                                if (libraryFamiliy.CompareWithRevitFamilyForDifference(family, this.commandData.Application.ActiveUIDocument.Document, compareInstanceParameters))
                                {
                                    solution.Add(libraryFamiliy);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {}

            return solution;
        }

        /// <summary>
        /// Method searching for editable families in the active project that have the same name and category as families in the library
        /// whose files exist
        /// </summary>
        /// <param name="libraryFamilies">Kolekcija familija iz aktivne biblioteke</param>
        /// <param name="documentFamilies">Kolekcija familija iz aktivnog projekta</param>
        /// <param name="documentFamiliesWithSameName">Familije iz projekta za koje su nadjene familije u biblioteci</param>
        /// <returns>Listu kljuceva od oFamily iz liste biblioteckih familija po oFamilyName.
        /// U slucaju greske vraca null</returns>
        private Dictionary<string, List<oFamily>> SearchForFamiliesInDocumentWithSameNameAsInLibrary(Families libraryFamilies, List<Element> documentFamilies, 
                                                                                                     ref List<Element> documentFamiliesWithSameName)
        {
            try
            {
                Dictionary<string, List<oFamily>> families = new Dictionary<string, List<oFamily>>();
                if (documentFamiliesWithSameName == null)
                {
                    documentFamiliesWithSameName = new List<Element>();
                }

                foreach (Element element in documentFamilies)
                {
                    // Non-editable and unnamed families are skipped because they cannot be matched
                    // or reloaded.
                    if (element != null && element is Family family && family.IsEditable && !string.IsNullOrWhiteSpace(family.Name))
                    {
                        // A failure on one family, such as one without a category, skips only that
                        // family.
                        try
                        {
                            // A match needs equal name, equal category name and an existing file.
                            // The query is deferred, so Count() and the loop below each run it and
                            // call File.Exists again.
                            IEnumerable<oFamily> result = from oFamily fam in libraryFamilies.OFamily
                                                           where fam.oFamilyName == family.Name && fam.oCategory == family.FamilyCategory.Name && File.Exists(fam.oPath)
                                                           select fam;

                            if (result != null && result.Count() > 0)
                            {
                                foreach (var resultFamily in result)
                                {
                                    if (!families.ContainsKey(resultFamily.oFamilyName))
                                    {
                                        families.Add(resultFamily.oFamilyName, new List<oFamily>() { resultFamily });
                                    }
                                    else
                                    {
                                        families[resultFamily.oFamilyName].Add(resultFamily);
                                    }
                                }

                                // Added once per project family, however many library entries
                                // matched it.
                                documentFamiliesWithSameName.Add(family);
                            }
                        }
                        catch { }
                    }
                }

                return families;
            }
            catch
            {
                // Null signals failure; the caller treats it like no matches.
                return null;
            }
        }

        /// <summary>
        /// Proces koji vrsi pojedinacno uchitavanje familija koje imaju izmene sa onima u aktivnom projektu    
        /// </summary>
        /// <param name="selectedFamilies">Putanje do fajlova familija koje se ucitavaju</param>
        /// <param name="useWindowSuppressForModless">Da li potiskivati Revit dijaloge pri ucitavanju</param>
        /// <param name="showOverwriteQuestion">Da li pitati korisnika za prepisivanje vrednosti parametara</param>
        /// <param name="overwriteParameterValues">Da li prepisati vrednosti parametara</param>
        /// <param name="reloadedCount">Broj ucitanih familija</param>
        public void ReloadFamilies(List<string> selectedFamilies, bool useWindowSuppressForModless, bool showOverwriteQuestion, bool overwriteParameterValues, 
                                   ref int reloadedCount)
        {
            // Defaults to Yes so the flow continues when no question is asked.
            DialogResult messageBoxResult = DialogResult.Yes;
            if (showOverwriteQuestion)
            {
                messageBoxResult = MessageBox.Show(Localization.GetString("messageOverwirteParameterValues"), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            }

            // Cancel ends here with no transaction, handler or progress window.
            if (!showOverwriteQuestion || messageBoxResult == DialogResult.Yes || messageBoxResult == DialogResult.No)
            {
                // Dialog suppression is attached only when the question was asked; the handler
                // must match the answer so the same one is removed after the commit.
                if (showOverwriteQuestion)
                {
                    if (useWindowSuppressForModless)
                    {
                        if (messageBoxResult == DialogResult.Yes)
                        {
                            this.commandData.Application.DialogBoxShowing += DialogWindowsManager.Application_DialogBoxShowingFamilyReloadOvevrite;
                        }
                        else
                        {
                            this.commandData.Application.DialogBoxShowing += DialogWindowsManager.Application_DialogBoxShowingFamilyReload;
                        }
                    }
                }

                // All files load inside one transaction, committed once after the loop.
                Transaction transaction = new Transaction(this.commandData.Application.ActiveUIDocument.Document);
                transaction.Start(ConfigAppDomain.GetComponentDisplayName());

                Gui.Forms.Progress.Show(Localization.GetString("messageLoadingData"), true);
                // Marquee mode, because no total is reported to the progress window.
                Gui.Forms.Progress.ProgressMargue();

                foreach (string filePath in selectedFamilies)
                {
                    // A file that fails to load is skipped and not counted; the rest still load.
                    try
                    {
                        Gui.Forms.Progress.SetComment(filePath);

                        Family family = null;

                        // Overwrite options are used when the user answered Yes, or, when no
                        // question was asked, when overwriteParameterValues is set.
                        if (showOverwriteQuestion ? messageBoxResult == DialogResult.Yes : overwriteParameterValues)
                        {
                            this.commandData.Application.ActiveUIDocument.Document.LoadFamily(filePath, new SBFamilyLoadOptionsOvewrite(), out family);
                        }
                        else
                        {
                            this.commandData.Application.ActiveUIDocument.Document.LoadFamily(filePath, new SBFamilyLoadOptionsDoNotOvewrite(), out family);
                        }

                        // Only loads that return a family are counted. The count adds to the
                        // caller's value and is never reset here.
                        if (family != null)
                        {
                            reloadedCount = reloadedCount + 1;
                        }
                    }
                    catch { }
                }

                transaction.Commit();

                // Same conditions as the attach above, so exactly the handler that was added is
                // removed.
                if (showOverwriteQuestion)
                {
                    if (useWindowSuppressForModless)
                    {
                        if (messageBoxResult == DialogResult.Yes)
                        {
                            this.commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowingFamilyReloadOvevrite;
                        }
                        else
                        {
                            this.commandData.Application.DialogBoxShowing -= DialogWindowsManager.Application_DialogBoxShowingFamilyReload;
                        }
                    }
                }

                if (Gui.Forms.Progress.IsShown)
                {
                    Gui.Forms.Progress.Hide();
                }
            }
        }
    }
}
