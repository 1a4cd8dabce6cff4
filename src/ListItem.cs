/*
 * A serializable data contract carrying one string member named item.
 */
using System.Runtime.Serialization;

namespace FinancialCalculators {
    [DataContract]
    public class ListItem {
        [DataMember]
        public string item { get; set; }
    }
}
