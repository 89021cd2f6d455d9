/*
 * Serializable snapshot of one statistic for a named call over a period. The numeric and period
 * fields are hidden from XmlSerializer and written instead through string properties, which format
 * with ToString and read back with the shared calculator's Parse, int.Parse or TimeSpan.Parse.
 */
using System;
using System.Xml.Serialization;
using MetaTech.Library;

namespace PrilaNo.Diagnostics.StatMeasure
{
    public class StatResult<T, C> where T : struct where C : ICalculator<T>, new()
    {
        public static readonly C calc = new C();

        [XmlIgnore]
        public T Average;
        [XmlIgnore]
        public int Count;
        [XmlIgnore]
        public T Max;
        public string Name;
        [XmlIgnore]
        public TimeSpan Period;
        [XmlIgnore]
        public T Total;

        [XmlIgnore]
        public T Min;

        [XmlElement("Average")]
        public string Average_ForXml {
            get { return this.Average.ToString(); }
            set { this.Average = calc.Parse(value); }
        }
        [XmlElement("Count")]
        public string Count_ForXml
        {
            get { return this.Count.ToString(); }
            set { this.Count = int.Parse(value); }
        }
        [XmlElement("Max")]
        public string Max_ForXml
        {
            get { return this.Max.ToString(); }
            set { this.Max = calc.Parse(value); }
        }
        [XmlElement("Min")]
        public string Min_ForXml
        {
            get { return this.Min.ToString(); }
            set { this.Min = calc.Parse(value); }
        }
        [XmlElement("Period")]
        public string Period_ForXml
        {
            get { return this.Period.ToString(); }
            set { this.Period = TimeSpan.Parse(value); }
        }
        [XmlElement("Total")]
        public string Total_ForXml
        {
            // The Total element is written as Average times Count, not from the Total field, so
            // the output follows those two even if Total was set differently; reading it back
            // still fills Total directly.
            get { return (calc.MultByInt(this.Average, this.Count)).ToString(); }
            set { this.Total = calc.Parse(value); }
        }
    }
}
