using System;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    [Serializable]
    public class SMConfigMarkPart // класс один из частей обозначения 
    {
        public enum PartType
        {
            NotDefined, /// Не определно
            Text, ///Текст
            Parameter /// Парметр
        }

        // Тип 
        public PartType Type;
        // Параметр параметра если тип параметр
        public SMParameter Parameter;
        // Текст если тип текст 
        public string Text;

        /// <summary>
        /// Leaves Type as NotDefined. XmlSerializer needs this parameterless constructor.
        /// </summary>
        public SMConfigMarkPart() // коструктор по умолчанию
        {
        }

        public SMConfigMarkPart(string text) // заполнить как текст 
        {
            Type = PartType.Text;
            Text = text;
        }

        public SMConfigMarkPart(SMParameter parameter) //заполнить как параметр 
        {
            Type = PartType.Parameter;
            Parameter = parameter;
        }
    }
}
