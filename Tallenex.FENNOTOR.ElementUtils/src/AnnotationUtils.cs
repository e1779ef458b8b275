using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.FENNOTOR.ElementUtils.CreateElementUtils;
using Tallenex.FENNOTOR.Pelvodor.Utilities;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// A class with static methods for  for working with Revit Annotation objects.
    /// </summary>
    public class AnnotationUtils
    {

        /// <summary>
        /// Creates a New Annotaion symbol based on AnnotationSymbolType.
        /// </summary>
        /// <param name="document"> Revit document. </param>
        /// <param name="xyz"> Location XYZ. </param>
        /// <param name="annotationSymbolType"> Annotaion Symbol Type. </param>
        /// <param name="view"> Revit Active View. </param>
        /// <returns>Annotation Symbol.</returns>
        public static AnnotationSymbol NewAnnotationSymbol(Document document, XYZ xyz, AnnotationSymbolType annotationSymbolType, Autodesk.Revit.DB.View view)
        {
            AnnotationSymbol annotationSymbol = null;
            try
            {
                // The result is null when creation fails or when the created instance is not an
                // AnnotationSymbol.
                annotationSymbol = CreateFamilyInstanceUtils.NewFamilyInstance(document, xyz, annotationSymbolType, view) as AnnotationSymbol;
            }
            catch (Exception)
            {
            };
            return annotationSymbol;
        }


        /// <summary>
        /// Increases the width of the TextNote.
        /// </summary>
        /// <param name="tn"> TextNote. </param>
        public static void FixWidthToFit(TextNote tn)
        {
            try
            {
                int tries = 20;
                double originalWidth = tn.Width;
                double originalHeight = tn.Height;

                // The note is widened to 3.8 times its width to get the height of an unwrapped
                // note; that height is the target for the search below.
                double fluff = originalWidth * 3.8;
                tn.Width = fluff;
                double fluffHeight = tn.Height;

                // If widening leaves the height unchanged, the text already fits on its lines and
                // the original width is restored.
                if (DoubleUtilities.IsDoublesEqual(fluffHeight, originalHeight))
                {
                    tn.Width = originalWidth;
                    return;
                }

                bool tooWide = true;

                // Binary search starting at half the widened width with a quarter step, for
                // example 38 then 19, 9.5 and so on, halving each round for 20 rounds, toward the
                // narrowest width that keeps the unwrapped height.
                double curWidth = fluff / 2.0;
                double increment = fluff / 4.0;

                for (int i = 0; i < tries; i++)
                {
                    tn.Width = curWidth;

                    if (tn.Height > fluffHeight)
                    {
                        tooWide = true;
                    }
                    else
                    {
                        tooWide = false;
                    }
                    if (tooWide)
                    {
                        curWidth += increment;
                        increment /= 2;
                    }
                    else
                    {
                        curWidth -= increment;
                        increment /= 2;
                    }
                }
                // The search can end one step too narrow; widening by 1% up to 31 times (about 36%
                // in all) pulls the height back to the target.
                if (tn.Height > fluffHeight)
                {
                    int addFluffTries = 0;
                    while (tn.Height > fluffHeight && addFluffTries <= 30)
                    {
                        addFluffTries++;
                        tn.Width = tn.Width * 1.01;
                    }
                }
            }
            catch
            {
            }
        }

    }
}
