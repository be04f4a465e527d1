/*
 * Decides whether an item should be removed because today's local date falls outside an
 * effective-to-expire range given as strings. The public constructor parses both strings once, and
 * NeedRemoveAppFromListByDateTime compares them with today at midnight; a parse failure always
 * means remove.
 */
namespace GiftBox.Core.CompareDate {
    using System;


    public sealed class DifferenceDateTime : IDisposable {
        private DateTime _effectiveDate;
        private DateTime _expireDate;
        private bool _hasError;

        public DifferenceDateTime(string effectiveDate, string expireDate) : this() {
            // The expire string is parsed only if the effective string parsed; either failure sets
            // _hasError.
            _hasError = !ParserDateString(effectiveDate, out _effectiveDate);
            if (!_hasError)
                _hasError = !ParserDateString(expireDate, out _expireDate);
        }

        private DifferenceDateTime() {
            _effectiveDate = DateTime.MaxValue;
            _expireDate = DateTime.MaxValue;
            _hasError = false;
        }

        ~DifferenceDateTime() {
            this.Dispose();
        }

        public bool NeedRemoveAppFromListByDateTime() {
            return DifferenceDate();
        }

        public void Dispose() {
            GC.SuppressFinalize(this);
        }

        private bool ParserDateString(String source, out DateTime parserDateTime) {
            bool parseResult;
            try {
                parseResult = DateTime.TryParse(source, out parserDateTime);
            } catch (Exception) {
                parserDateTime = DateTime.MaxValue;
                parseResult = false;
            }
            return parseResult;
        }

        private bool DifferenceDate() {
            bool bIsNeedRemove = true;
            if (_hasError) {
                return bIsNeedRemove;
            }

            try {
                // Today at midnight, bounds inclusive: with effective yesterday and expire today
                // at 00:00, the spans are 1 and 0 days, so the item is kept (false).
                var today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                var beginToNow = today - _effectiveDate;
                var nowToEnd = _expireDate - today;

                if ((beginToNow.TotalDays >= 0.0f) && (nowToEnd.TotalDays >= 0.0f)) {
                    bIsNeedRemove = false;
                }
            } catch (Exception) {
                // If the date arithmetic throws, the item is kept rather than removed.
                bIsNeedRemove = false;
            }

            return bIsNeedRemove;
        }
    }
}
