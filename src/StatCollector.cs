using System;
using MetaTech.Library;
using System.Xml.Serialization;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// Класс позволяет производить подсчет max, min, count, average, total
    /// для числового типа, в котором определены базовые арифметические операции
    /// (+,-,*,/)
    /// </summary>
    /// <typeparam name="T">тип на котором осуществляется подсчет статистики</typeparam>
    public partial class StatCollector<T, C>where T : struct where C : ICalculator<T>, new() 
    {
        /// <summary>
        /// One calculator instance per closed generic type supplies the arithmetic that T lacks,
        /// since C# generics cannot apply + or / to a type parameter.
        /// </summary>
        public static readonly C calc = new C();
        
        #region Конструкторы
        /// <summary>
        /// Конструктор, по умочанию не считает 
        /// время затраченное функцией
        /// </summary>
        public StatCollector() : this(0) { }
        /// <summary>
        /// Конструктор позволяет задать временной период за который
        /// собрана статистика (если за данный период не происходят
        /// вызовы, то статистика будет сброшена)
        /// </summary>
        /// <param name="rangeCallTime">длительность наблюдаемого периода в мсек</param>
        public StatCollector(long rangeCallTime) 
        {
            // Observed period in milliseconds; the default constructor passes 0.
            this.rangeCallTime = rangeCallTime;
        }
        #endregion

        /// <summary>
        /// Добавление статистики из другого объекта (данные объкта добавляются в данную статистику)
        /// </summary>
        /// <param name="newStat">статистика (данные из которой будут добавлены в данную статистику)</param>
        public void Increase(StatCollector<T, C> newStat)
        {
            // Updates max, min, average and count under one lock on this instance.
            lock (this)
            {
                // An empty collector (count 0) takes the first incoming max and min as they are.
                max = count == 0 ? newStat.max : calc.Max(max, newStat.max);
                min = count == 0 ? newStat.min : calc.Min(min, newStat.min); // получаем min
                average = AddAverage(average, newStat.average, count, newStat.count);
                count += newStat.count;
            }
        }

        /// <summary>
        /// Добавление нового значения к статистике
        /// </summary>
        /// <param name="newValue">новое значение</param>
        public void Increase(T newValue)
        {
            lock (this)
            {
                // The same rule as in the merge: the first value becomes max and min directly.
                max = count == 0 ? newValue : calc.Max(max, newValue);
                min = count == 0 ? newValue : calc.Min(min, newValue);
                // Called before count++ so it receives the number of values before this one.
                average = AddAverage(average, newValue, count, 1);
                count++;
            }
        }

        /// <summary>
        /// Среднее значение count1 значений со средним average1 и count2 значений со средним average2
        /// </summary>
        private static T AddAverage(T average1, T average2, int count1, int count2)
        {
            if (count1 + count2 == 0)
                return calc.Zero;
            return calc.DivByInt(calc.Add(calc.MultByInt(average1, count1), calc.MultByInt(average2, count2)), count1 + count2);
        }

        #region Поля
        private T average;
        /// <summary>
        /// Возвращает среднее значение
        /// </summary>
        public T Average
        {
            get { return average; }
        }
        private int count;
        /// <summary>
        /// Возвращает количество собранных значений
        /// </summary>
        public int Count
        {
            get { return count; } 
        }
        private T max;
        /// <summary>
        /// Возвращает максимальное значение
        /// </summary>
        public T Max
        {
            get { return max; }
        }
        private T min;
        /// <summary>
        /// Возвращает минимальное значение
        /// </summary>
        public T Min
        {
            get { return min; }
        }
        // Все время затраченное функцией
        private long rangeCallTime;
        /// <summary>
        /// Возвращает сумму значений
        /// </summary>
        public T Total
        {
            // Total is not stored. It is rebuilt as average times count, e.g. an average of 2.5
            // over 4 values gives 10.
            get { return calc.MultByInt(average, count); }
        }
        #endregion

        /// <summary>
        /// Возвращает время за которое собрано статистика
        /// </summary>
        public long RangeCallTime
        {
            get { return this.rangeCallTime; }
        }
    }
}
