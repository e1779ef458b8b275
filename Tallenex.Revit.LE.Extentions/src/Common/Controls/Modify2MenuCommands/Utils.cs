using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using System.Windows.Forms;
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public static class Utils
    {
        /// <summary>
        /// Возвращает элемент для кнопки Коорд. модели, исходя из строки датагрида
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static Element GetElementFromDataGridRow(DataGridView dg, DataGridViewRow row, Document doc)
        {
            Element element = null;
            try
            {
                // Cell value can be a plain Element from normal mode or ElementInfoCS from
                // interference checking; any other type leaves element null.
                object o = row.Cells["AGAElementHid"].Value;
                if (o is Element) //работа с ревитовскими элементами, найдеными в обычном режиме работы
                {
                    element = o as Element;
                }
                else if (o is ElementInfoCS) //работа с ревитовскими элементами, найдеными в проверке на пересечения
                {
                    element = (o as ElementInfoCS).Element;
                }

            }
            catch (System.Exception) { }
            // Fallback for grids not built from Revit elements: rebuilds the id from the "Id"
            // column, which must hold a boxed int for the cast to succeed.
            if (element == null)
            {
                try
                {
                    //получение элемента, если не было создано датагрида по ревитовским элементам
                    ElementId id = new ElementId((int)row.Cells["Id"].Value);
                    element = ElementInfoCS.GetElement(doc, id);
                }
                catch (System.Exception) { }
            }

            return element;
        }
    }
}
