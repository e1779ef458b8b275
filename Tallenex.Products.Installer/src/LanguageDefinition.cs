/*
 * Pairs a two-letter language code with its culture's native name, so that ToString shows that
 * name.
 */
using System;
using System.Globalization;

namespace Tallenex.Products.Installer
{
  class LanguageDefinition
  {
    public string TwoLetterISOLanguageName;
    public string NativeName;

    public LanguageDefinition(string twoLetterISOLanguageName)
    {
      TwoLetterISOLanguageName = twoLetterISOLanguageName;
      NativeName = CultureInfo.GetCultureInfo(TwoLetterISOLanguageName).NativeName;
      // Upper-cases only the first character, e.g. "deutsch" becomes "Deutsch".
      NativeName = NativeName.Substring(0, 1).ToUpper() + NativeName.Substring(1);
    }

    public override string ToString()
    {
      return NativeName;
    }
  }
}
