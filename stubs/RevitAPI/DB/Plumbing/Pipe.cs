// Stand-in for the CAD host's API type Pipe.
namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        private Pipe(Document document) : base(document, "Pipe", BuiltInCategory.OST_PipeCurves) { }

        public PipeType PipeType
        {
            get { return Document.GetElement(GetTypeId()) as PipeType; }
            set { ChangeTypeId(value.Id); }
        }

        /// <summary>A placeholder (a pipe drawn as a line) of the type on the level.</summary>
        public static Pipe CreatePlaceholder(Document document, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Pipe pipe = Create(document, ElementId.InvalidElementId, pipeTypeId, levelId, startPoint, endPoint);
            pipe.IsPlaceholder = true;
            return pipe;
        }

        public bool IsPlaceholder { get; private set; }

        /// <summary>A pipe of the type on the level from the start to the end point.</summary>
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Pipe pipe = new Pipe(document) { LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) };
            pipe.ChangeTypeId(pipeTypeId);
            return pipe;
        }
    }
}
