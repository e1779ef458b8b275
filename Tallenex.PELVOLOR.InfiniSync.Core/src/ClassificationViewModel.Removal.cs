using System.Linq;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;

namespace Tallenex.PELVOLOR.InfiniSync.Core
{
    public partial class ClassificationViewModel
    {
        /// <summary>
        /// Takes the elements out of the class on the service (a classification import whose
        /// elements carry the delete action), then out of the class's local list.
        /// </summary>
        private void RemoveElementsFromCategroy(string[] elements, ClassModel category)
        {
            ImportDto import = QueryFactory.ClassifyElements(state.Project.Id, category.TableId, category.Dto.Code, elements);
            foreach (SyncElementDto element in import.Elements)
            {
                element.Action = SyncAction.delete.ToString();
            }

            state.SyncApi.Import(import);
            foreach (string element in elements.ToArray())
            {
                category.ElementGuids.Remove(element);
            }

            category.OnPropertyChanged(nameof(category.ElementCount));
        }
    }
}
