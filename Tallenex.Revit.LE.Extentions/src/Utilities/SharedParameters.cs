using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class SharedParameters
    {
        public static string evbeVikSharedFile = "T4R_SharedParameters.txt";

        public class Definition
        {
            public string Name;
            public ParameterType ParameterType;
            public CategorySet Categories;
            public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.INVALID;
            public bool TypeBinded;
            public bool Visible;
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories) : this(Name, ParameterType, Categories, BuiltInParameterGroup.INVALID, true, false) { }
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories, bool Visible) : this(Name, ParameterType, Categories, BuiltInParameterGroup.INVALID, Visible, false) { }
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories, BuiltInParameterGroup ParameterGroup) : this(Name, ParameterType, Categories, ParameterGroup, true, false) { }
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories, BuiltInParameterGroup ParameterGroup, bool Visible, bool TypeBinded)
            {
                this.Name = Name;
                this.ParameterType = ParameterType;
                this.Categories = Categories;
                this.ParameterGroup = ParameterGroup;
                this.Visible = Visible;
                this.TypeBinded = TypeBinded;
            }
        }

        public static List<string> ExistingParametersList;
        public static List<string> NotCreatedParameters;

        public static string ErrorMessage = "";
        public static string CreatedParameters = string.Empty;
        public static string ExistingParameters = string.Empty;

        public static void CreateSharedParameters(Document document, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, bool DeleteIfExistSharedParametersFile)
        {
            CreatedParameters = string.Empty;
            ExistingParameters = string.Empty;

            #region Находим или создаем группу параметров

            DefinitionFile file = null;

            file = AccessOrCreateExternalSharedParameterFile(document.Application, FileName, DeleteIfExistSharedParametersFile); // Вызов метода создания SharedParameterFile

            if (file == null)
                return; //check for a valid definition file

            DefinitionGroups Groups = file.Groups;
            DefinitionGroup myGroup = Groups[GroupName];

            if (myGroup == null)
                myGroup = Groups.Create(GroupName);

            #endregion

            #if(true)

            Dictionary<string, CategorySet> existingCategories = new Dictionary<string, CategorySet>();
            Dictionary<string, CategorySet> existingCategories2 = new Dictionary<string, CategorySet>();
            Dictionary<string, Dictionary<int, InstanceBinding>> existingInstanceBindings = new Dictionary<string, Dictionary<int, InstanceBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> existingInstanceDefinitions = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.TypeBinding>> existingTypeBindings = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.TypeBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> existingTypeDefinitions = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            foreach (Definition p in paramDefs.Values)
            {
                if (!p.TypeBinded)
                {
                    existingCategories[p.Name] = new CategorySet();
                    existingInstanceBindings[p.Name] = new Dictionary<int, InstanceBinding>();
                    existingInstanceDefinitions[p.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
                else
                {
                    existingCategories2[p.Name] = new CategorySet();
                    existingTypeBindings[p.Name] = new Dictionary<int, TypeBinding>();
                    existingTypeDefinitions[p.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
            }

            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var binding = (Autodesk.Revit.DB.Binding)iter.Current;
                Autodesk.Revit.DB.Definition definition = iter.Key;
                string paramName = definition.Name;
                if (paramDefs.ContainsKey(paramName))
                {
                    if (binding is InstanceBinding && existingCategories.ContainsKey(paramName))
                    {
                        InstanceBinding iBinding = (InstanceBinding)binding;
                        foreach (Category c in iBinding.Categories)
                        {
                            if (!existingCategories[paramName].Contains(c))
                                existingCategories[paramName].Insert(c);
                        }
                        existingInstanceBindings[paramName][existingInstanceBindings[paramName].Count] = iBinding;
                        existingInstanceDefinitions[paramName][existingInstanceDefinitions[paramName].Count] = definition;
                    }
                    else if (binding is TypeBinding && existingCategories2.ContainsKey(paramName))
                    {
                        TypeBinding tBinding = (TypeBinding)binding;
                        foreach (Category c in tBinding.Categories)
                        {
                            if (!existingCategories2[paramName].Contains(c))
                                existingCategories2[paramName].Insert(c);
                        }
                        existingTypeBindings[paramName][existingTypeBindings[paramName].Count] = tBinding;
                        existingTypeDefinitions[paramName][existingTypeDefinitions[paramName].Count] = definition;
                    }
                }
            }

            foreach (Definition definition in paramDefs.Values)
            {
                if (!definition.TypeBinded)
                {
                    if (existingInstanceBindings[definition.Name].Count > 0)
                    {
                        if (existingInstanceDefinitions[definition.Name][0].ParameterType != (definition.ParameterType))
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterExistsWrongType") + System.Environment.NewLine
                                + Localization.GetString("messageSharedParameterType") + System.Environment.NewLine
                                + Localization.GetString("messageDeleteSharedParameter"), definition.Name, definition.ParameterType.ToString()), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            continue;
                        }
                        else
                        {
                            bool needToReport = false;
                            string needToAdd = "";
                            foreach (Category c in definition.Categories)
                            {
                                if (!existingCategories[definition.Name].Contains(c))
                                {
                                    needToAdd += c.Name + System.Environment.NewLine;
                                    needToReport = true;
                                }
                            }

                            if (needToReport)
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageUnableToAddCategories") + System.Environment.NewLine
                                    + Localization.GetString("messageSharedParameterExists") + System.Environment.NewLine
                                    + Localization.GetString("messageDeleteSharedParameteeRerun") + System.Environment.NewLine
                                    + "{1}", definition.Name, needToAdd), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                continue;
                            }
                            ExistingParameters += " - " + definition.Name + "\n";
                        }
                    }
                    else
                    {
                        Autodesk.Revit.DB.Definition def = myGroup.Definitions[definition.Name];

                        if (def == null)
                        {
                            myGroup.Definitions.Create(definition.Name, definition.ParameterType, definition.Visible);
                            def = myGroup.Definitions[definition.Name];
                        }

                        InstanceBinding newIB = document.Application.Create.NewInstanceBinding(definition.Categories);

                        document.ParameterBindings.Insert(def, newIB, definition.ParameterGroup);
                        CreatedParameters += " - " + definition.Name + "\n";
                    }
                }
            }

            foreach (Definition definition in paramDefs.Values)
            {
                if (definition.TypeBinded)
                {
                    if (existingTypeBindings[definition.Name].Count > 0)
                    {
                        if (existingTypeDefinitions[definition.Name][0].ParameterType != (definition.ParameterType))
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterExistsWrongType") + System.Environment.NewLine
                                + Localization.GetString("messageSharedParameterType") + System.Environment.NewLine
                                + Localization.GetString("messageDeleteSharedParameter"), definition.Name, definition.ParameterType.ToString()), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            continue;
                        }
                        else
                        {
                            bool needToReport = false;
                            string needToAdd = "";
                            foreach (Category c in definition.Categories)
                            {
                                if (!existingCategories2[definition.Name].Contains(c))
                                {
                                    needToAdd += c.Name + System.Environment.NewLine;
                                    needToReport = true;
                                }
                            }

                            if (needToReport)
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageUnableToAddCategories") + System.Environment.NewLine
                                    + Localization.GetString("messageSharedParameterExists") + System.Environment.NewLine
                                    + Localization.GetString("messageDeleteSharedParameteeRerun") + System.Environment.NewLine
                                    + "{1}", definition.Name, needToAdd), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                continue;
                            }
                            ExistingParameters += " - " + definition.Name + "\n";
                        }
                    }
                    else
                    {
                        Autodesk.Revit.DB.Definition def = myGroup.Definitions[definition.Name];

                        if (def == null)
                        {
                            myGroup.Definitions.Create(definition.Name, definition.ParameterType, definition.Visible);
                            def = myGroup.Definitions[definition.Name];
                        }

                        TypeBinding newIB = document.Application.Create.NewTypeBinding(definition.Categories);

                        document.ParameterBindings.Insert(def, newIB, definition.ParameterGroup);
                        CreatedParameters += " - " + definition.Name + "\n";
                    }
                }
            }
            #endif
        }

        public static void CreateSharedParametersNew(Document document,
            string FileName, string GroupName,
            Dictionary<string, Definition> paramDefs,
            bool DeleteIfExistSharedParametersFile, bool UseCommonFileForTools = false, bool fileNameIsFullPath = false)
        {
            CreatedParameters = string.Empty;
            ExistingParameters = string.Empty;
            ErrorMessage = string.Empty;
            #region Находим или создаем группу параметров

            DefinitionFile file = null;

            file = AccessOrCreateExternalSharedParameterFile(document.Application, FileName, DeleteIfExistSharedParametersFile, UseCommonFileForTools, fileNameIsFullPath); // Вызов метода создания SharedParameterFile

            if (file == null)
                return; //check for a valid definition file

            DefinitionGroups Groups = file.Groups;
            DefinitionGroup myGroup = Groups[GroupName];

            if (myGroup == null)
                myGroup = Groups.Create(GroupName);

            #endregion

            #if(true)

            Dictionary<string, CategorySet> existingCategories = new Dictionary<string, CategorySet>();
            Dictionary<string, CategorySet> existingCategories2 = new Dictionary<string, CategorySet>();
            Dictionary<string, Dictionary<int, InstanceBinding>> existingInstanceBindings = new Dictionary<string, Dictionary<int, InstanceBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> existingInstanceDefinitions = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.TypeBinding>> existingTypeBindings = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.TypeBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> existingTypeDefinitions = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            foreach (Definition p in paramDefs.Values)
            {
                if (!p.TypeBinded)
                {
                    existingCategories[p.Name] = new CategorySet();
                    existingInstanceBindings[p.Name] = new Dictionary<int, InstanceBinding>();
                    existingInstanceDefinitions[p.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
                else
                {
                    existingCategories2[p.Name] = new CategorySet();
                    existingTypeBindings[p.Name] = new Dictionary<int, TypeBinding>();
                    existingTypeDefinitions[p.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
            }

            Dictionary<string,ParameterBindingInformation> bindings = new Dictionary<string, ParameterBindingInformation>();
            
            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var binding = (Autodesk.Revit.DB.Binding)iter.Current;
                Autodesk.Revit.DB.Definition definition = iter.Key;
                string paramName = definition.Name;

                if (!bindings.ContainsKey(paramName))
                    bindings.Add(paramName, new ParameterBindingInformation(binding, definition));

                if (paramDefs.ContainsKey(paramName))
                {
                    if (binding is InstanceBinding)
                    {
                        InstanceBinding iBinding = (InstanceBinding)binding;
                        foreach (Category c in iBinding.Categories)
                        {
                            if ((existingCategories.ContainsKey(paramName)) && (!existingCategories[paramName].Contains(c)))
                                existingCategories[paramName].Insert(c);
                            else if (!existingCategories.ContainsKey(paramName))
                            {
                                existingCategories.Add(paramName, new CategorySet());
                                existingCategories[paramName].Insert(c);
                            }
                        }

                        if (existingInstanceBindings.ContainsKey(paramName))
                            existingInstanceBindings[paramName][existingInstanceBindings[paramName].Count] = iBinding;
                        else
                        {
                            existingInstanceBindings.Add(paramName, new Dictionary<int, Autodesk.Revit.DB.InstanceBinding>());
                            existingInstanceBindings[paramName][existingInstanceBindings[paramName].Count] = iBinding;
                        }

                        if (existingInstanceDefinitions.ContainsKey(paramName))
                            existingInstanceDefinitions[paramName][existingInstanceDefinitions[paramName].Count] = definition;
                        else
                        {
                            existingInstanceDefinitions.Add(paramName, new Dictionary<int, Autodesk.Revit.DB.Definition>());
                            existingInstanceDefinitions[paramName][existingInstanceDefinitions[paramName].Count] = definition;
                        }
                    }
                    else if (binding is TypeBinding)
                    {
                        TypeBinding tBinding = (TypeBinding)binding;
                        foreach (Category c in tBinding.Categories)
                        {
                            if ((existingCategories2.ContainsKey(paramName)) && (!existingCategories2[paramName].Contains(c)))
                                existingCategories2[paramName].Insert(c);
                            else if (!existingCategories2.ContainsKey(paramName))
                            {
                                existingCategories2.Add(paramName, new CategorySet());
                                existingCategories2[paramName].Insert(c);
                            }
                        }
                        if (existingTypeBindings.ContainsKey(paramName))
                            existingTypeBindings[paramName][existingTypeBindings[paramName].Count] = tBinding;
                        else
                        {
                            existingTypeBindings.Add(paramName, new Dictionary<int, Autodesk.Revit.DB.TypeBinding>());
                            existingTypeBindings[paramName][existingTypeBindings[paramName].Count] = tBinding;
                        }

                        if (existingTypeDefinitions.ContainsKey(paramName))
                            existingTypeDefinitions[paramName][existingTypeDefinitions[paramName].Count] = definition;
                        else
                        {
                            existingTypeDefinitions.Add(paramName, new Dictionary<int, Autodesk.Revit.DB.Definition>());
                            existingTypeDefinitions[paramName][existingTypeDefinitions[paramName].Count] = definition;
                        }
                    }
                }
            }

            foreach (Definition definition in paramDefs.Values)
            {
                if (!definition.TypeBinded)
                {
                    if (existingInstanceBindings[definition.Name].Count > 0)
                    {
                        try
                        {
                            if (existingInstanceDefinitions[definition.Name][0].ParameterType != (definition.ParameterType))
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterExistsWrongType") + System.Environment.NewLine
                                    + Localization.GetString("messageSharedParameterType") + System.Environment.NewLine
                                    + Localization.GetString("messageDeleteSharedParameter"), definition.Name, definition.ParameterType.ToString()), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                continue;
                            }
                            else
                            {
                                bool needToReport = false;
                                string needToAdd = "";
                                foreach (Category c in definition.Categories)
                                {
                                    if (!existingCategories[definition.Name].Contains(c))
                                    {
                                        if (bindings.ContainsKey(definition.Name)) // Параметр уже существует и его надо добавить в категорию, если его нет в данной категории
                                        {
                                            if (bindings[definition.Name].BindingType is InstanceBinding) // Если это параметр в экземпляре
                                            {
                                                try
                                                {
                                                    Autodesk.Revit.DB.Binding binding = bindings[definition.Name].BindingType;
                                                    Autodesk.Revit.DB.Definition definitionInfo = bindings[definition.Name].DefinitionInfo;
                                                    InstanceBinding iBinding = (InstanceBinding) binding;
                                                    iBinding.Categories.Insert(c);

                                                    document.ParameterBindings.ReInsert(definitionInfo, binding);
                                                    continue;
                                                }
                                                catch (Exception ex)
                                                {
                                                    needToAdd += c.Name + System.Environment.NewLine;
                                                    MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    needToReport = true;
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                needToAdd += c.Name + System.Environment.NewLine;
                                                MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterDifferensBinding"), definition.Name, Localization.GetString("globalCaptionInstanceBinding"), Localization.GetString("globalCaptionTypeBinding"), c.Name), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        }
                                        else needToReport = true;
                                    }
                                }

                                if (needToReport)
                                {
                                    MessageBox.Show(string.Format(Localization.GetString("messageUnableToAddCategories") + System.Environment.NewLine
                                        + Localization.GetString("messageSharedParameterExists") + System.Environment.NewLine
                                        + Localization.GetString("messageDeleteSharedParameteeRerun") + System.Environment.NewLine
                                        + "{1}", definition.Name, needToAdd), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    continue;
                                }
                                ExistingParameters += " - " + definition.Name + "\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            #region Обработка исключения

                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                ErrorMessage += "\n";
                            ErrorMessage += ex.Message;
                            DebugUtilities.WriteLine("Shared parameters creation - ", ex);

                            #endregion
                        }
                    }
                    else
                    {
                        try 
	                    {	        
		                    Autodesk.Revit.DB.Definition def = myGroup.Definitions[definition.Name];

                            if ((def != null) && (!def.Name.Equals(definition.Name)))
                                def = null;

                            if (def == null)
                            {
                                foreach (Autodesk.Revit.DB.Definition d in myGroup.Definitions)
                                    if ((d != null) && (d.Name.Equals(definition.Name)))
                                    {
                                        def = d;
                                        break;
                                    }
                            }

                            if (def == null)
                            {
                                myGroup.Definitions.Create(definition.Name, definition.ParameterType, definition.Visible);

                                foreach (Autodesk.Revit.DB.Definition d in myGroup.Definitions)
                                    if ((d != null) && (d.Name.Equals(definition.Name)))
                                    {
                                        def = d;
                                        break;
                                    }
                            }

                            if (def != null)
                            {
                                InstanceBinding newIB = document.Application.Create.NewInstanceBinding(definition.Categories);

                                document.ParameterBindings.Insert(def, newIB, definition.ParameterGroup);
                                CreatedParameters += " - " + definition.Name + "\n";
                            }
	                    }
	                    catch (Exception ex)
	                    {
            				
		                    #region Обработка исключения

                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                ErrorMessage += "\n";
                            ErrorMessage += ex.Message;
                            DebugUtilities.WriteLine("Shared parameters creation - ", ex);

                            #endregion
	                    }
                    }
                }
            }

            foreach (Definition definition in paramDefs.Values)
            {
                if (definition.TypeBinded)
                {
                    if (existingTypeBindings[definition.Name].Count > 0)
                    {
                        try
                        {
                            if (existingTypeDefinitions[definition.Name][0].ParameterType != (definition.ParameterType))
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterExistsWrongType") + System.Environment.NewLine
                                    + Localization.GetString("messageSharedParameterType") + System.Environment.NewLine
                                    + Localization.GetString("messageDeleteSharedParameter"), definition.Name, definition.ParameterType.ToString()), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                continue;
                            }
                            else
                            {
                                bool needToReport = false;
                                string needToAdd = "";
                                foreach (Category c in definition.Categories)
                                {
                                    if (!existingCategories2[definition.Name].Contains(c))
                                    {
                                        if (bindings.ContainsKey(definition.Name)) // Параметр уже существует и его надо добавить в категорию, если его нет в данной категории
                                        {
                                            if (bindings[definition.Name].BindingType is TypeBinding) // Если это параметр в типе
                                            {
                                                try
                                                {
                                                    Autodesk.Revit.DB.Binding binding = bindings[definition.Name].BindingType;
                                                    Autodesk.Revit.DB.Definition definitionInfo = bindings[definition.Name].DefinitionInfo;
                                                    TypeBinding iBinding = (TypeBinding)binding;
                                                    iBinding.Categories.Insert(c);

                                                    document.ParameterBindings.ReInsert(definitionInfo, binding);
                                                    continue;
                                                }
                                                catch (Exception ex)
                                                {
                                                    needToAdd += c.Name + System.Environment.NewLine;
                                                    MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    needToReport = true;
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                needToAdd += c.Name + System.Environment.NewLine;
                                                MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterDifferensBinding"), definition.Name, Localization.GetString("globalCaptionInstanceBinding"), Localization.GetString("globalCaptionTypeBinding"), c.Name), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        }
                                        else needToReport = true;
                                    }
                                }

                                if (needToReport)
                                {
                                    MessageBox.Show(string.Format(Localization.GetString("messageUnableToAddCategories") + System.Environment.NewLine
                                        + Localization.GetString("messageSharedParameterExists") + System.Environment.NewLine
                                        + Localization.GetString("messageDeleteSharedParameteeRerun") + System.Environment.NewLine
                                        + "{1}", definition.Name, needToAdd), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    continue;
                                }
                                ExistingParameters += " - " + definition.Name + "\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            #region Обработка исключения

                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                ErrorMessage += "\n";
                            ErrorMessage += ex.Message;
                            DebugUtilities.WriteLine("Shared parameters creation - ", ex);

                            #endregion
                        }
                    }
                    else
                    {
                        try
                        {
                            Autodesk.Revit.DB.Definition def = myGroup.Definitions[definition.Name];

                            if ((def != null) && (!def.Name.Equals(definition.Name)))
                                def = null;

                            if (def == null)
                            {
                                foreach (Autodesk.Revit.DB.Definition d in myGroup.Definitions)
                                    if ((d != null) && (d.Name.Equals(definition.Name)))
                                    {
                                        def = d;
                                        break;
                                    }
                            }

                            if (def == null)
                            {
                                myGroup.Definitions.Create(definition.Name, definition.ParameterType, definition.Visible);

                                foreach (Autodesk.Revit.DB.Definition d in myGroup.Definitions)
                                    if ((d != null) && (d.Name.Equals(definition.Name)))
                                    {
                                        def = d;
                                        break;
                                    }
                            }

                            if (def != null)
                            {
                                TypeBinding newIB = document.Application.Create.NewTypeBinding(definition.Categories);

                                document.ParameterBindings.Insert(def, newIB, definition.ParameterGroup);
                                CreatedParameters += " - " + definition.Name + "\n";
                            }
                        }
                        catch (Exception ex)
                        {

                            #region Обработка исключения

                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                ErrorMessage += "\n";
                            ErrorMessage += ex.Message;
                            DebugUtilities.WriteLine("Shared parameters creation - ", ex);

                            #endregion
                        }
                    }
                }
            }
            #endif
        }

        public static DefinitionFile AccessOrCreateExternalSharedParameterFile(Autodesk.Revit.ApplicationServices.Application application,
            string SharedParameterFileName, bool DeleteIfExist, bool UseCommonFileForTools = false, bool fileNameIsFullPath = false)
        {
            DefinitionFile file = null;
            
            string FileName = "";

            if (fileNameIsFullPath)
                FileName = SharedParameterFileName;
            else if (UseCommonFileForTools)
                FileName = ApplicationData.GetFileNameInToolsFolder(evbeVikSharedFile, false);
            else FileName = ApplicationData.GetFileName(SharedParameterFileName, DeleteIfExist);

            if (!File.Exists(FileName))
            {
                File.WriteAllText(FileName, string.Empty, Encoding.Unicode);
            }

            application.SharedParametersFilename = (FileName);
            file = application.OpenSharedParameterFile();

            return file;
        }

        public static void CheckSharedParameters(Document document, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, bool DeleteIfExistSharedParametersFile, bool UseCommonFileForTools = false)
        {
            #if(true)

            ErrorMessage = "";
            ExistingParametersList = new List<string>();
            NotCreatedParameters = new List<string>();
            #region Находим или создаем группу параметров

            DefinitionFile file = null;

            file = AccessOrCreateExternalSharedParameterFile(document.Application, FileName, DeleteIfExistSharedParametersFile, UseCommonFileForTools); // Вызов метода создания SharedParameterFile

            if (file == null)
                return; //check for a valid definition file

            DefinitionGroups Groups = file.Groups;
            DefinitionGroup myGroup = Groups[GroupName];

            if (myGroup == null)
                myGroup = Groups.Create(GroupName);

            #endregion

            Dictionary<string, CategorySet> existingCategories = new Dictionary<string, CategorySet>();
            Dictionary<string, CategorySet> existingCategories2 = new Dictionary<string, CategorySet>();
            Dictionary<string, Dictionary<int, InstanceBinding>> existingInstanceBindings = new Dictionary<string, Dictionary<int, InstanceBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> existingInstanceDefinitions = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.TypeBinding>> existingTypeBindings = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.TypeBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> existingTypeDefinitions = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();
            
            foreach (Definition p in paramDefs.Values)
            {
                if (!p.TypeBinded)
                {
                    existingCategories[p.Name] = new CategorySet();
                    existingInstanceBindings[p.Name] = new Dictionary<int, InstanceBinding>();
                    existingInstanceDefinitions[p.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
                else
                {
                    existingCategories2[p.Name] = new CategorySet();
                    existingTypeBindings[p.Name] = new Dictionary<int, TypeBinding>();
                    existingTypeDefinitions[p.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
            }

            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var binding = (Autodesk.Revit.DB.Binding)iter.Current;
                Autodesk.Revit.DB.Definition definition = iter.Key;
                string paramName = definition.Name;
                try
                {
                    if (paramDefs.ContainsKey(paramName))
                    {
                        if (binding is InstanceBinding)
                        {
                            InstanceBinding iBinding = (InstanceBinding)binding;
                            foreach (Category c in iBinding.Categories)
                            {
                                if (!existingCategories[paramName].Contains(c))
                                    existingCategories[paramName].Insert(c);
                            }
                            existingInstanceBindings[paramName][existingInstanceBindings[paramName].Count] = iBinding;
                            existingInstanceDefinitions[paramName][existingInstanceDefinitions[paramName].Count] = definition;
                        }
                        else if (binding is TypeBinding)
                        {
                            TypeBinding tBinding = (TypeBinding)binding;
                            foreach (Category c in tBinding.Categories)
                            {
                                if (!existingCategories2[paramName].Contains(c))
                                    existingCategories2[paramName].Insert(c);
                            }
                            existingTypeBindings[paramName][existingTypeBindings[paramName].Count] = tBinding;
                            existingTypeDefinitions[paramName][existingTypeDefinitions[paramName].Count] = definition;
                        }
                    }
                }
                catch 
                {
                    string currErrMes = ErrorMessage;
                    ErrorMessage = currErrMes + Localization.GetString("messageWrongParameter") + " '" + paramName + "'\n";
                }
            }

            foreach (Definition definition in paramDefs.Values)
            {
                if (!definition.TypeBinded)
                {
                    if (existingInstanceBindings[definition.Name].Count > 0)
                    {
                        if (existingInstanceDefinitions[definition.Name][0].ParameterType != (definition.ParameterType))
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterExistsDiferentType") + System.Environment.NewLine
                                + Localization.GetString("messageSharedParameterType"), definition.Name, definition.ParameterType.ToString()), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            bool needToReport = false;
                            string needToAdd = "";
                            foreach (Category c in definition.Categories)
                            {
                                if (!existingCategories[definition.Name].Contains(c))
                                {
                                    needToAdd += c.Name + System.Environment.NewLine;
                                    needToReport = true;
                                    NotCreatedParameters.Add(definition.Name);
                                }
                            }

                            if (!needToReport)
                            {
                                ExistingParametersList.Add(definition.Name);
                            }
                        }
                    }
                    else
                    {
                        NotCreatedParameters.Add(definition.Name);
                    }
                }
            }

            foreach (Definition definition in paramDefs.Values)
            {
                if (definition.TypeBinded)
                {
                    if (existingTypeBindings[definition.Name].Count > 0)
                    {
                        if (existingTypeDefinitions[definition.Name][0].ParameterType != (definition.ParameterType))
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageSharedParameterExistsWrongType") + System.Environment.NewLine
                                + Localization.GetString("messageSharedParameterType") + System.Environment.NewLine
                                + Localization.GetString("messageDeleteSharedParameter"), definition.Name, definition.ParameterType.ToString()), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            bool needToReport = false;
                            string needToAdd = "";
                            foreach (Category c in definition.Categories)
                            {
                                if (!existingCategories2[definition.Name].Contains(c))
                                {
                                    needToAdd += c.Name + System.Environment.NewLine;
                                    needToReport = true;
                                    NotCreatedParameters.Add(definition.Name);
                                }
                            }

                            if (needToReport)
                            {
                                MessageBox.Show(string.Format(Localization.GetString("messageUnableToAddCategories") + System.Environment.NewLine
                                    + Localization.GetString("messageSharedParameterExists") + System.Environment.NewLine
                                    + Localization.GetString("messageDeleteSharedParameteeRerun") + System.Environment.NewLine
                                    + "{1}", definition.Name, needToAdd), Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                ExistingParametersList.Add(definition.Name);
                            }
                        }
                    }
                    else
                    {
                        NotCreatedParameters.Add(definition.Name);
                    }
                }
            }
            #endif
        }

        #region Методы работы с параметрами модели и их определениями

        public static Autodesk.Revit.DB.Definition GetParametersDefinition(BindingMap bm, string name, out CategorySet categories)
        {
            categories = null;

            try
            {
                DefinitionBindingMapIterator iterator = null;

                iterator = bm.ForwardIterator();

                while (iterator.MoveNext())
                {
                    if (iterator.Key != null)
                        if (iterator.Key.Name == name)
                        {
                            InstanceBinding instanceBinding = iterator.Current as InstanceBinding;
                            if (instanceBinding != null)
                                categories = instanceBinding.Categories;

                            return iterator.Key;
                        }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetParametersDefinition(Autodesk.Revit.DB.BindingMap bm, string name, out CategorySet categories)  ", ex);
            }

            return null;
        }

        public static void GetDefinitionBindingData(Document document, string parameterName, out Autodesk.Revit.DB.Binding binding, out Autodesk.Revit.DB.Definition definition)
        {
            binding = null;
            definition = null;
            
            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var currBinding = (Autodesk.Revit.DB.Binding)iter.Current;
                Autodesk.Revit.DB.Definition currDefinition = iter.Key;
                string paramName = currDefinition.Name;
                if (paramName == parameterName)
                {
                    binding = currBinding;
                    definition = currDefinition;
                    return;
                }
            }
        }

        public static List<Autodesk.Revit.DB.Definition> GetParametersDefinitions(Document document)
        {
            BindingMap bm = document.ParameterBindings;
            try
            {
                List<Autodesk.Revit.DB.Definition> definitions = new List<Autodesk.Revit.DB.Definition>();

                DefinitionBindingMapIterator iterator = null;

                iterator = bm.ForwardIterator();

                while (iterator.MoveNext())
                {
                    definitions.Add(iterator.Key);
                }

                return definitions;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetParametersDefinitions(Autodesk.Revit.DB.Document document)  ", ex);
            }

            return null;
        }

        public static void RemoveParameter(Document document, string parameterName)
        {
            try
            {
                BindingMap bm = document.ParameterBindings;
                CategorySet categories = null;

                Autodesk.Revit.DB.Definition def = GetParametersDefinition(bm, parameterName, out categories);

                if (def != null)
                    bm.Remove(def);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RemoveParameter(Document document, string parameterName)  ", ex);
            }
        }
        #endregion

        #region Методы работы с файлами параметров

        public static string CreateSharedParametersFileContent(Dictionary<int, string> groups, List<SharedParameterEntry> parameters)
        {
            string content = string.Empty;
            if (groups != null && groups.Count > 0 && parameters != null && parameters.Count > 0)
            {
                content = "# This is a Revit shared parameter file." + System.Environment.NewLine;
                content = content + "# Do not edit manually." + System.Environment.NewLine;
                content = content + "*META\tVERSION\tMINVERSION" + System.Environment.NewLine;
                content = content + "META\t2\t1" + System.Environment.NewLine;
                content = content + "*GROUP\tID\tNAME" + System.Environment.NewLine;
                foreach (KeyValuePair<int, string> grp in groups)
                    content += string.Format("GROUP\t{0}\t{1}" + System.Environment.NewLine, grp.Key.ToString(), grp.Value);

                content = content + "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE" + System.Environment.NewLine;
                for (int i = 0; i < parameters.Count; i++)
                {
                    content += string.Format("PARAM\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}{6}", parameters[i].Guid, parameters[i].Name, parameters[i].FormatOptionsName, parameters[i].DATACATEGORY.ToString(),
                        parameters[i].GroupId.ToString(), parameters[i].Visible.ToString(), (i == parameters.Count - 1) ? string.Empty : System.Environment.NewLine);
                }
            }

            return content;
        }

        public static bool ChangeGuidForParameter(System.Guid guid, string sharedParametersFile, string parameterName)
        {
            bool result = false;

            string newContent = string.Empty;

            using (StreamReader streamReader = new StreamReader(sharedParametersFile))
            {
                string line = "";
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (line.StartsWith("PARAM\t"))
                    {
                        string[] splits = line.Split('\t');

                        if ((splits != null) && (splits.Length == 7) && (splits[2] == parameterName))
                        {
                            splits[1] = guid.ToString();
                            result = true;
                            line = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", splits[0], splits[1], splits[2], splits[3], splits[4], splits[5], splits[6]);
                        }
                    }
                    newContent += line + System.Environment.NewLine;
                }

            }
            if (result)
            {
                using (StreamWriter streamWriter = new StreamWriter(sharedParametersFile, false))
                {
                    streamWriter.Write(newContent);
                }
            }
            return result;
        }

        #endregion
    }
}
