/*
 * A serializable data contract for one loan schedule row, holding num, payment, interest,
 * principal, balance and color, all six as strings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using System.Runtime.Serialization;


namespace FinancialCalculators
{
	[DataContract]
    public class LoanItem
    {
		[DataMember]
        public string num {get;set;}

        [DataMember]
        public string payment {get;set;}

        [DataMember]
        public string interest { get; set;}

		[DataMember]
		public string principal { get; set; }

		[DataMember]
		public string balance { get; set; }

		[DataMember]
		public string color { get; set;}


    }
}
