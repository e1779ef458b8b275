/*
 * Drives an installer for a packaged product that adds itself to installed Revit versions, and is
 * the data object behind the setup wizard. Init must run first: it loads the setup configuration
 * and package, picks the language and the target folders, and, by install type, checks installed
 * packages and Revit versions, may remove an older version, or reads the uninstall folder from the
 * registry. The path and language properties compute defaults lazily from the configuration and
 * package, then cache them until they are set. StartAsyncInstall then runs an AsyncInstaller on a
 * worker thread, and its progress and completion events are passed back on the UI thread through a
 * control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Tallenex.Gui.Wizard;
using Tallenex.Logging;
using Tallenex.Mui;
using Tallenex.Products;
using Tallenex.RevitProducts;
using System.Windows.Forms;
using System.Text;

namespace Tallenex.Products.Installer
{
    /// <summary>
    /// Класс управляющий процессом установки
    /// </summary>
    class SetupController : IWizardData
    {
        /// <summary>
        /// Handler type for InstallCompleted; it also lets the completion handler re-invoke itself
        /// on the UI thread.
        /// </summary>
        public delegate void InstallCompletedDelegate();
        /// <summary>
        /// Handler type for InstallProgress, taking a status text and a progress value.
        /// </summary>
        public delegate void InstallProgressDelegate(string status, int proc);

        /// <summary>
        /// Тип установщика
        /// </summary>
        public InstallType InstallType = InstallType.Undefined;
        /// <summary>
        /// Raw command-line arguments, kept as given to the constructor.
        /// </summary>
        public string[] InstallerArgs = null;
        public bool Silent = false;
        /// <summary>
        /// When true, ShowError writes to the console instead of opening a message box.
        /// </summary>
        public bool NoInterface = false;
        /// <summary>
        /// Set by Init only if the configured icon file exists beside the executable; otherwise it
        /// stays null.
        /// </summary>
        public Icon InstallIcon = null;
        /// <summary>
        /// Loaded by Init from the configured file beside the executable, and left null if that
        /// file is missing.
        /// </summary>
        public Bitmap CustomInstallTopImage = null;
        public Bitmap CustomInstallLeftImage = null;
        public string FooterText = null;
        /// <summary>
        /// The package being installed, loaded by Init from the configured source folder; most
        /// members below read it, so they need Init to have succeeded.
        /// </summary>
        public Package Product = null;
        public SetupConfiguration Configuration = null;

        /// <summary>
        /// Every Revit product found on the machine, filled by Init before any install checks run.
        /// </summary>
        public Tallenex.RevitProducts.RevitProducts RevitProducts = null;
        /// <summary>
        /// The subset of RevitProducts whose ident is listed in the configuration; built by
        /// GetInstallToRevitProducts during an Install.
        /// </summary>
        public Tallenex.RevitProducts.RevitProducts InstallToRevitProducts = null;

        /// <summary>
        /// Created by StartAsyncInstall and reused by StartAsyncRollBack and
        /// DeleteUnDeletedFilesAndFolders; the Async* members return defaults while it is null.
        /// </summary>
        AsyncInstaller _installer = null;
        /// <summary>
        /// Control used to marshal installer events onto its thread; when null, events are raised
        /// on the worker thread.
        /// </summary>
        Control _asyncInstallUiControl;
        
        /// <summary>
        /// Only stores the mode and flags; configuration, package and paths stay unset until Init
        /// is called.
        /// </summary>
        public SetupController(
                InstallType installType,
                bool silent,
                bool noInterface,
                string[] installerArgs)
        {
            this.InstallType = installType;
            this.Silent = silent;
            this.NoInterface = noInterface;
            this.InstallerArgs = installerArgs;
        }

        /// <summary>
        /// Backing fields for the lazy properties below; null means "not yet computed", so setting
        /// one to null brings back its default.
        /// </summary>
        private string _language = null;
        private string _programLocation = null;
        private string _libraryLocation = null;
        private string _productPathAddition = null;

        /// <summary>
        /// Инициализация запускает анализаторы и определяет типы инсталяции
        /// </summary>
        public bool Init(
            string language,
            string programLocation,
            string libraryLocation)
        {
            // The configuration is loaded first because the Language property and the default
            // paths read it; on any failed step an error is shown and false is returned.
            Configuration = SetupConfiguration.Load();
            if (Configuration == null)
            {
                ShowError(Localization.GetString("Error_LoadingSetupConfiguration"));
                return false;
            }

            Product = Package.LoadFromFolder(Configuration.FolderSourceProgram);
            if (Product == null)
            {
                ShowError(Localization.GetString("Error_LoadingProductInformation"));
                return false;
            }
            
            // Goes through the Language setter, which ignores a language not in the configured
            // list, so the getter's default is used in that case.
            this.Language = language;
            Localization.Language = Language;
               
            // Explicit locations get Solution\DisplayName appended; for example "D:\Apps" with
            // solution "Sol" and product "Tool" becomes "D:\Apps\Sol\Tool".
            string productSubFolder = Path.Combine(Product.Definition.Solution, Product.DisplayName);
            if (programLocation != null)
                this.ProgramLocation = 
                    Path.Combine(
                        programLocation, 
                        productSubFolder);
            if (libraryLocation != null)
                this.LibraryLocation = 
                    Path.Combine(
                        libraryLocation, 
                        productSubFolder);

            AssemblyName exeAssemblyName = Assembly.GetExecutingAssembly().GetName();
            FooterText = exeAssemblyName.Name + " " + exeAssemblyName.Version.ToString();

            string exeLoc = Assembly.GetExecutingAssembly().Location;
            string exeFolder = Path.GetDirectoryName(exeLoc);
            // The icon and both wizard images are optional and are looked up next to the running
            // executable, not in the package folder.
            string iconFilePath = Path.Combine(exeFolder, Configuration.IconFileName);
            if (File.Exists(iconFilePath))
            {
                InstallIcon = new Icon(iconFilePath);
            }

            string customInstallTopImagepath = Path.Combine(exeFolder, Configuration.CustomInstallTopImageFileName);
            if (File.Exists(customInstallTopImagepath))
            {
                CustomInstallTopImage = new Bitmap(customInstallTopImagepath);
            }

            string customInstallLeftImagepath = Path.Combine(exeFolder, Configuration.CustomInstallLeftImageFileName);
            if (File.Exists(customInstallLeftImagepath))
            {
                CustomInstallLeftImage = new Bitmap(customInstallLeftImagepath);
            }

            string anotherVersion = null;
            // Detection runs for every install type, while only the Install branch uses it, to
            // pick the Revit targets.
            RevitProducts = InstalledRevitProductsAnalizer.GetAllInstalledRevitProducts();

            if (InstallType == InstallType.Install)
            {
                // проверка установки в Revit
                if (!GetInstallToRevitProducts(out anotherVersion))
                {
                    ShowError(anotherVersion);
                    return false;
                }
                // One snapshot of installed packages is shared by the repair, other-version,
                // conflict and version checks below, and is re-read only after an old version has
                // been removed.
                InstalledPackageWithRegistryInfoCollection packages = InstalledPackagesAnalizer.GetAllInstalledPackages();

                // проверка на повторную установку
                InstalledPackageBase thisProductVersionInstalled =
                        this.GetThisProductVersionInstalled(packages);
                
                // The same Id, major, minor and build is already installed, so the run becomes a
                // repair reusing that install's language and folders, and the conflict checks are
                // skipped.
                if (thisProductVersionInstalled != null)
                {
                    this.InstallType = InstallType.Repair;

                    Language = thisProductVersionInstalled.Language;
                    Localization.Language = Language;
                    this.ProgramLocation = thisProductVersionInstalled.ProgramLocation;
                    this.LibraryLocation = thisProductVersionInstalled.LibraryLocation;
                }
                else
                {
                    // проверка на инсталяцию других версий этого продукта
                    List<InstalledPackageWithRegistryInfo> anotherVersionPackages = null;
                    // This check returns false when other versions exist, and then fills the list
                    // and the display text.
                    if (!this.CheckAnotherVersionInstalled(packages, out anotherVersionPackages, out anotherVersion))
                    {
                        // The question is shown in the language of the first other installed
                        // version found.
                        Language = anotherVersionPackages[0].Language;
                        Localization.Language = Language;
                        string anotherVersionInstalledQuestion = "Question_AnotherVersionInstalled";
                        DialogResult res;
                        res = MessageBox.Show(
                            Localization.GetString(anotherVersionInstalledQuestion, new object[] { Product.DisplayName, Product.DisplayVersion, anotherVersion }),
                            Localization.GetString(anotherVersionInstalledQuestion + "_Caption"),
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);

                        if (res == DialogResult.Yes)
                        {
                            // Удаление старой версии продукта
                            string uninstallString = anotherVersionPackages[0].UninstallString;
                            // The uninstall command is split at the first ".exe ": for
                            // "C:\Tools\remove.exe /x pkg" the program is "C:\Tools\remove.exe"
                            // and the arguments become "/x pkg /s".
                            string msiexecPath = uninstallString.Substring(
                                0,
                                uninstallString.IndexOf(".exe ") + 4);
                            string productKey = uninstallString.Substring(
                                msiexecPath.Length + 1);

                            ProcessStartInfo processStartInfo = new ProcessStartInfo();
                            processStartInfo.FileName = msiexecPath;
                            processStartInfo.Arguments = productKey + " /s";
                            
                            // Blocks until the removal process ends; its exit code is read but
                            // does not change what happens next.
                            Process uninstallProcess = Process.Start(processStartInfo);

                            uninstallProcess.WaitForExit();
                            int exitCode = uninstallProcess.ExitCode;
                            uninstallProcess.Close();

                            // Перепроверка не удалились ли ещё какие версии продукта                        
                            packages = InstalledPackagesAnalizer.GetAllInstalledPackages();
                            // If other versions are still registered after the removal, Init stops
                            // without showing a further message.
                            if (!CheckAnotherVersionInstalled(packages, out anotherVersionPackages, out anotherVersion))
                                return false;
                        }
                        else
                            return false;
                    }

                    // Проверка конфликтов с установленными продуктами
                    if (!CheckConflictingProducts(packages, out anotherVersion))
                    {
                        // Conflict and version checks run for a fresh install, including after an
                        // old version was removed.
                        ShowError(anotherVersion);
                        return false;
                    }

                    // Проверка компонентов разных версий
                    if (!CheckComponentsOfTheSameVersionOnly(packages, out anotherVersion))
                    {
                        ShowError(anotherVersion);
                        return false;
                    }
                }        
            }
            else if (InstallType == InstallType.UnInstall)
            {
                // Uninstall needs the registry entry written by an earlier install, looked up by
                // the product's display name.
                UninstallRegistryInfo regInfo = UninstallRegistryInfo.Load(Product.DisplayName);
                if (regInfo == null)
                {
                    ShowError(Localization.GetString("Error_UninstallInfoNotFound"));
                    return false;
                }

                // Определяем каталог установки и запускаем основной процесс деинсталляции
                string exeFileName = Path.GetFileName(exeLoc);
                // The install folder is the text before the "<setup folder>\<exe name>" part,
                // minus the separator; for "C:\PF\Sol\Tool\Setup\setup.exe /u" with setup folder
                // "Setup" this gives "C:\PF\Sol\Tool".
                string oldProgramLocation = regInfo.UninstallString.Substring(
                    0,
                    regInfo.UninstallString.IndexOf(Path.Combine(Configuration.FolderTargetSetup, exeFileName)) - 1);

                ProgramLocation = oldProgramLocation;
            }
            
            return true;
        }

        /// <summary>
        /// Язык устанавливаемой программы
        /// </summary>
        public string Language
        {
            // The default is the user's two-letter culture if the configuration lists it,
            // otherwise the first listed language, or "en" when none are listed; it is cached once
            // chosen.
            get { 
                if (_language==null)
                {
                    // по умолчанию:
                    if (Configuration.Languages != null && Configuration.Languages.Count > 0)
                    {
                        string currentLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                        if (Configuration.Languages.Contains(currentLanguage))
                            _language = currentLanguage;
                        else
                            _language = Configuration.Languages[0];
                    }
                    else
                    {
                        _language = "en";
                    }
                }
                return _language; 
            }
            // Values not in the configured list are ignored and the current language is kept.
            set
            {
                if(Configuration.Languages.Contains(value))
                    _language = value;
            }
        }

        /// <summary>
        /// Asks a localized Yes/No question naming the product and version; only Yes returns true.
        /// </summary>
        public bool ConfirmUninstall()
        {
            string question = "Question_Remove";
            DialogResult res = MessageBox.Show(
                Localization.GetString(question, new object[] { Product.DisplayName, Product.DisplayVersion }),
                Localization.GetString(question + "_Caption", new object[] { Product.DisplayName, Product.DisplayVersion }),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            return (res == DialogResult.Yes);
        }
        
        /// <summary>
        /// Имеется ли лицензионное соглашение
        /// </summary>
        public bool LicenceAgreementExists
        {
            // True when a file name is configured, whether or not the file exists on disk.
            get {
                return (Configuration.LicenceAgreementFileName != null && 
                        Configuration.LicenceAgreementFileName != "");
            }
        }

        /// <summary>
        /// Полный путь к лицензионному соглашению
        /// </summary>
        public string LicenceAgreementFilePath
        {
            // The configured name is a format string taking the language, so "Licence_{0}.rtf"
            // with "de" looks for "Licence_de.rtf" beside the executable, then the "en" file; null
            // when neither exists.
            get
            {
                if (Configuration.LicenceAgreementFileName != null)
                {
                    string exeLoc = Assembly.GetExecutingAssembly().Location;
                    string exeFolder = Path.GetDirectoryName(exeLoc);                    
                    
                    string licAgrPath = Path.Combine(exeFolder, String.Format(Configuration.LicenceAgreementFileName, Language));
                    if (File.Exists(licAgrPath))
                        return licAgrPath;

                    // всегда существует английский вариант
                    licAgrPath = Path.Combine(exeFolder, String.Format(Configuration.LicenceAgreementFileName, "en"));
                    if (File.Exists(licAgrPath))
                        return licAgrPath;
                }
                return null;
            }
        }

        /// <summary>
        /// Полный путь для установки продукта
        /// </summary>
        public string ProgramLocation
        {
            get {
                // Default is ProgramFiles\SolutionFolder\ToolFolder\VersionMajorFull when both
                // parameters are non-blank, otherwise ProgramFiles\Solution\DisplayName. An
                // exception while reading the parameters is swallowed and leads to the fallback.
                // The result is made absolute (Program Files may be the current folder, as on
                // Mono), so that a repair from the installed setup folder sees its own files as
                // the targets; it is cached until set.
                if (_programLocation == null)
                {
                    // по умолчанию:
                    string pf = Environment.GetFolderPath(
                        Environment.SpecialFolder.ProgramFiles);

                    string solutionInCADspaceFolder = string.Empty;
                    string productInCADspaceFolder = string.Empty;

                    try
                    {
                        solutionInCADspaceFolder = this.Product.Parameters.GetValue("SolutionFolder");
                        productInCADspaceFolder = this.Product.Parameters.GetValue("ToolFolder");
                    }
                    catch { }

                    if ((!string.IsNullOrWhiteSpace(solutionInCADspaceFolder)) &&
                        (!string.IsNullOrWhiteSpace(productInCADspaceFolder)))
                    {                        
                        pf = Path.Combine(pf, solutionInCADspaceFolder, productInCADspaceFolder, this.Product.VersionMajorFull);
                    }
                    else
                    {
                        pf = Path.Combine(pf, Product.Definition.Solution);
                        pf = Path.Combine(pf, Product.DisplayName);
                    }
                    
                    _programLocation = Path.GetFullPath(pf);
                }
                return _programLocation;
            }
            set { _programLocation = value; }
        }

        /// <summary>
        /// Полный путь для хранения библиотеки в Revit
        /// </summary>
        public string LibraryLocation
        {
            // Same folder rule as ProgramLocation but under the common application data folder,
            // for example "<CommonAppData>\Sol\Tool", and the result is not turned into a full
            // path.
            get
            {
                if (_libraryLocation == null)
                {
                    // по умолчанию:
                    string ladf = Environment.GetFolderPath(
                        Environment.SpecialFolder.CommonApplicationData);

                    string solutionInCADspaceFolder = string.Empty;
                    string productInCADspaceFolder = string.Empty;

                    try
                    {
                        solutionInCADspaceFolder = this.Product.Parameters.GetValue("SolutionFolder");
                        productInCADspaceFolder = this.Product.Parameters.GetValue("ToolFolder");
                    }
                    catch { }

                    if ((!string.IsNullOrWhiteSpace(solutionInCADspaceFolder)) &&
                        (!string.IsNullOrWhiteSpace(productInCADspaceFolder)))
                    {
                        ladf = Path.Combine(ladf, solutionInCADspaceFolder, productInCADspaceFolder, this.Product.VersionMajorFull);
                    }
                    else
                    {
                        ladf = Path.Combine(ladf, Product.Definition.Solution);
                        ladf = Path.Combine(ladf, Product.DisplayName);
                    }
                    _libraryLocation = ladf;
                }
                return _libraryLocation;
            }
            set { _libraryLocation = value; }
        }

        /// <summary>
        /// Дополнительный путь для установки продукта как POST параметр относительно стандартного пути
        /// </summary>
        public string ProductPathAddition
        {
            // The part of the install path below the base folder, always joined with backslashes,
            // for example "SolutionFolder\ToolFolder\<VersionMajorFull>", or
            // "Solution\DisplayName" when either parameter is blank or cannot be read.
            get
            {
                if (_productPathAddition == null)
                {
                    string productPath = Product.Definition.Solution + @"\" + Product.DisplayName;

                    string solutionInCADspaceFolder = string.Empty;
                    string productInCADspaceFolder = string.Empty;

                    try
                    {
                        solutionInCADspaceFolder = this.Product.Parameters.GetValue("SolutionFolder");
                        productInCADspaceFolder = this.Product.Parameters.GetValue("ToolFolder");
                    }
                    catch { }

                    if ((!string.IsNullOrWhiteSpace(solutionInCADspaceFolder)) &&
                        (!string.IsNullOrWhiteSpace(productInCADspaceFolder)))
                    {
                        productPath = solutionInCADspaceFolder + @"\" + productInCADspaceFolder + @"\" + this.Product.VersionMajorFull;
                    }
                    _productPathAddition = productPath;
                }
                return _productPathAddition;
            }
            set { _productPathAddition = value; }
        }

        /// <summary>
        /// Accepts only rooted paths: a new folder passes if its root can be read, while an
        /// existing folder needs a Yes from the user during Install; any other case, including an
        /// exception, shows Error_BadLocation and returns false.
        /// </summary>
        public bool CheckLocation(string path)
        {
            if (Path.IsPathRooted(path))
            {
                if (!Directory.Exists(path))
                {
                    try
                    {
                        string pathRoot = Directory.GetDirectoryRoot(path);
                        string drive = Path.GetPathRoot(path);
                        if (drive!=null)
                            return true;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Only a fresh install asks about an existing folder; repair and uninstall
                    // accept it as is.
                    if (InstallType == InstallType.Install)
                        {
                            DialogResult confim = MessageBox.Show(
                        "The folder:"+Environment.NewLine+Environment.NewLine+path+Environment.NewLine+Environment.NewLine+"already exists. Would you like to install to that folder anyway?",
                                    "Folder Exists", 
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question);

                        return (confim == DialogResult.Yes);
                    }
                        else
                        return true;
                }
            }
            ShowError(Localization.GetString("Error_BadLocation"));
            return false;
        }

        /// <summary>
        /// Matches on Id and on major, minor and build version, taking the major from the
        /// definition; returns the first match or null.
        /// </summary>
        private InstalledPackageBase GetThisProductVersionInstalled(InstalledPackageWithRegistryInfoCollection products)
        {
             IEnumerable<InstalledPackageWithRegistryInfo> foundVersions =
                from p in products
                where p.Id == Product.Definition.Id &&
                p.VersionMajor == Product.Definition.VersionMajor &&
                p.VersionMinor == Product.VersionMinor &&
                p.VersionBuild == Product.VersionBuild
                select p;

            if (foundVersions.Count() > 0)
            {
                    return foundVersions.First();
            }
            return null;
        }

        /// <summary>
        /// Returns false when packages with the same Id and major but a different minor or build
        /// exist, and fills them with one "name   version" line each; returns true with null text
        /// when there are none.
        /// </summary>
        private bool CheckAnotherVersionInstalled(
            InstalledPackageWithRegistryInfoCollection packages,
            out List<InstalledPackageWithRegistryInfo> anotherVersionPackages,
            out string anotherVersions)
        {
            anotherVersions = null;
            anotherVersionPackages=
                (from p in packages
                where p.Id == Product.Definition.Id &&
                p.VersionMajor == Product.Definition.VersionMajor &&
                (p.VersionMinor != Product.VersionMinor ||
                p.VersionBuild != Product.VersionBuild)
                select p).Distinct().ToList();

            if (anotherVersionPackages.Count() > 0)
            {
                anotherVersions = "";
                foreach (InstalledPackageBase package in anotherVersionPackages)
                {
                    anotherVersions += package.DisplayName + @"   " + package.DisplayVersion + Environment.NewLine;
                }
                
                return false;
            }
            else
                return true;
        }
                
        /// <summary>
        /// Finds installed packages of another Id that contain a component with the same Id as one
        /// of this product's components; each such package is listed once in a localized error, and
        /// false is returned.
        /// </summary>
        private bool CheckConflictingProducts(
            InstalledPackageWithRegistryInfoCollection packages, 
            out string errorMessage)        
        {
            errorMessage = null;
            IEnumerable<InstalledPackageWithRegistryInfo> conflictingProducts =
                (from c in Product.Components
                from icip in
                    from ip in packages
                    from ic in ip.InstalledComponents
                    select new
                    {
                        ip = ip,
                        ic = ic                        
                    }
                where icip.ic.Id == c.Definition.Id
                select icip.ip).Distinct();

            IEnumerable<InstalledPackageWithRegistryInfo> conflProducts =
                from cp in conflictingProducts
                where cp.Id != Product.Definition.Id
                select cp;

            if (conflProducts.Count() > 0)
            {
                errorMessage = "";
                foreach (InstalledPackageBase package in conflProducts)
                {
                    errorMessage += package.DisplayName + @"   " + package.DisplayVersion + Environment.NewLine;
                }

                errorMessage = Localization.GetString(
                    "Error_ConflictingProducts", new object[] { Product.DisplayName, Product.DisplayVersion, errorMessage });

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Two optional lists of component ids from the configuration restrict which versions may
        /// sit beside this product. Only packages with the same major are looked at, and an
        /// installed component is compared by its own minor and build; for product x.3.10, a
        /// component at x.3.7 is older and one at x.4.0 is newer.
        /// </summary>
        private bool CheckComponentsOfTheSameVersionOnly(
            InstalledPackageWithRegistryInfoCollection packages,
            out string errorMessage)
        {
            errorMessage = null;
            IEnumerable<InstalledPackageWithRegistryInfo> conflProducts;
            // Порверка на необходимость установки только компонентов одой версии выбранного продукта
            if (this.Configuration.AllowComponentsOfTheSameVersionOnly != null)
            {                
                // With the same-version list, an older component gives the out-of-date error
                // first; newer ones are checked only if no older one is found.
                IEnumerable<InstalledPackageWithRegistryInfo> conflictingOutOfDateProducts =
                from cid in this.Configuration.AllowComponentsOfTheSameVersionOnly
                from cidip in
                    from ip in packages
                    from ic in ip.InstalledComponents
                    select new
                    {
                        cid = cid,            
                        ip = ip,
                        ic = ic,
                    }
                where cidip.ip.VersionMajor == Product.Definition.VersionMajor &&
                cidip.ic.Id == cidip.cid &&                      
                    (cidip.ic.VersionMinor < Product.VersionMinor ||
                    (cidip.ic.VersionMinor == Product.VersionMinor &&
                    cidip.ic.VersionBuild < Product.VersionBuild))
                select cidip.ip;

                conflProducts =
                    (from cop in conflictingOutOfDateProducts
                    select cop).Distinct();

                if (conflProducts.Count() > 0)
                {
                    errorMessage = "";
                    foreach (InstalledPackageBase package in conflProducts)
                    {
                        errorMessage += package.DisplayName + @"   " + package.DisplayVersion + Environment.NewLine;
                    }
                    errorMessage = Localization.GetString(
                        "Error_ConflictingOutOfDateProducts", new object[] { Product.DisplayName, Product.DisplayVersion, errorMessage });

                    return false;
                }

                // Same join as above, with the comparison reversed, to find installed components
                // newer than this product.
                IEnumerable<InstalledPackageWithRegistryInfo> conflictingNewerProducts =
                from cid in this.Configuration.AllowComponentsOfTheSameVersionOnly
                from cidip in
                    from ip in packages
                    from ic in ip.InstalledComponents
                    select new
                    {
                        cid = cid,
                        ip = ip,
                        ic = ic,
                    }
                where cidip.ip.VersionMajor == Product.Definition.VersionMajor &&
                      cidip.ic.Id == cidip.cid &&                      
                    (cidip.ic.VersionMinor > Product.VersionMinor ||
                    (cidip.ic.VersionMinor == Product.VersionMinor &&
                    cidip.ic.VersionBuild > Product.VersionBuild))
                select cidip.ip;

                conflProducts=
                    (from cop in conflictingNewerProducts
                    select cop).Distinct();

                if (conflProducts.Count() > 0)
                {
                    errorMessage = "";
                    foreach (InstalledPackageBase package in conflProducts)
                    {
                        errorMessage +=
                        package.DisplayName + @"   " + package.DisplayVersion + Environment.NewLine;
                    }
                    errorMessage = Localization.GetString(
                        "Error_ConflictingNewerProducts", new object[] { Product.DisplayName, Product.DisplayVersion, errorMessage });

                    return false;
                }
            }

            // Порверка на необходимость установки только компонентов одой и более поздней версии выбранного продукта
            if (this.Configuration.AllowComponentsOfTheSameOrNewerVersionOnly != null)
            {
                // With the same-or-newer list, only older components are refused, and they give
                // the same out-of-date message.
                IEnumerable<InstalledPackageWithRegistryInfo> conflictingNewerOrSameProducts =
                from cid in this.Configuration.AllowComponentsOfTheSameOrNewerVersionOnly
                from cidip in
                    from ip in packages
                    from ic in ip.InstalledComponents
                    select new
                    {
                        cid = cid,
                        ip = ip,
                        ic = ic,
                    }
                where cidip.ip.VersionMajor == Product.Definition.VersionMajor &&
                      cidip.ic.Id == cidip.cid &&
                    (cidip.ic.VersionMinor < Product.VersionMinor ||
                    (cidip.ic.VersionMinor == Product.VersionMinor &&
                    cidip.ic.VersionBuild < Product.VersionBuild))
                select cidip.ip;

                conflProducts =
                    (from cop in conflictingNewerOrSameProducts
                    select cop).Distinct();

                if (conflProducts.Count() > 0)
                {
                    errorMessage = "";
                    foreach (InstalledPackageBase package in conflProducts)
                    {
                        errorMessage += package.DisplayName + @"   " + package.DisplayVersion + Environment.NewLine;
                    }
                    errorMessage = Localization.GetString(
                        "Error_ConflictingOutOfDateProducts", new object[] { Product.DisplayName, Product.DisplayVersion, errorMessage });

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds InstallToRevitProducts from detected Revit products whose ident is in the
        /// configuration. If none match, the error lists the names of the configured Revit
        /// products, one per line, looked up from the known definitions, so the user sees what to
        /// install first.
        /// </summary>
        private bool GetInstallToRevitProducts(out string errorMessage)
        {
            errorMessage = null;
            InstallToRevitProducts = new Tallenex.RevitProducts.RevitProducts();
                        
            foreach (RevitProduct product in RevitProducts)
            {
                if (Configuration.RevitProducts.Contains(product.Definition.Ident))
                {
                    InstallToRevitProducts.Add(product);
                }
            }

            if (InstallToRevitProducts.Count == 0)
            {
                RevitProductDefinitions revitProductDefinitions = InstalledRevitProductsAnalizer.GetRevitProductDefinitions();

                string revitProductNames = "";
                RevitProductDefinitions revit;
                foreach (RevitProductIdent pident in Configuration.RevitProducts)
                {
                    revit = revitProductDefinitions.FilterByIdent(pident);
                    if (revit != null && revit.Count > 0)
                    {
                        revitProductNames = revitProductNames + revit[0].Name + Environment.NewLine;
                    }
                }
                
                errorMessage = Localization.GetString(
                    "Error_NoRevitsFound", new object[] { 
                    Product.DisplayName, 
                    Product.DisplayVersion, 
                    revitProductNames });

                return false;
            }
            else
            {
                return true;
            }            
        }
        
        /// <summary>
        /// Событие возникающее при завершении установки\удаления
        /// </summary>
        public event InstallCompletedDelegate InstallCompleted;
        /// <summary>
        /// Progress from the worker, raised on the UI control's thread when a control was given to
        /// StartAsyncInstall.
        /// </summary>
        public event InstallProgressDelegate InstallProgress;
        
        /// <summary>
        /// Outcome of the last asynchronous run, or Undefined before any has started.
        /// </summary>
        public InstallResult AsyncInstallResult
        {
            get
            {
                if (_installer != null)
                {
                    return _installer.Result;
                }
                else
                {
                    return InstallResult.Undefined;                    
                }
            }
        }

        /// <summary>
        /// Pause, resume and cancel only set flags on the running installer, and do nothing before
        /// StartAsyncInstall.
        /// </summary>
        public void PauseAsyncInstall()
        {
            if (_installer != null)
            {
                _installer.Pause = true;
            }
        }

        public void ResumeAsyncInstall()
        {
            if (_installer != null)
            {
                _installer.Pause = false;
            }
        }

        public void CancelAsyncInstall()
        {
            if (_installer != null)
            {
                _installer.Cancel = true;
            }
        }

        public string AsyncInstallErrorMessage
        {
            get
            {
                if (_installer != null)
                {
                    return _installer.ErrorMessage;
                }
                else
                {
                    return null;
                }
            }
        }

        public InstallType AsyncInstallType
        {
            get
            {
                if (_installer != null)
                {
                    return _installer.InstallType;
                }
                else
                {
                    return InstallType.Undefined;
                }
            }
        }
        
        /// <summary>
        /// Starts a new AsyncInstaller on a fresh thread with the current install type; with wait
        /// set, the caller blocks until it ends, so progress marshalled through Invoke to the
        /// caller's own thread would wait on the join.
        /// </summary>
        public void StartAsyncInstall(Control uiControl, bool wait)
        {
            _asyncInstallUiControl = uiControl;

            _installer = new AsyncInstaller(this);
            _installer.InstallType = this.InstallType;
            _installer.InstallProgress += new AsyncInstaller.InstallProgressDelegate(AsyncInstaller_InstallProgressThreadedBringToMainThread);
            _installer.InstallCompleted += new AsyncInstaller.InstallCompletedDelegate(AsyncInstaller_InstallCompletedThreadedBringToMainThread);

            Thread thread = new Thread(new ThreadStart(_installer.Start));
            thread.Start();
            if (wait)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// Reuses the installer from StartAsyncInstall, so that must have run first; clearing Pause
        /// and Cancel lets the rollback run even after a cancelled install.
        /// </summary>
        public void StartAsyncRollBack(bool wait)
        {
            _installer.Pause = false;
            _installer.Cancel = false;
            _installer.InstallType = InstallType.RollBack;
            Thread thread = new Thread(new ThreadStart(_installer.Start));
            thread.Start();
            if (wait)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// Called on the worker thread; when a control needs it, the method re-invokes itself
        /// through Control.Invoke, which blocks the worker until the UI thread has raised
        /// InstallCompleted.
        /// </summary>
        void AsyncInstaller_InstallCompletedThreadedBringToMainThread()
        {
            if (_asyncInstallUiControl != null && _asyncInstallUiControl.InvokeRequired)
            {
                _asyncInstallUiControl.Invoke(new InstallCompletedDelegate(AsyncInstaller_InstallCompletedThreadedBringToMainThread));
            }
            else
            {
                if (this.InstallCompleted != null)
                {
                    this.InstallCompleted();
                }
            }
        }       
        
        /// <summary>
        /// Same self re-invocation as the completion handler, passing status and progress through
        /// the Invoke argument array.
        /// </summary>
        void AsyncInstaller_InstallProgressThreadedBringToMainThread(string status, int proc)
        {
            if (_asyncInstallUiControl != null && _asyncInstallUiControl.InvokeRequired)
            {
                _asyncInstallUiControl.Invoke(new InstallProgressDelegate(AsyncInstaller_InstallProgressThreadedBringToMainThread), new object[] { status, proc });
            }
            else
            {
                if (this.InstallProgress != null)
                {
                    this.InstallProgress(status, proc);
                }
            }
        }
        
        /// <summary>
        /// The message is always written to the memory log before it is shown to the user.
        /// </summary>
        public void ShowError(string message)
        {
            CommonMemLog.WriteLine(this.GetType().ToString() + ".ShowError('" + message + "').");
            if (NoInterface)
            {
                Console.WriteLine(Localization.GetString("Error_Caption")+": "+message);
            }
            else
            {
                MessageBox.Show(message, Localization.GetString("Error_Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes and starts a batch file that finishes an uninstall. It must run after the
        /// installer has filled NotDeletedFiles and Info.UsedRootFolders.
        /// </summary>
        public void DeleteUnDeletedFilesAndFolders()
        {
            StringBuilder bat = new StringBuilder();

            bat.AppendLine(@":START");
            foreach (string path in _installer.NotDeletedFiles)
            {
                // After each DEL the batch jumps back to START while the file still exists, so it
                // keeps retrying the whole list until every locked file is gone.
                bat.AppendLine(@"DEL /F /Q """+path+@"""");
                bat.AppendLine(@"IF EXIST """ + path + @""" GOTO START");
            }

            // Sorting and then reversing puts child folders before their parents, for example
            // "C:\A\B" before "C:\A", because RMDIR without /S removes only empty folders.
            _installer.Info.UsedRootFolders.Sort();
            _installer.Info.UsedRootFolders.Reverse();
            foreach (string dir in _installer.Info.UsedRootFolders)
            {
                bat.AppendLine(@"RMDIR /Q """ + dir + @"""");
            }
            
            // The batch is placed above the product folder: for "C:\PF\Sol\Tool" the parent
            // "C:\PF\Sol" ends with the solution name, so "C:\PF" is used.
            string productGrandFolder = Path.GetDirectoryName(this.ProgramLocation);
            if (productGrandFolder.EndsWith(Path.DirectorySeparatorChar + this.Product.Definition.Solution))
            {
                productGrandFolder = Path.GetDirectoryName(productGrandFolder);
            }
            string batFilePath = Path.Combine(
                productGrandFolder,
                Product.Definition.Solution + "-" + Product.DisplayName + "-UninstallSelfDelete.bat");
            // The last command deletes the batch file itself.
            bat.AppendLine(@"DEL /F /Q """ + batFilePath + @"""");
            File.WriteAllText(batFilePath, bat.ToString());

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            // The drive root is used as the working folder so the batch's current directory is not
            // inside a folder it removes.
            processStartInfo.WorkingDirectory = Directory.GetDirectoryRoot(this.ProgramLocation);
            processStartInfo.FileName = batFilePath;

            Process.Start(processStartInfo);
        }
    }
}
