namespace Tallenex.Products
{
	/// <summary>Базовое описание установленного компонента/библиотеки</summary>
	public abstract class InstalledPackageBase
	{
		/// <summary>Идентификатор</summary>
		public string Id;
		/// <summary>Владелец</summary>
		public string Owner;
		/// <summary>Решение (в пространстве имен VS) к которой относится данный пакет</summary>
		public string Solution;
		/// <summary>Имя в коде</summary>
		public string Name;
		/// <summary>Название, отображаемое на GUI</summary>
		public string Title;
		/// <summary>Старший номер версии. Описывает тех.изменения</summary>
		public int VersionMajor;
		/// <summary>Младший номер версии. Описывает изменения интерфейсов</summary>
		public int VersionMinor;
		/// <summary>Установочный номер версии</summary>
		public int VersionBuild;
		/// <summary>Имя продукта, отображаемое в Панели управления Windows</summary>
		public string DisplayName;
		/// <summary>Строка версии, отображаемая в Панели управления Windows</summary>
		public string DisplayVersion;
		/// <summary>Основной язык интерфейса пакета</summary>
		public string Language;
		/// <summary>Местоположение '.exe' файла в папке программы</summary>
		public string ProgramLocation;
		/// <summary>Местоположение '.dll' файла компонента в папке компонентов</summary>
		public string LibraryLocation;
		/// <summary>Установленные компоненты</summary>
		public InstalledComponents InstalledComponents = new InstalledComponents();
	}
}
