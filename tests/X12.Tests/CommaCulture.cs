using System;
using System.Globalization;

namespace X12.Tests
{
    /// <summary>
    /// Sets a culture with a comma decimal and a period group separator until disposed.
    /// </summary>
    internal sealed class CommaCulture : IDisposable
    {
        private readonly CultureInfo old_ = CultureInfo.CurrentCulture;

        public CommaCulture()
        {
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = culture;
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = old_;
        }
    }
}
