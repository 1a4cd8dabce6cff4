/*
 * Data contract holding a name and a background color, both serialized as members.
 */
using System.Runtime.Serialization;

namespace FinancialCalculators.Currencies
{
    [DataContract]
    public class CurrencyEditItem
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string backgroundColor { get; set; }
    }
}
