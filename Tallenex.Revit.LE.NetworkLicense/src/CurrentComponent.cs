/*
 * Resolves this add-in's component when any member of the class is first used. It looks the
 * component up by CurrentComponentId.Id in the package loaded by CurrentPackage, then finds the
 * matching installed component and sets ProgramDataFolder to its program location plus "Data". Any
 * missing piece throws from the static constructor, so .NET reports a TypeInitializationException
 * and the class stays unusable for the rest of the process. SetBitmapForMainButton puts the
 * built-in icon on the ribbon button and replaces it with an image file named by the component's
 * "ImageFileName" parameter when that file exists beside the assembly.
 */
using System;
using System.IO;
using Tallenex.Products.Licence;
using Tallenex.Products;
using Tallenex.Revit.Menu;
using Tallenex.Revit.LE.NetworkLicense.Commands;

namespace Tallenex.Revit.LE.NetworkLicense
{
    class CurrentComponent
    {

        /// <summary>
        /// For efficiency, define these static properties
        /// </summary>
        public static Tallenex.Products.Component Component;
        public static Tallenex.Products.InstalledComponent InstalledComponent;


        public static string ProgramDataFolder;


        /// <summary>
        /// constructor
        /// </summary>
        static CurrentComponent()
        {
            // get the main package
            if (CurrentPackage.Package == null)
            {
                // Reading CurrentPackage.Package first runs CurrentPackage's own static
                // constructor, which loads the package.
                throw new Exception("Failed to load product information for software '" + CurrentComponentId.Id + "')");

            }

            // The component is defined in the product
            Component = CurrentPackage.Package.Components.GetComponent(CurrentComponentId.Id);

            if (Component == null)
            {

                // The product definition id is included in the message so the package that was
                // searched can be identified.
                throw new Exception("Software '" + CurrentComponentId.Id + "' not found in product '" + CurrentPackage.Package.Definition.Id + "')");

            }

            // get the installed product
            if (CurrentPackage.InstalledPackage == null)
            {
                // The component is found in the product definition, but it also needs installed
                // data, which provides the program location used below.
                throw new Exception("Failed to load installed product information for software '" + CurrentComponentId.Id + "')");

            }
            // Installationed product component
            InstalledComponent = CurrentPackage.InstalledPackage.InstalledComponents.GetInstalledComponent(CurrentComponentId.Id);

            if (InstalledComponent == null)
            {
                // The installed package id is used in the message here, not the product definition
                // id.
                throw new Exception("Installed Software '" + CurrentComponentId.Id + "' not found in product '" + CurrentPackage.InstalledPackage.Id + "')");
            }

            // Default location of PRogram ProgramDataFolder folder

            ProgramDataFolder = Path.Combine(InstalledComponent.ProgramLocation, "Data");
        }


        #region utilities
        /// <summary>
        /// Set builtin bitmap for main button
        /// </summary>
        internal static void SetBitmapForMainButton(DropDownButton mainButton)
        {

            // The built-in icon is set first, so if any step below fails or finds nothing, the
            // button keeps it.
            mainButton.LargeImage = Properties.Resources.licence_32;

            try
            {
                string commandFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string commandFolder = Path.GetDirectoryName(commandFilePath);

                // file that is linked to button
                string commandBitmapFileName = CurrentComponent.Component.Parameters.GetValue("ImageFileName");

                // Without the parameter the default icon stays.
                if (commandBitmapFileName != null)
                {

                    // The file name is resolved against the folder of the running assembly; with
                    // the assembly in folder F and the value "icon.png", the path is F\icon.png.
                    string commandBitmapFilePath = Path.Combine(commandFolder, commandBitmapFileName);

                    if (File.Exists(commandBitmapFilePath))
                    {

                        // A file that exists but cannot be read as an image throws, and the empty
                        // catch leaves the built-in icon in place.
                        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(commandBitmapFilePath);
                        mainButton.LargeImage = bitmap;
                    }
                }

            }
            catch
            {

            }
        }
        #endregion

    }
}
