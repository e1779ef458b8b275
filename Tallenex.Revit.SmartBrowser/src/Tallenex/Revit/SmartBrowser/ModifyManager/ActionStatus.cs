namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// What the modify form did to a family, type, parameter or formula (Empty/NA: nothing).
    /// </summary>
    public enum ActionStatus
    {
        Empty,
        NA,
        AddFormula,
        AddType,
        ChangeValue,
        CreateFamilyParameter,
        CreateShared,
        DeleteFamily,
        DeleteFormula,
        DeleteParameter,
        DeleteType,
        RenameFamily,
        RenameParameter,
        RenameType,
        addProjectParameter,
        loadSharedParameter
    }
}
