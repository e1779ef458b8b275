/*
 * Validates type names and finds or creates a family type with a required width and height.
 * GetOrCreateFamilyType returns the given type if it already matches. Otherwise it searches the
 * other types in the same family, and if none matches it duplicates the type inside a
 * GlobalTransaction and sets the new dimensions. All dimensions go through IDimensionManager and
 * are compared with DoubleUtilities.IsDoublesEqual. New names come from the displayed dimensions
 * and are made unique by scanning the family's existing type names. Most failures are swallowed
 * and return null or false.
 */
using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class FamilySymbolUtilities
    {
        /// <summary>
        /// A null or empty name fails first. Then any of the 13 listed characters makes the name
        /// fail, so "300x600" passes and "a:b" fails. Message boxes, titled with the component
        /// display name, appear only when showMessage is true.
        /// </summary>
        public static bool CheckForValidName(string name, bool showMessage, string messageEmpty, string messageInvalidSymbols)
        {
            if (string.IsNullOrEmpty(name))
            {
                if (showMessage)
                {
                    System.Windows.Forms.MessageBox.Show(messageEmpty, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                return false;
            }

            char[] invalidSymbols = { '\\', ':', ';', '{', '}', '[', ']', '|', '<', '>', '?', '\'', '~' };

            if (name.IndexOfAny(invalidSymbols) >= 0)
            {
                if (showMessage)
                {
                    System.Windows.Forms.MessageBox.Show(messageInvalidSymbols, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first type, in Symbols order, whose width and height both match. An
        /// exception before a match, including a null family, returns null.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double requiredWidthAPI, double requiredHeightAPI, IDimensionManager dimensionManager)
        {
            FamilySymbol result = null;
            try
            {
                foreach (FamilySymbol fs in family.Symbols)
                {
                    double width = dimensionManager.GetWidthAPI(fs);
                    double height = dimensionManager.GetHeightAPI(fs);
                    if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, width) && DoubleUtilities.IsDoublesEqual(requiredHeightAPI, height))
                    {
                        result = fs;
                        break;
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// An exception while reading either dimension counts as not equal.
        /// </summary>
        public static bool IsDimensionsEqual(FamilySymbol fs, double requiredWidthAPI, double requiredHeightAPI, IDimensionManager dimensionManager)
        {
            try
            {
                double width = dimensionManager.GetWidthAPI(fs);
                double height = dimensionManager.GetHeightAPI(fs);

                if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, width) && DoubleUtilities.IsDoublesEqual(requiredHeightAPI, height))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns null for a null type. The transaction is opened only when neither the given type
        /// nor any of its siblings matches.
        /// </summary>
        public static FamilySymbol GetOrCreateFamilyType(FamilySymbol fs, double width, double heigth, IDimensionManager dimensionManager)
        {
            FamilySymbol result = null;
            try
            {
                if (fs != null)
                {
                    if (IsDimensionsEqual(fs, width, heigth, dimensionManager))
                    {
                        return fs;
                    }

                    result = FindFamilySymbolInFamily(fs.Family, width, heigth, dimensionManager);
                    if (result == null)
                    {
                        GlobalTransaction.StartTransaction();
                        result = CreateNewType(fs, width, heigth, dimensionManager);
                        GlobalTransaction.CommitTransaction();
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// The duplicate is made in a SubTransaction, so an enclosing transaction must already be
        /// open. Dimensions are set after the commit, under that enclosing transaction. If a
        /// failure happens before the commit, the duplicate is rolled back and null is returned. If
        /// it happens after the commit, the sub-transaction is no longer Started, so the new type
        /// is still returned.
        /// </summary>
        public static FamilySymbol CreateNewType(FamilySymbol fs, double widthAPI, double heigthAPI, IDimensionManager dimensionManager)
        {
            FamilySymbol result = null;
            SubTransaction subTrans = null;
            try
            {
                if (fs != null)
                {
                    subTrans = new SubTransaction(fs.Document);
                    subTrans.Start();
                    string defaultName = FormatDefaultName(fs, widthAPI, heigthAPI, dimensionManager);
                    if (IsFamilyTypeNameValid(defaultName, fs.Family))
                    {
                        result = fs.Duplicate(defaultName) as FamilySymbol;
                    }
                    else
                    {
                        // Tries the suffixes " 1", " 2" and so on, each appended to the base name,
                        // until a name is free.
                        int i = 1;
                        string newDefaultName = defaultName;
                        newDefaultName += " " + i.ToString();
                        while (!IsFamilyTypeNameValid(newDefaultName, fs.Family))
                        {
                            newDefaultName = defaultName;
                            i++;
                            newDefaultName += " " + i.ToString();
                        }
                        result = fs.Duplicate(newDefaultName) as FamilySymbol;
                    }
                    try
                    {
                        subTrans.Commit();
                    }
                    catch
                    {
                    }
                    dimensionManager.SetWidthAPI(result, widthAPI);
                    dimensionManager.SetHeightAPI(result, heigthAPI);
                }
            }
            catch
            {
                try
                {
                    if (subTrans != null && subTrans.GetStatus() == TransactionStatus.Started)
                    {
                        subTrans.RollBack();
                        result = null;
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Converts both API values to the document's length display unit with rounding, and forces
        /// '.' as the decimal separator whatever the culture is. The two values are joined as
        /// "WxH", giving for example 300 and 600 mm as "300x600".
        /// </summary>
        public static string FormatDefaultName(FamilySymbol fs, double widthAPI, double heightAPI, IDimensionManager dimensionManager)
        {
            MyUnit.GetDispalyUnitRounding(GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document);
            double width = MyUnit.ConvertFromApiWithRounding(widthAPI, GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document, true, false);
            double height = MyUnit.ConvertFromApiWithRounding(heightAPI, GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document, true, false);
            string widthString = width.ToString().Replace(",", ".");
            string heightString = height.ToString().Replace(",", ".");
            string defaultName = string.Empty;
            defaultName = widthString + "x" + heightString;

            // If "300x600" and "300x600 1" already exist, the loop settles on "300x600 2".
            if (!IsFamilyTypeNameValid(defaultName, fs.Family))
            {
                int counter = 1;
                string newDefaultName = defaultName;
                newDefaultName += " " + counter.ToString();
                while (!IsFamilyTypeNameValid(newDefaultName, fs.Family))
                {
                    newDefaultName = defaultName;
                    counter++;
                    newDefaultName += " " + counter.ToString();
                }
                defaultName = newDefaultName;
            }

            return defaultName;
        }

        /// <summary>
        /// Imperial documents get decimal inches. Every other unit system, and any error, falls
        /// back to millimetres.
        /// </summary>
        private static DisplayUnitType GetLengthDisplayUnitType(FamilySymbol fs)
        {
            try
            {
                DisplayUnit du = fs.Document.DisplayUnitSystem;
                if (du == DisplayUnit.IMPERIAL)
                {
                    return DisplayUnitType.DUT_DECIMAL_INCHES;
                }
            }
            catch
            {
            }
            return DisplayUnitType.DUT_MILLIMETERS;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive against every existing type in the family, so
        /// "300X600" does not clash with "300x600".
        /// </summary>
        public static bool IsFamilyTypeNameValid(string name, Family assemblyF)
        {
            foreach (FamilySymbol familySym in assemblyF.Symbols)
            {
                if (familySym.Name == name)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
