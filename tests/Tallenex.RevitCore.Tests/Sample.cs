using System;
using System.Collections.Immutable;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.Core.Executors.Executors;

namespace Tallenex.RevitCore.Tests
{
    /// <summary>
    /// A document with a wall type, two walls of it, a door in a room, and an executor made as a
    /// command would make it.
    /// </summary>
    internal class Sample
    {
        /// <summary>
        /// The test host has loaded its own, newer System.Collections.Immutable; the parts' older
        /// reference is pointed at it, or Mono fails to match their ImmutableArray members.
        /// </summary>
        static Sample()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name == "System.Collections.Immutable" ? typeof(ImmutableArray).Assembly : null;
        }

        public static readonly Guid FireRating = new Guid("6a1c2f0e-3b44-4c1e-9d2a-5f7b8c9d0e1f");

        public Sample()
        {
            UiApp = new UIApplication(new Application());
            Doc = new Document(UiApp.Application, "Sample.rvt");
            UiApp.ActiveUIDocument = new UIDocument(Doc);
            Level = new Level(Doc, "Level 1", 0);
            WallType = new ElementType(Doc, "Generic 200", BuiltInCategory.OST_Walls);
            new Parameter(WallType, "Type Comments", "Concrete");
            Wall1 = NewWall("W1");
            Wall2 = NewWall("W2");
            Room = new Room(Doc, "Office");
            Room.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(0, -5, 0), Max = new XYZ(20, 5, 10) });
            new Parameter(Room, "Number", "101");
            Door = new FamilyInstance(Doc, "Single Door", BuiltInCategory.OST_Doors) { Location = new LocationPoint(new XYZ(10, 0, 0)), LevelId = Level.Id };
            Door.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(9, -1, 0), Max = new XYZ(11, 1, 7) });
            Exe = new RevitIdlingAsyncEventExecutor(UiApp);
        }

        public UIApplication UiApp { get; }
        public Document Doc { get; }
        public Level Level { get; }
        public ElementType WallType { get; }
        public Wall Wall1 { get; }
        public Wall Wall2 { get; }
        public Room Room { get; }
        public FamilyInstance Door { get; }
        public RevitIdlingAsyncEventExecutor Exe { get; }

        private Wall NewWall(string mark)
        {
            Wall wall = new Wall(Doc, "Wall " + mark);
            wall.ChangeTypeId(WallType.Id);
            new Parameter(wall, "Mark", mark);
            new Parameter(wall, "Fire Rating", "EI60", new ForgeTypeId(), BuiltInParameter.INVALID, FireRating, false);
            return wall;
        }
    }
}
