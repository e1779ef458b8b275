/*
 * One serializable part of a mark configuration, either literal text or a parameter. Type says
 * which field is set; the parameterless constructor leaves Type as NotDefined.
 */
using System;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config
{
  [Serializable]
  public class SMConfigMarkPart
  {
    public enum PartType
    {
      NotDefined = 0,
      Text,
      Parameter
    }

    public PartType Type;
    public SMParameter Parameter;
    public string Text;

    public SMConfigMarkPart() { }

    public SMConfigMarkPart(string text)
    {
      this.Type = PartType.Text;
      this.Text = text;
    }

    public SMConfigMarkPart(SMParameter parameter)
    {
      this.Type = PartType.Parameter;
      this.Parameter = parameter;
    }
  }
}
