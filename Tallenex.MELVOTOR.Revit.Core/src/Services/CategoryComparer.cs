/*
 * Treats two CategoryDto values as equal exactly when their CategoryId matches, ignoring names,
 * and hashes that same id so hashed collections group by it.
 */
using System.Collections.Generic;
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
    public class CategoryComparer : EqualityComparer<CategoryDto>
    {
        public override bool Equals(CategoryDto? x, CategoryDto? y)
        {
            return x.CategoryId == y.CategoryId;
        }

        public override int GetHashCode(CategoryDto? obj)
        {
            return obj.CategoryId.GetHashCode();
        }
    }
}
