/*
 * A serializable data contract for one cash-flow row, holding its label, input and delete values
 * as three strings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Advertising.Mobile.UI;

namespace FinancialCalculators.IRRNPVCalculator
{
    [DataContract]
    public class CashFlowItem
    {
        [DataMember]
        public string label { get; set; }

        [DataMember]
        public string input { get; set; }

        [DataMember]
        public string delete { get; set; }

    }

}
