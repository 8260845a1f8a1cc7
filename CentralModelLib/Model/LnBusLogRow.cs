/*
 * Holds one log row both as its split values and as a single string; the constructor stores both
 * as given.
 */
namespace CentralModelLib.Model
{
    public class LnBusLogRow
    {
        /// <summary>
        /// Column count for rows; the constructor does not check vals against it.
        /// </summary>
        public const int ValuesCount = 20;
        

        private string[] _values;

        public string[] Values
        {
            get
            {
                return _values;
            }
        }

        public string ValuesStr
        {
            get; private set;
        }

        public LnBusLogRow(string[] vals, string value)
        {            
            _values = vals;
            ValuesStr = value;
        }
    }
}
