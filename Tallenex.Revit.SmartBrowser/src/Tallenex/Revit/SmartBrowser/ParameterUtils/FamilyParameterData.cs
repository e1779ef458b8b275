/*
 * Groups the parameters of one family modification into separate lists by pending action. These
 * cover shared or family parameters to create, formulas to remove or add, parameters to remove,
 * rename or modify, and parameters whose value changed. The parameterless constructor leaves every
 * list null, and the full constructor stores the given lists as they are.
 */
using System.Collections.Generic;
using LoadFamily;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    public class FamilyParameterData
    {
        public List<ParameterData> sharedParametersForCreation;
        public List<ParameterData> familyParametersForCreation;

        public List<ParameterData> parametersForFormulaRemove;
        public List<ParameterData> parametersForFormulaAdd;
        public List<ParameterData> parametersForRemove;

        public List<ParameterData> parametersChangedValue;

        public List<ParameterData> parametersForRename;
        public List<ParameterData> parametersForModification;

        public FamilyParameterData()
        {
        }

        /// <summary>
        /// The argument order differs from the field order: the two formula lists come last, after
        /// the modification list.
        /// </summary>
        public FamilyParameterData(List<ParameterData> sharedParametersForCreation, List<ParameterData> familyParametersForCreation, List<ParameterData> parametersForRemove, List<ParameterData> parametersChangedValue, List<ParameterData> parametersForRename, List<ParameterData> parametersForModification, List<ParameterData> parametersForFormulaRemove, List<ParameterData> parametersForFormulaAdd)
        {
            this.sharedParametersForCreation = sharedParametersForCreation;
            this.familyParametersForCreation = familyParametersForCreation;
            this.parametersForRemove = parametersForRemove;
            this.parametersChangedValue = parametersChangedValue;
            this.parametersForRename = parametersForRename;
            this.parametersForModification = parametersForModification;

            this.parametersForFormulaRemove = parametersForFormulaRemove;
            this.parametersForFormulaAdd = parametersForFormulaAdd; 
        }
    }
}
