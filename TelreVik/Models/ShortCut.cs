/*
 * Holds one key combination as a list of ints, a virtual-key code plus modifier masks, which the
 * keyboard hook compares in any order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TelreVik.Models
{
    public class ShortCut
    {
        private System.Collections.Generic.List<int> _Keys;

        public List<int> Keys
        {
            get
            {
                return _Keys;
            }

            set
            {
                _Keys = value;
            }
        }
    }
}
