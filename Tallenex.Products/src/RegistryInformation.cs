using Microsoft.Win32;

namespace Tallenex.Products
{
	/// <summary>Вся информация по работе с реестром</summary>
	public class RegistryInformation
	{
		/// <summary>Корневой раздел реестра</summary>
		public static string RootKeyPath
		{
			get
			{
				// Every other path here is built from this root, so changing it moves all package,
				// installer and licence data.
				return @"SOFTWARE\Tallenex";
			}
		}

		/// <summary>Раздел реестра для размещения сведений о пакетах</summary>
		public static string PackagesKeyPath
		{
			get
			{
				return RootKeyPath + @"\Packages";
			}
		}

		/// <summary>Раздел реестра для размещения идентификаторов установленных компонентов для всех пользователей</summary>
		public static string InstallerKeyPath
		{
			get
			{
				// Example of the composed value: SOFTWARE\Tallenex\Packages\Installer, relative to
				// the chosen hive.
				return PackagesKeyPath + @"\Installer";
			}
		}

		/// <summary>Раздел реестра для размещения лицензионных ключей</summary>
		public static string LicenceKeyPath
		{
			get
			{
				return PackagesKeyPath + @"\Licence";
			}
		}

		/// <summary>Получить раздел реестра для всех пользователей или для текущего пользователя</summary>
		/// <param name="allUsers">Для всех пользователей?</param>
		/// <returns>Ключ реестра</returns>
		public static RegistryKey GetMachineOrUserKey(bool allUsers)
		{
			// Both hives are shared static keys, so callers should not dispose the returned key.
			RegistryKey key;
			if (allUsers)
			{
				key = Registry.LocalMachine;
			}
			else
			{
				key = Registry.CurrentUser;
			}
			return key;
		}
	}
}
