/*
 * Collects an element's meshes, each paired with the transform that places it. Meshes at the top
 * level of its geometry get the identity transform. Meshes inside an instance's symbol geometry
 * get that instance's transform and stay in symbol coordinates. Only one level of geometry
 * instances is opened, and any object other than a mesh is ignored.
 */
namespace Tallenex.FENNOTOR.ElementUtils.GeometryUtils
{
	public static class MeshExtensionUtils
	{
		public static List<Tuple<Transform, Mesh>> GetMeshAndTransforms(this Element element, bool recursive, Options opt = null)
		{
			// With two arguments, this call resolves to the non-recursive overload. Sub-components
			// are then added using the same options and the same recursion setting.
			var output =  GetMeshAndTransforms(element, opt);
			if (recursive)
			{
				var fi = element as FamilyInstance;

				if (fi != null)
				{
					var subComponents = SubComponentsUtils.GetSubComponents(fi);
					if (subComponents != null)
					{
						foreach (var item in subComponents)
						{
							output.AddRange(GetMeshAndTransforms(item, recursive, opt));
						}
					}
				}
			}
			return output;
		}

		public static List<Tuple<Transform, Mesh>> GetMeshAndTransforms(Element element, Options opt = null)
		{
			List<Tuple<Transform, Mesh>> output = new List<Tuple<Transform, Mesh>>();
			if (element != null)
			{
				if (opt == null)
				{
					// Default options come from the application's factory, with references
					// computed and fine detail.
					opt = element.Document.Application.Create.NewGeometryOptions();
					opt.ComputeReferences = true;
					opt.DetailLevel = ViewDetailLevel.Fine;
				}
				GeometryElement gElem = element.get_Geometry(opt);
				if (gElem != null)
				{
					foreach (var gObjCandidat in gElem)
					{
						if (gObjCandidat is Mesh)
						{
							output.Add(new Tuple<Transform, Mesh>(Transform.Identity, gObjCandidat as Mesh));
						}
						if (gObjCandidat is GeometryInstance)
						{
							GeometryInstance gii = (GeometryInstance)gObjCandidat;
							GeometryElement giiGeom = gii.GetSymbolGeometry();
							if (giiGeom != null)
							{
								foreach (var gObj in giiGeom)
								{
									if (gObj is Mesh)
									{
										Mesh mesh = (Mesh)gObj;
										output.Add(new Tuple<Transform, Mesh>(gii.Transform, mesh));
									}
								}
							}
						}
					}
				}
			}
			return output;
		}
	}
}
