/*
 * Holds the source and target root folders, the subfolders under them and a file name, which
 * together describe one file to copy; the constructor only stores the five values.
 */
namespace Tallenex.Products.Installer
{
  class CopyFileInfo
  {
    public string SourceRootFolder;
    public string SourceFolder;
    public string TargetRootFolder;
    public string TargetFolder;
    public string FileName;

    public CopyFileInfo(string sourceRootFolder, string sourceFolder, string targetRoofFolder, string targetFolder, string fileName)
    {
      SourceRootFolder = sourceRootFolder;
      SourceFolder = sourceFolder;
      TargetRootFolder = targetRoofFolder;
      TargetFolder = targetFolder;
      FileName = fileName;
    }
  }
}
