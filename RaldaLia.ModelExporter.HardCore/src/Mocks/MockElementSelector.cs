/*
 * Fakes element selection with an in-memory list of ids, which the select and unselect calls edit
 * and mostly print to the console. GetSelected ignores that list. Each call makes ten fresh random
 * GUID strings, so its results differ between calls and do not match ids given to the select
 * methods.
 */
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockElementSelector : IElementSelector
    {
        /// <summary>
        /// Holds ids in the order they were added. Duplicates are kept, since Add and AddRange do
        /// not check for them.
        /// </summary>
        private List<string> selected;

        public bool SelectionSuspended { get; set; }

        public MockElementSelector() {
            selected = new List<string>();
        }

        public void ClearSelection()
        {
            Console.WriteLine("Selection Cleared");  
        }

        public string[] GetSelected()
        {
            int count = 10;
            var res = new List<string>(count);
            for (int i = 0; i < count; i++) {
                // Each id comes from a DTO built with a new GUID and two fixed parameters, and
                // only the id goes into the result.
                var validElement = new ElementDto 
                {
                    UniqueId = Guid.NewGuid().ToString(), 
                    Category = "someCategoru", 
                    Parameters = GetRandomParameters() 
                }; 
                res.Add(validElement.UniqueId); 
            }

            return res.ToArray(); 
        }

        private List<ParameterSyncDto> GetRandomParameters()
        {
            return new List<ParameterSyncDto>() 
            { 
                new ParameterSyncDto() { Value = 1, Name = "Category"},
                new ParameterSyncDto() { Value = 1, Name = "Level"}
            };  
        }

        public void SelectOneMore(string guid)
        {
            selected.Add(guid);
            printSelected();
        }

        public void SelectMany(IEnumerable<string> guids)
        {
            // Unlike the other select methods, this appends without printing the list.
            selected.AddRange(guids); 
        }

        public void SelectOne(string guid)
        {
            // Clearing first makes the given id the only selection.
            selected.Clear();
            selected.Add(guid);
            printSelected(); 
        }

        public void UnselectElement(string guid)
        {
            // List.Remove drops only the first match, so an id added twice stays selected once. An
            // id that is not in the list is ignored.
            selected.Remove(guid);
            printSelected();
        }

        private void printSelected()
        {
            Console.WriteLine("-- start --"); 
            foreach(var g in selected) 
            {
                Console.WriteLine("Element:{0} Selected ", g); 
            }

            Console.WriteLine("-- END --"); 
        }

        public Task<string[]> GetSelectedAsync()
        {
            throw new NotImplementedException();
        }

        public Task<string[]> PickElements()
        {
            throw new NotImplementedException();
        }
    }
}
