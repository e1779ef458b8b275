// Stand-in for the CAD host's API type ModelCurveArrArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ModelCurveArrArray : IEnumerable
    {
        private readonly List<ModelCurveArray> items = new List<ModelCurveArray>();

        public int Size => items.Count;
        public void Append(ModelCurveArray modelCurves) => items.Add(modelCurves);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
