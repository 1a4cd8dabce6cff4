/*
 * Data holder for one currency quote, with seven string properties that a data contract
 * serializer, XML or JSON, can read and write. Every value, including price, change and the colour
 * fields, is kept as text exactly as assigned. The setters store values without checking or
 * converting them, so any parsing or formatting happens wherever the objects are filled or read.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace FinancialCalculators.Currencies
{
    /// <summary>
    /// Under DataContract only the properties marked DataMember are serialized, and each takes its
    /// property name, in this lowercase spelling, as its name in the serialized data.
    /// </summary>
    [DataContract]
    public class Currency
    {
        string _name;

        [DataMember]
        public string name
        {
            get
            {
                return _name;
            }
        
            set
            {
                _name = value;
                
            }
        
        }
        
        /// <summary>
        /// The price is stored as text, not as a number, so it keeps whatever formatting it was
        /// given and nothing here checks that it is numeric.
        /// </summary>
        string _price;

        [DataMember]
        public string price
        {
            get
            {
                return _price;
            }

            set
            {
                _price = value;

            }

        }


        string _change;

        [DataMember]
        public string change
        {
            get
            {
                return _change;
            }

            set
            {
                _change = value;

            }

        }



        /// <summary>
        /// Holds the percentage change as text, separate from the absolute change kept in change.
        /// </summary>
        string _changePer;

        [DataMember]
        public string changePer
        {
            get
            {
                return _changePer;
            }

            set
            {
                _changePer = value;

            }

        }





        string _tradeTime;

        [DataMember]
        public string tradeTime
        {
            get
            {
                return _tradeTime;
            }

            set
            {
                _tradeTime = value;

            }

        }

        /// <summary>
        /// The colours are held as strings like the other fields; nothing in this class turns them
        /// into colour objects.
        /// </summary>
        string _changeColor;

        [DataMember]
        public string changeColor
        {
            get
            {
                return _changeColor;
            }

            set
            {
                _changeColor = value;

            }

        }

        string _backgroundColor;

        [DataMember]
        public string backgroundColor
        {
            get
            {
                return _backgroundColor;
            }

            set
            {
                _backgroundColor = value;

            }

        }



    }
}
