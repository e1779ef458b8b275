namespace Tallenex.Products
{
	/// <summary>Описание установленного компонента/библиотеки с регистрацией в реестре</summary>
	public class InstalledPackageWithRegistryInfo : InstalledPackageBase
	{
		/// <summary>Строка для запуска деинсталяции</summary>
		public string UninstallString;
		/// <summary>Строка для запуска модификации установки</summary>
		public string ModifyPath;
		/// <summary>Время и дата установки</summary>
		public string InstallDate;
	}
}
