namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    /// <summary>
    /// A curve kept in a serializable form that rebuilds the curve.
    /// </summary>
    public interface ISerializableCurve
    {
        Curve GetCurve();
    }
}
