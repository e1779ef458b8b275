namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Two values carried together (a grouping key's source and the item grouped).
    /// </summary>
    public class LetterJoin<T1, T2>
    {
        public T1 p1;
        public T2 p2;

        public LetterJoin(T1 p1, T2 p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }
    }
}
