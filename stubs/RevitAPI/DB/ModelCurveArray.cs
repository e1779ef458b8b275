// Stand-in for the CAD host's API type ModelCurveArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ModelCurveArray : IEnumerable
    {
        private readonly List<ModelCurve> items = new List<ModelCurve>();

        public int Size => items.Count;
        public void Append(ModelCurve modelCurve) => items.Add(modelCurve);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
