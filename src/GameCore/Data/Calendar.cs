/*
 * Keeps an in-game date as year, month, week of month and day of week, advances it one day at a
 * time and saves it as XML. A date converts to and from one integer with 5 days to a week, 4 weeks
 * to a month and 12 months to a year. Differences between dates are taken on those integers and
 * split back into fields, which gives the elapsed week, month and year counts and the
 * remaining-time text. nextDay returns what rolled over as GameDefines.Define.NextDayEvent flag
 * bits.
 */
using System.Xml.Linq;

namespace GameCore.Data
{
    public class Calendar : IXNodeSelialized
    {
        public Calendar()
        {
        }

        /// <summary>
        /// Splits a packed value back into fields by repeated modulo and division, so each field is
        /// zero-based: 0..4 days, 0..3 weeks, 0..11 months, and the rest as years. A negative value
        /// is split by its magnitude and each field is negated. Example: 137 gives day 2, then
        /// 137/5=27 gives week 3, then 27/4=6 gives month 6 and year 0; calendarValue() returns 137
        /// again.
        /// </summary>
        public Calendar(int calValue)
        {
            int irev = 1;
            if (calValue < 0)
            {
                irev = -1;
                calValue = -1 * calValue;
            }
            DayOfWeek = ((calValue % 5) * irev);
            calValue = calValue / 5;
            WeekOfMonth = ((calValue % 4) * irev);
            calValue = calValue / 4;
            Month = ((calValue % 12) * irev);
            YearNum = (calValue / 12) *irev;
        }

        public int YearNum { get; private set; } = 1;
        public int Month { get; private set; } = 1;
        public int WeekOfMonth { get; private set; } = 1;
        public int DayOfWeek { get; private set; } = 1;

        public int calendarValue()
        {
            // Inverse of the int constructor. Within this class it is used only for differences,
            // so the 1-based fields of two live dates cancel out.
            return ( (YearNum * 12 + Month) * 4 + WeekOfMonth ) * 5 + DayOfWeek;
        }

        /// <summary>
        /// Extra days for the current week: 1 or 2 make the week end on day 6 or 7 in nextDay,
        /// which resets this to 0 when the week rolls over.
        /// </summary>
        public int RestWork = 0;

        //配布実績
        public int Tickets = 0;

        //チャージ済実績
        public int ChargedTickets = 0;

        /// <summary>
        /// Returns the OR of every NextDayEvent flag that applies, or 0. Example: day 5 with
        /// RestWork 0 becomes day 6, so UpWeek and UpDay are both set and the date moves to day 1
        /// of the next week. With RestWork 1 the same call sets only UpWeek and stays on day 6.
        /// </summary>
        public int nextDay()
        {
            int result = 0;

            int maxdayofweek = 5;
            DayOfWeek++;
            // This is tested against the five-day week before rest days are counted, so UpWeek is
            // set on each day past the fifth, rest days included.
            if (DayOfWeek > maxdayofweek)
            {
                result = result | (int)GameDefines.Define.NextDayEvent.UpWeek;
            }
            //休み
            if (RestWork == 1)
            {
                maxdayofweek = 6;
            }
            else if (RestWork == 2)
            {
                maxdayofweek = 7;
            }

            if (DayOfWeek > maxdayofweek)
            {
                result = result | (int)GameDefines.Define.NextDayEvent.UpDay;
                DayOfWeek = 1;
                WeekOfMonth++;
                RestWork = 0;
                if (WeekOfMonth > 4)
                {
                    result = result | (int)GameDefines.Define.NextDayEvent.UpMonth;
                    WeekOfMonth = 1;
                    Month++;
                    if (Month > 12)
                    {
                        result = result | (int)GameDefines.Define.NextDayEvent.UpYear;
                        Month = 1;
                        YearNum++;
                    }
                    //報酬付与
                    if (Month == 8 || Month == 1)
                    {
                        result = result | (int)GameDefines.Define.NextDayEvent.SetIncome;
                    }
                    //賞与
                    if (Month == 1 )
                    {
                        result = result | (int)GameDefines.Define.NextDayEvent.Bonus;
                    }
                }
            }

            return result;
        }

        public XElement CreateNode(string nodename)
        {
            var result = new XElement(nodename,
               new XElement("YearNum", YearNum.ToString()),
               new XElement("Month", Month.ToString()),
               new XElement("WeekOfMonth", WeekOfMonth.ToString()),
               new XElement("DayOfWeek", DayOfWeek.ToString())
               );
            // Optional values are written only when positive, and ApplyNode leaves them unchanged
            // when they are absent.
            if (RestWork > 0)
            {
                result.Add(new XElement("RestWork", RestWork.ToString()));
            }
            if (Tickets > 0)
            {
                result.Add(new XElement("Tickets", Tickets.ToString()));
            }
            if (ChargedTickets > 0)
            {
                result.Add(new XElement("ChargedTickets", ChargedTickets.ToString()));
            }
            return result;
        }

        public void ApplyNode(XElement element)
        {
            // The four date elements are required: a missing one makes Element return null and
            // this read throws. A missing optional element leaves the current value in place
            // rather than zeroing it.
            YearNum = int.Parse(element.Element("YearNum").Value);
            Month = int.Parse(element.Element("Month").Value);
            WeekOfMonth = int.Parse(element.Element("WeekOfMonth").Value);
            DayOfWeek = int.Parse(element.Element("DayOfWeek").Value);
            if (element.Element("RestWork") != null)
            {
                RestWork = int.Parse(element.Element("RestWork").Value);
            }
            if (element.Element("Tickets") != null)
            {
                Tickets = int.Parse(element.Element("Tickets").Value);
            }
            if (element.Element("ChargedTickets") != null)
            {
                ChargedTickets = int.Parse(element.Element("ChargedTickets").Value);
            }
        }

        /// <summary>
        /// Copies only the four date fields; RestWork and the ticket counts are left as they are.
        /// </summary>
        public void CopyFromAnother(Calendar another)
        {
            YearNum = another.YearNum;
            Month = another.Month;
            WeekOfMonth = another.WeekOfMonth;
            DayOfWeek = another.DayOfWeek;
        }

        public int PassWeek(Calendar basCal)
        {
            Calendar ext = this.diff(basCal);
            // Gives whole weeks and drops the day part. Example: 1 year, 2 months and 3 weeks
            // gives (12+2)*4+3 = 59.
            return (ext.YearNum * 12 + ext.Month) * 4 + ext.WeekOfMonth;
        }

        public int PassMonth(Calendar basCal)
        {
            Calendar ext = this.diff(basCal);
            return ext.YearNum * 12 + ext.Month;
        }

        public int PassYear(Calendar basCal)
        {
            Calendar ext = this.diff(basCal);
            return ext.YearNum;
        }

        /// <summary>
        /// Subtracting packed values makes borrows across days, weeks and months come out right.
        /// The fields are negative when this date is earlier than basCal.
        /// </summary>
        private Calendar diff(Calendar basCal)
        {
            int bass = basCal.calendarValue();
            int target = this.calendarValue();
            return new Calendar(target - bass);
        }

        private Calendar diffManual(Calendar basCal)
        {
            Calendar result = new Calendar();
            // 取り敢えず差分を取って、繰り下がりは手動による補正を行うか
            result.CopyFromAnother(this);
            result.DayOfWeek -= basCal.DayOfWeek;
            if (result.DayOfWeek < 0)
            {
                result.WeekOfMonth -= 1;
                result.DayOfWeek += 5;
            }
            result.WeekOfMonth -= basCal.WeekOfMonth;
            if (result.WeekOfMonth < 0)
            {
                result.Month -= 1;
                result.WeekOfMonth += 4;
            }
            result.Month -= basCal.Month;
            if (result.Month < 0)
            {
                result.YearNum -= 1;
                result.Month += 12;
            }
            return result;
        }

        public bool IsSet()
        {
            return !(YearNum == 0 && Month == 0 && WeekOfMonth == 0 && DayOfWeek == 0);
        }

        /// <summary>
        /// 初回処理が一度通ったかを判別。初回時から変更しているはずが無いので良いor悪いの二択を１年目１月１週１日で判定
        /// </summary>
        /// <returns></returns>
        public bool IsInitial()
        {
            return YearNum == 1 && Month == 1 && WeekOfMonth == 1 && DayOfWeek == 1;

        }

        public void Clear()
        {
            DayOfWeek = WeekOfMonth = Month = YearNum = 0;
        }

        public string MessageString()
        {
            return YearNum.ToString() + "年目" + Month.ToString() + "月" + WeekOfMonth.ToString() + "週" + DayOfWeek.ToString() + "日";
        }

        public string TimeLimitString()
        {
            string result = string.Empty;
            // The limit keeps the default month, week and day of 1, so it marks the start of year
            // 11. Example: from year 10, month 1, week 1, day 1 the difference is 240, which
            // decodes to exactly 1 year, giving 1年.
            Calendar limit = new Calendar();
            limit.YearNum = 11;
            Calendar diffCalendar = limit.diff(this);
            if (diffCalendar.YearNum > 0)
            {
                result = result + diffCalendar.YearNum.ToString() + "年";
            }
            // Months are shown when non-zero, or when there is no year part, so less than a month
            // left still prints 0ヶ月.
            if (diffCalendar.Month > 0 || result == string.Empty)
            {
                result = result + diffCalendar.Month.ToString() + "ヶ月";
            }
            return result;
        }

        public string YmString()
        {
            return YearNum.ToString() + "年目" + Month.ToString() + "月";
        }
    }
}
