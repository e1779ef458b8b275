/*
 * Fakes element visibility control by writing each request to the console and changing no view.
 * Single-element calls print one line between "ONE" banners. Array calls print one line per id
 * between "Start" and "Finish" banners. Each line carries the current local time. Nothing is
 * recorded, so visibility queries cannot reflect earlier hide or show calls.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockElementMagician : IElementMagic
    {
        public void HideElement(string uniqueId)
        {
            Console.WriteLine("----- ONE ------");
            Console.WriteLine("{1} Element {0} is hidden", uniqueId, DateTime.Now);
            Console.WriteLine("---------------");
        }

        public void HideElements(string[] guidList)
        {
            Console.WriteLine("----- Start ------");
            // Ids print in array order. An empty array still prints both banners, and a null array
            // throws when the loop starts.
            foreach (var guild in guidList)
                Console.WriteLine("{1} Element {0} is hidden", guild, DateTime.Now);

            Console.WriteLine("------ Finish -------");
        }

        public void UnhideElement(string guid)
        {
            Console.WriteLine("----- ONE ------");
            Console.WriteLine("{1} Element {0} is shown", guid, DateTime.Now);
            Console.WriteLine("---------------");
        }

        public void ShowElements(string[] guidList)
        {
            Console.WriteLine("----- Start ------");
            foreach (var guild in guidList)
                Console.WriteLine("{1} Element {0} is shown", guild, DateTime.Now);

            Console.WriteLine("------ Finish -------");
        }



        /// <summary>
        /// Returns true for every id whatever hide calls came before, since this class keeps no
        /// state.
        /// </summary>
        public bool IsVisible(string elementGuid)
        {
            return true;
        }

        /// <summary>
        /// Accepts the ids and does nothing, and writes no console output.
        /// </summary>
        public void IsolateElements(string[] guids)
        {

        }

        Task IElementMagic.ShowElements(string[] guidList)
        {
            throw new NotImplementedException();
        }

        Task IElementMagic.HideElements(string[] guidList)
        {
            throw new NotImplementedException();
        }

        Task IElementMagic.IsolateElements(string[] guids)
        {
            throw new NotImplementedException();
        }

        Task IElementMagic.HideElement(string uniqueId)
        {
            throw new NotImplementedException();
        }

        public Task HideElementsTemporarel(string[] guids)
        {
            throw new NotImplementedException();
        }

        public Task<Dictionary<string, bool>> GetElementVisibility(string[] guids)
        {
            throw new NotImplementedException();
        }

        public Task ResetTempView()
        {
            throw new NotImplementedException();
        }
    }
}
