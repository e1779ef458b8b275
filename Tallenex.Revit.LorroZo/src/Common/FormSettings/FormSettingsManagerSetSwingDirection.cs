/*
 * Keeps saved window data for forms, keyed by each form's full type name, in a single lazily
 * created instance. The first access to Instance reads the dictionary from an XML file through
 * ApplicationData, and any read failure or null result leaves an empty dictionary. SaveFormData
 * records a form's state and replaces any earlier entry for the same type; LoadFormData applies a
 * stored entry if one exists. The dictionary is written back only when Dispose runs, and errors
 * are logged rather than thrown.
 */
using System;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.Utilities;


namespace Tallenex.Revit.LorroZo.Common.FormSettings 
{
	// Управляет размерами окон и расщеплениями панелей - данные сохраняет при закрытии окна
	// а загружает при открытии
	internal class FormSettingsManagerSetSwingDirection : IDisposable
	{
		private static FormSettingsManagerSetSwingDirection _instance;
		private static FormSettingsManagerSetSwingDirection Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FormSettingsManagerSetSwingDirection();
				}
				return _instance;
			}
		}

		public SerializableDictionary<String, FormData> Items = new SerializableDictionary<string, FormData>();

		FormSettingsManagerSetSwingDirection()
		{
			try
			{
				// The as cast gives null for a result of any other type, which the check below
				// also turns into an empty dictionary.
				Items = ApplicationData.DeserializeXml(Items.GetType(), c_FormSettingsFileName) as SerializableDictionary<String, FormData>;
			}
			catch
			{ // ignored
			}


			if (Items == null)
			{
				Items = new SerializableDictionary<string, FormData>();
			}
		}

		public void Dispose()
		{
			try
			{
				ApplicationData.SerializeXml(Items, c_FormSettingsFileName);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(@" Dispose()  ", ex);
			}
		}
		
		const string c_FormSettingsFileName = "FormSettingsManagerSetSwingDirection.xml";

		// сохранение в это XML-файл, в папку ApplicationData
		public static void SaveFormData(Form form)
		{
			try
			{
				Instance.Items[form.GetType().FullName] = new FormData(form);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(@" SaveFormData(System.Windows.Forms.Form form)  ", ex);
			}
		}

		// загрузка из  XML-файла, в папку ApplicationData
		public static void LoadFormData(Form form)
		{
			try
			{
				if (Instance.Items.ContainsKey(form.GetType().FullName))
				{
					FormData fd = Instance.Items[form.GetType().FullName];
					if (fd != null)
					{
						fd.SetData(form);
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(@" LoadFormData(System.Windows.Forms.Form form)  ", ex);
			}
			}

			void IDisposable.Dispose()
		{
			try
			{
				Dispose();
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(@" IDisposable.Dispose()  ", ex);
			}
		}
	}
}
