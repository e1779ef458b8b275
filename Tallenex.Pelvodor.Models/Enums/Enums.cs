namespace Tallenex.PELVOLOR.Pelvodor.Models.Enums
{
    /// <summary>How an autofill entry gets its value: a value of its own, or another parameter's.</summary>
    public enum PropertyAssignmentType
    {
        CustomValue,
        CopyFrom
    }

    /// <summary>Where a property offered for a target comes from; NotDefined means none chosen.</summary>
    public enum PropertySourceType
    {
        NotDefined,
        Instance
    }
}
