namespace LoadFamily
{
    /// <summary>
    /// One search as the browser asks it: what is searched (SearchType: family name, type,
    /// parameter name, price, version), how (SearchCondition) and for what (SearchText), with the
    /// second condition of an "and" search.
    /// </summary>
    public class SearchRequestManager
    {
        public string SearchType = string.Empty;
        public string SearchCondition = string.Empty;
        public string SearchText = string.Empty;
        public string SearchConditionAnd = string.Empty;
        public string SearchTextAnd = string.Empty;
    }
}
