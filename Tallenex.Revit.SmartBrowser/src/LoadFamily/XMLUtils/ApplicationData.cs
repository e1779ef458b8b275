using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace LoadFamily.XMLUtils
{
	/// <summary>
	/// Class for all functions with files in the application data folder.
	/// </summary>
	public class ApplicationData
	{
		#region GetFileName
		/// <summary>
		/// Get a file name in the application data folder.
		/// </summary>
		/// <param name="FileName">The name of a file you want to get in the application data folder.</param>
		/// <param name="DeleteIfExist">If true, the file specified by "FileName" will be deleted if it exists already.</param>
		/// <returns>Name of file.</returns>
		public static string GetFileName(string FileName, bool DeleteIfExist)
		{
			// Maps the flag onto the enum, so true means Delete and false means None, which keeps
			// an existing file and returns its path unchanged.
			return GetFileName(FileName, (DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None));
		}

		/// <summary>
		/// Get a file name in the application data folder.
		/// </summary>
		/// <param name="FileName">The name of a file you want to get in the application data folder.</param>
		/// <param name="fileExistsAction">What to do if the exact file already exist?</param>
		/// <returns>Name of file.</returns>
		public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
		{
			string ApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string path = ApplicationDataFolder;
			// The file sits directly in the roaming application data root, with no product
			// subfolder, so FileName must be unique across applications.
			string TargetFileName = path + @"\" + FileName;
			if (File.Exists(TargetFileName))
			{
				switch (fileExistsAction)
				{
					case FileExistsAction.Delete:
						try
						{
							File.Delete(TargetFileName);
						}
						catch { };
						break;
					case FileExistsAction.DeleteOrAddIndex:
						try
						{
							File.Delete(TargetFileName);
						}
						catch (Exception)
						{
							// Only reached when the delete failed. Indexes start at 1 and increase
							// until a free name is found, e.g. "Settings.xml" becomes
							// "Settings1.xml", then "Settings2.xml".
							for (int i = 1; File.Exists(TargetFileName); i++)
							{
								// The index is inserted before the extension of the bare FileName,
								// so any subfolder part given in FileName is dropped in the
								// indexed name.
								string s = Path.GetFileNameWithoutExtension(FileName) + i + Path.GetExtension(FileName);
								TargetFileName = Path.Combine(path, s);
							}
						}
						break;
					case FileExistsAction.AddIndex:
						// Same numbering as above, but the existing file is always kept and never
						// deleted.
						for (int i = 1; File.Exists(TargetFileName); i++)
						{
							string s = Path.GetFileNameWithoutExtension(FileName) + i + Path.GetExtension(FileName);
							TargetFileName = Path.Combine(path, s);
						}
						break;
				};
			};
			return TargetFileName;
		}
		#endregion

		#region public static void SerializeXml(object oSerializationObject, string sFileName)
		/// <summary>
		/// Write XML in a file in the application data folder.
		/// </summary>
		/// <param name="oSerializationObject">Any serializable object.</param>
		/// <param name="sFileName">The name of the file you want to save; will be overwritten if exists.</param>
		public static void SerializeXml(object oSerializationObject, string sFileName)
		{
			// Passing true deletes any existing file first, so a stale file is not left behind
			// when the new content is shorter.
			string targetFileName = GetFileName(sFileName, true);
			Serializer.SerializeXml(oSerializationObject, targetFileName);
		}

		#endregion

		#region public static void DeleteFile(string sFileName)
		/// <summary>
		/// Delete a file in the application data folder.
		/// </summary>
		/// <param name="sFileName">The name of the file you want to delete.</param>
		public static void DeleteFile(string sFileName)
		{
			// GetFileName with true already tries the delete, so this second delete mostly acts on
			// a file that is already gone. Any error from it is shown to the user instead of being
			// thrown.
			string targetFileName = GetFileName(sFileName, true);
			try
			{
				File.Delete(targetFileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			};
		}
		#endregion

		#region public static object DeserializeXml(Type oSerializationClass, string sFileName)
		/// <summary>
		/// Read XML from a file in the application data folder.
		/// </summary>
		/// <param name="oSerializationClass">Class to deserialize into.</param>
		/// <param name="sFileName">The name of the file you want read.</param>
		/// <returns>Any serializable object.</returns>
		public static object DeserializeXml(Type oSerializationClass, string sFileName)
		{
			// Passing false never deletes, so reading leaves the file in place.
			string targetFileName = GetFileName(sFileName, false);
			object obj;
			if (File.Exists(targetFileName))
			{
				try
				{
					obj = Serializer.DeserializeXml(oSerializationClass, targetFileName);
				}
				catch
				{
					// A corrupt or incompatible file gives null, just like a missing file, so
					// callers cannot tell the two cases apart.
					obj = null;
				};
			}
			else
			{
				return null;
			}
			return obj;
		}
		#endregion

		#region enum

		#region FileExistsAction
		/// <summary>
		/// What to do if a file exist in the application data folder.
		/// </summary>
		public enum FileExistsAction
		{
			/// <summary>
			/// Don't change anything. Overwrite file if exists.
			/// </summary>
			None,
			/// <summary>
			/// Delete file if exist.
			/// </summary>
			Delete,
			/// <summary>
			/// If exists delete it and if it can't be deleted add an index to it
			/// </summary>
			DeleteOrAddIndex,
			/// <summary>
			/// If exists add an index to it.
			/// </summary>
			AddIndex
		};
		#endregion

		#endregion
	}//class ApplicationData
}
