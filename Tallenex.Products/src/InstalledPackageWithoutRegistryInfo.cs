namespace Tallenex.Products
{
	/// <summary>Описание установленного компонента/библиотеки без регистрации в реестре</summary>
	public class InstalledPackageWithoutRegistryInfo : InstalledPackageBase
	{

	}
}
