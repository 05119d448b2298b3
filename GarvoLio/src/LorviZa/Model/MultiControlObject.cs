/*
 * Extends GeneralObject with a list of selected element strings, which starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace LorviZa.Model
{
    public class MultiControlObject : GeneralObject
    {
        private List<string> _selectElement = new List<string>();

        public List<string> SelectElement { get => _selectElement; set => _selectElement = value; }
    }
}
