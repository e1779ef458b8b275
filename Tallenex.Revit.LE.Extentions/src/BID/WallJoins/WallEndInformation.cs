/*
 * Records one end of a wall for wall-join editing: the end's original point as three doubles,
 * whether the end was shortened or lengthened and with what gap, and the walls joined to it as
 * id/end-type pairs. GetOrgPoint rebuilds the point, and RestoreOriginal moves the matching end of
 * a straight wall back to it. The query methods resolve the joined walls in a document, and
 * through WallJoinsPersistance they read each joined wall's own stored end information to check
 * whether that end was shortened and what its gap is.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
	using Tallenex.Mui;
	using Extentions;
	using WallJoins.Enums;
	using Common;
	using Common.Controls.Modify2MenuCommands;

	public class WallEndInformation
	{
		/// <summary>
		/// Taken from the constructor's gabDistanceInFeet argument, which defaults to 0.
		/// </summary>
		public double GapDistance;

		/// <summary>
		/// The point is stored as separate components; all three stay 0 when the constructor gets a
		/// null point.
		/// </summary>
		public double OrgPointX;
		public double OrgPointY;
		public double OrgPointZ;
		public WallEndType EndType;
		/// <summary>
		/// Null until the first AddJoiningWall call; every method that walks the joined walls
		/// expects it to be set.
		/// </summary>
		public List<IdWallEndType> JoinsTo;
		public bool Shortened;
		public bool Lengthened;
		public double Ver = 1;

		public WallEndInformation()
		{

		}

		public WallEndInformation(XYZ point, WallEndType endType, bool shorten, bool makeLonger, double gabDistanceInFeet = 0)
		{
			GapDistance = gabDistanceInFeet;
			if (point != null)
			{
				OrgPointX = point.X;
				OrgPointY = point.Y;
				OrgPointZ = point.Z;
			}
			EndType = endType;
			Shortened = shorten;
			Lengthened = makeLonger;
		}

		public void AddJoiningWall(IdWallEndType joiningWall)
		{
			if (JoinsTo == null)
			{
				JoinsTo = new List<IdWallEndType> { joiningWall };
			}
			else
			{
				JoinsTo.Add(joiningWall);
			}
		}

		public XYZ GetOrgPoint()
		{
			try
			{
				return new XYZ(OrgPointX, OrgPointY, OrgPointZ);
			}
			catch
			{
			}
			return null;
		}

		public List<Wall> GetJoiningWalls(Document doc)
		{
			List<Wall> l = new List<Wall>();

			// Ids that no longer resolve to a wall are skipped, so the result can be shorter than
			// JoinsTo.
			foreach (IdWallEndType idEndWall in JoinsTo)
			{
				Wall w = WallUtilities.GetWall(new ElementId(idEndWall.IdInt), doc);
				if (w != null)
				{
					l.Add(w);
				}
			}

			return l;
		}

		public List<Wall> GetMiddleJoiningWalls(Document doc)
		{
			List<Wall> l = new List<Wall>();

			foreach (IdWallEndType idEndWall in JoinsTo)
			{
				// Only joins whose recorded end type is Midlle are kept.
				if (idEndWall.EndType == WallEndType.Midlle)
				{
					Wall w = WallUtilities.GetWall(new ElementId(idEndWall.IdInt), doc);
					if (w != null)
					{
						l.Add(w);
					}
				}
			}

			return l;
		}

		/// <summary>
		/// Works only when the wall's location curve is a Line. For Start, the stored point becomes
		/// the new start and endpoint 1 is kept; for End, endpoint 0 is kept and the stored point
		/// becomes the end. Any other end type leaves the wall unchanged.
		/// </summary>
		public void RestoreOriginal(ElementId id, ExternalCommandData commandData, WallEndType endType)
		{
			Wall joinedWal = WallUtilities.GetWall(id, commandData.Application.ActiveUIDocument.Document);
			if (joinedWal != null)
			{
				LocationCurve lc = MyGeometry.GetLocationCurve(joinedWal);

				if (lc.Curve is Line)
				{
					XYZ orgPoint = GetOrgPoint();
					if (endType == WallEndType.Start)
					{
						lc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, orgPoint, MyGeometry.GetEndPoint(lc.Curve, 1));
					}
					else if (endType == WallEndType.End)
					{
						lc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, MyGeometry.GetEndPoint(lc.Curve, 0), orgPoint);
					}
				}
			}
		}

		internal bool IsShorthenedAndConnectingShorthenedToo(Document doc)
		{
			// An end that is not shortened itself yields false without any joined wall being
			// looked up.
			if (Shortened)
			{
				return IsConnectingWallsShorthened(doc);
			}
			return false;
		}

		internal bool IsConnectingWallsShorthened(Document doc)
		{
			// Returns true at the first joined wall whose matching end is stored as shortened; a
			// lookup that throws counts as not shortened.
			foreach (IdWallEndType id in JoinsTo)
			{
				Wall wall = id.GetWall(doc);
				if (wall != null)
				{
					WallEnds information = WallJoinsPersistance.GetWallJoinInformation(wall);
					if (information != null)
					{
						try
						{
							if (information.wallEnds[id.EndType].Shortened)
							{
								return true;
							}
						}
						catch
						{ }
					}
				}
			}
			return false;
		}

		internal void SetOrgPoint(XYZ point)
		{
			OrgPointX = point.X;
			OrgPointY = point.Y;
			OrgPointZ = point.Z;
		}

		
		/// <summary>
		/// Same search as IsConnectingWallsShorthened, but it returns that end's GapDistance
		/// instead of true, and 0 when no joined end is shortened.
		/// </summary>
		internal double GetFirstConnectingShorthenedWallGap(Document doc)
		{
			foreach (IdWallEndType id in JoinsTo)
			{
				Wall wall = id.GetWall(doc);
				if (wall != null)
				{
					WallEnds information = WallJoinsPersistance.GetWallJoinInformation(wall);
					if (information != null)
					{
						if (information.wallEnds[id.EndType].Shortened)
						{
							return information.wallEnds[id.EndType].GapDistance;
						}
					}
				}
			}
			return 0;
		}
	}
}
