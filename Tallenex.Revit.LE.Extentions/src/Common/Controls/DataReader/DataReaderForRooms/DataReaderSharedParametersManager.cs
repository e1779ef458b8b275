/*
 * Creates shared parameters for one Revit category from a dictionary of definitions, then reports
 * the result in a message box. CreateSharedParametersFromColumns passes the definitions to
 * SharedParameters.CreateSharedParametersNew. It then reads the created and existing parameter
 * lists that SharedParameters exposes and gives them to ShowMessageAboutParameters, which builds
 * one localized text from both. The showMessages flag turns off every dialog, the error dialog
 * included.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.DataReaderForRooms
{
    public class DataReaderSharedParametersManager
    {
        /// <summary>
        /// Each list goes into its own localized format string, existing parameters first, then a
        /// newline, then created ones.
        /// </summary>
        public static void ShowMessageAboutParameters(string created, string existing)
        {
            string mssCreated = created;
            string mssExisting = existing;
            string mss = string.Empty;
            // A null or empty list becomes a dash and a newline, so the message shows a
            // placeholder instead of a blank.
            if (string.IsNullOrEmpty(mssExisting))
                mssExisting = mssExisting + " - " + "\n";
            mss = mss + string.Format(Mui.Localization.GetString("messageSharedParametersExist"), mssExisting);
            mss = mss + "\n";
            if (string.IsNullOrEmpty(mssCreated))
                mssCreated = mssCreated + " - " + "\n";
            mss = mss + string.Format(Mui.Localization.GetString("messageSharedParametersCreatedNew"), mssCreated);

            if (!string.IsNullOrEmpty(mss))
            {
                System.Windows.Forms.MessageBox.Show(mss, Mui.Localization.GetString("messageBoxCaptionMessage"),
                    MessageBoxButtons.OK , MessageBoxIcon.Information);
            }
        }

        public static void CreateSharedParametersFromColumns(
            Document document,
            BuiltInCategory category,
            string ParameterFile,
            string ParameterGroupName,
            Dictionary<string, SharedParameters.Definition> forCreationParamDefs,
            bool showMessages = true)
        {
            try
            {
                // A null or empty dictionary creates nothing and only shows the no-parameters
                // notice.
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    Document doc = document;
                    Categories cats = doc.Settings.Categories;
                    CategorySet catSet = new CategorySet();
                    catSet.Insert(cats.get_Item(category));

                    SharedParameters.CreateSharedParametersNew(document, ParameterFile, ParameterGroupName, forCreationParamDefs, false, true, false);

                    // These values are read from SharedParameters after the creation call, so this
                    // read must stay after it.
                    string createdParams = SharedParameters.CreatedParameters;
                    string existingParams = SharedParameters.ExistingParameters;

                    if (showMessages)
                    {
                        ShowMessageAboutParameters(createdParams,
                                                        existingParams);
                    }
                }
                else
                {
                    if (showMessages)
                        MessageBox.Show(Mui.Localization.GetString("messageNoParametersForCreation"), Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from the creation call, ends up here; with
                // showMessages false it is swallowed and the method returns normally.
                if (showMessages)
                {
                    MessageBox.Show(ex.ToString(), ConfigAppDomain.GetComponentDisplayName(),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

    }
}
