// Stand-in for the CAD host's API type FamilyManager.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The types and parameters of a family document; values are set on the current type.</summary>
    public class FamilyManager
    {
        private readonly List<FamilyParameter> parameters = new List<FamilyParameter>();
        private readonly List<FamilyType> types = new List<FamilyType>();

        private readonly Document document;

        internal FamilyManager(Document document) { this.document = document; }

        public IList<FamilyParameter> Parameters => parameters.ToList();
        public FamilyTypeSet Types => new FamilyTypeSet(types);
        public FamilyType CurrentType { get; set; }

        /// <summary>A new type of the name, made current; names must be unique.</summary>
        public FamilyType NewType(string typeName)
        {
            if (types.Any(t => t.Name == typeName))
                throw new Exceptions.ArgumentException("A type of that name exists.");
            FamilyType type = new FamilyType(typeName);
            types.Add(type);
            return CurrentType = type;
        }

        public void DeleteCurrentType()
        {
            types.Remove(CurrentType);
            CurrentType = types.FirstOrDefault();
        }

        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, ForgeTypeId specTypeId, bool isInstance)
        {
            // The group argument is ignored here and a name already in use is accepted, unlike the
            // host, which puts the parameter in that group and rejects a duplicate name.
            FamilyParameter parameter = new FamilyParameter(document, parameterName, specTypeId, isInstance);
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Older API: by group and parameter type (text parameters keep text).</summary>
        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            FamilyParameter parameter = AddParameter(parameterName, new ForgeTypeId(parameterGroup.ToString()), new ForgeTypeId(parameterType.ToString()), isInstance);
            if (parameterType == ParameterType.Text)
                parameter.StorageType = StorageType.String;
            return parameter;
        }

        /// <summary>Older API: a shared parameter of the definition.</summary>
        public FamilyParameter AddParameter(ExternalDefinition familyDefinition, BuiltInParameterGroup parameterGroup, bool isInstance)
            => AddParameter(familyDefinition.Name, parameterGroup, familyDefinition.ParameterType, isInstance);

        /// <summary>
        /// Here the last Set decides the storage type, whereas the host fixes it by the parameter's
        /// spec and rejects a value of another kind.
        /// </summary>
        public void Set(FamilyParameter familyParameter, double value) => CurrentType.values[familyParameter] = value;
        public void Set(FamilyParameter familyParameter, int value) { CurrentType.values[familyParameter] = value; familyParameter.StorageType = StorageType.Integer; }
        public void Set(FamilyParameter familyParameter, string value) { CurrentType.values[familyParameter] = value; familyParameter.StorageType = StorageType.String; }
        public void SetFormula(FamilyParameter familyParameter, string formula) => familyParameter.Formula = formula;
    }
}
