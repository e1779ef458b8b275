using System;
using System.Collections.Generic;
using System.Linq;


namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// Structural equality of product packages by definition fields and component ids and names,
    /// not by reference.
    /// </summary>
    public class PackageComparer
    {

        /// <summary>
        /// Compare two packages if they are the same
        /// </summary>
        /// <param name="pakages">list of packages</param>
        /// <param name="pck2">package to compare with</param>
        /// <returns></returns>
        public static bool IsEqual(List<Tallenex.Products.Package> pakages, Tallenex.Products.Package pck2)
        {
            // Any exception while comparing counts as no match.
            try
            {
                // A null or empty list, or a null package, gives false.
                if (pakages != null && pakages.Count > 0 && pck2 != null)
                {
                    foreach (Tallenex.Products.Package pck1 in pakages)
                    {
                        if (IsEqual(pck1, pck2))
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Compare two packages if they are the same
        /// </summary>
        /// <param name="pck1">package 1 to compare</param>
        /// <param name="pck2">package 2 to compare</param>
        /// <returns>true if package are same</returns>
        public static bool IsEqual(Tallenex.Products.Package pck1, Tallenex.Products.Package pck2)
        {
            bool result = false;
            try
            {
                if (pck1 != null && pck2 != null)
                {
                    // Packages must both have definitions; if either is missing they are treated
                    // as different.
                    if (pck1.Definition != null && pck2.Definition != null)
                    {
                        if (IsEqual(pck1.Definition, pck2.Definition) == false)
                        {
                           
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }



                    // When either component list is null the components are skipped, so only the
                    // definitions decide.
                    if (pck1.Components != null && pck2.Components != null)
                    {
                        // Equal counts together with every component of pck1 being found in pck2
                        // by id make the sets match, provided the ids are unique.
                        if (pck1.Components.Count != pck2.Components.Count)
                        {
                            // number dont match
                            return false;
                        }
                        // compar components one by one
                        foreach (Tallenex.Products.Component comp1 in pck1.Components)
                        {
                            Tallenex.Products.Component comp2 = null;

                            try
                            {
                                // A component with a null Definition throws here; the catch leaves
                                // comp2 null, and that makes the result false.
                                comp2 = pck2.Components.Find(delegate(Tallenex.Products.Component x) { return x.Definition.Id == comp1.Definition.Id; });
                            }
                            catch
                            {

                            }

                            if (comp2 == null)
                            {
                                return false;
                            }

                            if (IsEqual(comp1, comp2) == false)
                            {
                                
                                return false;
                            }


                        }
                    }

                    // at this point we went through all properites, should be equal
                    result = true;
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// Compare two component if they are the same
        /// </summary>
        /// <param name="comp1">component 1 to compare</param>
        /// <param name="comp2">component 2 to compare</param>
        /// <returns></returns>
        private static bool IsEqual(Tallenex.Products.Component comp1, Tallenex.Products.Component comp2)
        {
            bool result = false;
            try
            {
                // Components are equal only when both have definitions whose Id and Name match.
                if (comp1 != null && comp2 != null && comp1.Definition != null && comp2.Definition != null)
                {
                    if (IsEqual(comp1.Definition, comp2.Definition) == true)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// Compare two comp definitions if they are the same
        /// </summary>
        /// <param name="cd1">component 1 to compare</param>
        /// <param name="cd2">component 2 to compare</param>
        /// <returns></returns>
        private static bool IsEqual(Tallenex.Products.ComponentDefinition cd1, Tallenex.Products.ComponentDefinition cd2)
        {
            bool result = false;
            try
            {
                if (cd1 != null && cd2 != null)
                {
                    if (cd1.Id != cd2.Id)
                    {
                        return false;
                    }
                    if (cd1.Name != cd2.Name)
                    {
                        return false;
                    }

                    return true;
                }

            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Compare two package definitions if they are the same
        /// </summary>
        /// <param name="pd1">package definition 1 to compare</param>
        /// <param name="pd2">package definition 2 to compare</param>
        /// <returns></returns>
        public static bool IsEqual(Tallenex.Products.PackageDefinition pd1, Tallenex.Products.PackageDefinition pd2)
        {
            bool result = false;
            try
            {
                // Two null definitions give false, not true.
                if (pd1 != null && pd2 != null)
                {
                    if (pd1.Id != pd2.Id)
                    {
                        return false;
                    }
                    if (pd1.Owner != pd2.Owner)
                    {
                        return false;
                    }

                    if (pd1.Solution != pd2.Solution)
                    {
                        return false;
                    }


                    return true;
                }

            }
            catch (Exception)
            {

            }
            return result;
        }

    }
}
