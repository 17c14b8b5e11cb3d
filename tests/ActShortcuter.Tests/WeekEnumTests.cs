/*
 * Checks that a packed WeekEnum's text names only its set days, as the timers search that text for
 * today's DayOfWeek name.
 */
using System;
using Xunit;

namespace ActShortcuter.Tests
{
    public class WeekEnumTests
    {
        [Fact]
        public void PackedDaysMatchOnlyTheirDayNames()
        {
            // SetBackWindow.checkBox_Click packs 日 (checkBox = 1) and 火 (checkBox2 = 4) as 5.
            string week = ((WeekEnum)5).ToString();

            Assert.Contains(DayOfWeek.Sunday.ToString(), week);
            Assert.Contains(DayOfWeek.Tuesday.ToString(), week);
            // Monday's bit 2 lies between the packed bits 1 and 4, yet stays unnamed.
            Assert.DoesNotContain(DayOfWeek.Monday.ToString(), week);
            Assert.DoesNotContain(DayOfWeek.Saturday.ToString(), week);
        }
    }
}
