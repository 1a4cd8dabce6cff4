/*
 * Holds one row of an interest table as preformatted text, marked for data contract serialization
 * so each property is written and read by name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;

namespace FinancialCalculators.InterestCalculator
{
    [DataContract]
    public class InterestTableItem
    {
        [DataMember]
        public string month { get; set; }

        [DataMember]
        public string interest { get; set; }

        [DataMember]
        public string balance { get; set; }

        [DataMember]
        public string color { get; set; }
    }
}
