/*
 * Holds a mutable pair of activation type and licence type, starting as NotActivated and Invalid
 * until a caller sets them.
 */
namespace Tallenex.Products.Licence
{
  public class LicenceState
  {
    private ActivationType typeOfActivation = ActivationType.NotActivated;
    private LicenceType typeOfLicence = LicenceType.Invalid;

    public LicenceState() { }

    public ActivationType TypeOfActivation { get { return this.typeOfActivation; } set { this.typeOfActivation = value; } }
    public LicenceType TypeOfLicence { get { return this.typeOfLicence; } set { this.typeOfLicence = value; } }
  }
}
